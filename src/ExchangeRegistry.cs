using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using MyFeed.Utils;

/// <summary>
/// Exchange and instrument lookups go through SettingsCache. Feed items and dated values are read
/// from the shared settings file or from the active server.
/// </summary>
internal sealed class ExchangeRegistry : ConfigStore2
{
    internal static List<string> GetFeedNames()
    {
        return SettingsCache.GetInstrumentNames();
    }

    /// <summary>
    /// Drops the exchange list that SettingsCache holds, so the next lookup builds it again.
    /// </summary>
    internal static void Reset()
    {
        SettingsCache.DropExchanges();
    }

    /// <summary>
    /// The input is trimmed and upper-cased before lookup, so " sh " and "SH" resolve alike. A null
    /// argument throws on Trim. The Stock default is always replaced by the cache result.
    /// </summary>
    internal static ExchangeType GetExchangeType(string strExchange)
    {
        ExchangeType exchangeType = ExchangeType.Stock;

        string exchange = strExchange.Trim().ToUpper();

        exchangeType = SettingsCache.GetExchangeType(exchange);

        return exchangeType;
    }
    /// <summary>
    /// The location is trimmed and upper-cased before lookup, and a null argument throws on Trim.
    /// </summary>
    internal static ValueTriplet GetSecurity(string strLocation)
    {
        ValueTriplet location = null;

        string loca = strLocation.Trim().ToUpper();

        location = SettingsCache.GetInstrumentInfo(loca);

        return location;
    }

    /// <summary>
    /// Downloads the item list from the active server. A non-empty download overwrites the local
    /// copy, which shares its name with the remote file. An empty download falls back to that local
    /// copy.
    /// </summary>
    private static List<ProfileNames> DownloadFeedItems()
    {
        List<ProfileNames> res = new List<ProfileNames>();

        string fileName = StringTable.LookupString(130629125);
        string url = StringTable.LookupString(130629171) + ServerLocator.GetActiveServer() + StringTable.LookupString(130629153) + fileName;
        string content = WebDownloader.DownloadString(url);
        try
        {
            // With no download and no local copy, content stays empty and LoadXml throws. The
            // catch then returns an empty list.
            if (string.IsNullOrEmpty(content))
            {
                if (File.Exists(fileName))
                {
                    content = File.ReadAllText(fileName);
                }
            }
            else
            {
                WebDownloader.SaveLocalCopy(fileName, content);
            }

            XmlDocument myDoc = new XmlDocument();
            // Turning off the resolver stops LoadXml from fetching external DTDs or entities named
            // in downloaded text.
            myDoc.XmlResolver = null;
            myDoc.LoadXml(content);

            XmlNodeList lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130629588));
            if (lstAll == null || lstAll.Count == 0)
            {
                return res;
            }

            XmlNode xnList = lstAll[0];
            if (xnList == null)
            {
                return res;
            }

            // Each entry is added before its attributes are read. If an exception stops the loop,
            // the catch returns the entries parsed so far, including a partly filled last one.
            foreach (XmlNode xn in xnList.ChildNodes)
            {
                ProfileNames obj = new ProfileNames();
                res.Add(obj);

                foreach (XmlAttribute xa in xn.Attributes)
                {
                    if (string.Compare(xa.Name, StringTable.LookupString(130629303), true) == 0)
                    {
                        obj.SetDisplayName(xa.Value.ToString());
                    }
                    else if (string.Compare(xa.Name, StringTable.LookupString(130629594), true) == 0)
                    {
                        obj.SetPrimaryName(xa.Value.ToString());
                    }
                    else if (string.Compare(xa.Name, StringTable.LookupString(130629577), true) == 0)
                    {
                        obj.SetShortName(xa.Value.ToString());
                    }
                    else if (string.Compare(xa.Name, StringTable.LookupString(130629631), true) == 0)
                    {
                        obj.SetFullName(xa.Value.ToString());
                    }
                }
            }
        }
        catch
        {
        }

        return res;
    }

    /// <summary>
    /// One specific name is served by DownloadFeedItems rather than the file. Because the
    /// settings-file check comes first, that name still yields an empty list when the file is
    /// missing.
    /// </summary>
    internal static List<ProfileNames> LoadFeedItems(string strName)
    {
        List<ProfileNames> res = new List<ProfileNames>();

        ConfigStore2.EnsureFilePath();

        if (ConfigStore2.FilePath != null && File.Exists(ConfigStore2.FilePath))
        {
            if (string.Compare(StringTable.LookupString(130629612), strName, true) == 0)
            {
                return DownloadFeedItems();
            }

            lock (typeof(ConfigStore2))
            {
                XmlDocument myDoc = new XmlDocument();
                myDoc.Load(ConfigStore2.FilePath);

                XmlNodeList lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130629526));
                if (lstAll == null || lstAll.Count == 0)
                {
                    return res;
                }

                XmlNode xnSection = null;
                // The section is the first child of the top element whose tag name equals strName,
                // ignoring case.
                foreach (XmlNode xn in lstAll[0].ChildNodes)
                {
                    if (string.Compare(xn.Name, strName, true) == 0)
                    {
                        xnSection = xn;
                        break;
                    }
                }
                if (xnSection == null)
                {
                    return res;
                }
                if (xnSection.ChildNodes.Count == 0)
                {
                    return res;
                }

                XmlNode xnList = null;
                foreach (XmlNode xn in xnSection.ChildNodes)
                {
                    if (string.Compare(StringTable.LookupString(130629588), xn.Name, true) == 0)
                    {
                        xnList = xn;
                        break;
                    }
                }
                if (xnList == null)
                {
                    return res;
                }

                // As in DownloadFeedItems, entries are added even when they carry none of the
                // recognised attributes.
                foreach (XmlNode xn in xnList.ChildNodes)
                {
                    ProfileNames obj = new ProfileNames();
                    res.Add(obj);

                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringTable.LookupString(130629303), true) == 0)
                        {
                            obj.SetDisplayName(xa.Value.ToString());
                        }
                        else if (string.Compare(xa.Name, StringTable.LookupString(130629594), true) == 0)
                        {
                            obj.SetPrimaryName(xa.Value.ToString());
                        }
                        else if (string.Compare(xa.Name, StringTable.LookupString(130629577), true) == 0)
                        {
                            obj.SetShortName(xa.Value.ToString());
                        }
                        else if (string.Compare(xa.Name, StringTable.LookupString(130629631), true) == 0)
                        {
                            obj.SetFullName(xa.Value.ToString());
                        }
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Reads dated values from the named section. Dates are split on '/' in month, day, year order,
    /// and exactly three parts are required.
    /// </summary>
    internal static List<DateLabel> LoadDatedValues(string strName)
    {
        List<DateLabel> res = new List<DateLabel>();

        ConfigStore2.EnsureFilePath();

        if (ConfigStore2.FilePath != null && File.Exists(ConfigStore2.FilePath))
        {
            lock (typeof(ConfigStore2))
            {
                XmlDocument myDoc = new XmlDocument();
                myDoc.Load(ConfigStore2.FilePath);

                XmlNodeList lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130629526));
                if (lstAll == null || lstAll.Count == 0)
                {
                    return res;
                }

                XmlNode xnSection = null;
                foreach (XmlNode xn in lstAll[0].ChildNodes)
                {
                    if (string.Compare(xn.Name, strName, true) == 0)
                    {
                        xnSection = xn;
                        break;
                    }
                }
                if (xnSection == null)
                {
                    return res;
                }
                if (xnSection.ChildNodes.Count == 0)
                {
                    return res;
                }

                XmlNode xnList = null;
                foreach (XmlNode xn in xnSection.ChildNodes)
                {
                    if (string.Compare(StringTable.LookupString(130629507), xn.Name, true) == 0)
                    {
                        xnList = xn;
                        break;
                    }
                }
                if (xnList == null)
                {
                    return res;
                }

                foreach (XmlNode xn in xnList.ChildNodes)
                {
                    // An entry reaches the result only after its date parses into a valid
                    // DateTime. Entries with a missing, malformed or impossible date are dropped.
                    DateLabel obj = new DateLabel();

                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringTable.LookupString(130629303), true) == 0)
                        {
                            obj.Label(xa.Value.ToString());
                        }
                        else if (string.Compare(xa.Name, StringTable.LookupString(130629552), true) == 0)
                        {
                            string sDate = xa.Value.ToString();
                            if (sDate != null && sDate.Length != 0)
                            {
                                string[] parts = sDate.Split('/');
                                if (parts != null && parts.Length == 3)
                                {
                                    int year = 0;
                                    int month = 0;
                                    int day = 0;
                                    // A part that is not an integer logs a warning with the raw
                                    // text, and the entry is skipped.
                                    if (!int.TryParse(parts[0], out month))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130629541), new object[] { sDate });
                                    }
                                    else if (!int.TryParse(parts[1], out day))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130629541), new object[] { sDate });
                                    }
                                    else if (!int.TryParse(parts[2], out year))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130629541), new object[] { sDate });
                                    }
                                    else
                                    {
                                        // The DateTime constructor throws for values such as month
                                        // 13, or day 31 in a 30-day month. That case logs its own
                                        // warning, and the entry is skipped.
                                        try
                                        {
                                            DateTime date = new DateTime(year, month, day);
                                            obj.Stamp(date);
                                            res.Add(obj);
                                        }
                                        catch
                                        {
                                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130629442), new object[] { sDate });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Reads and writes under the same lookup string as the top element that LoadFeedItems and
    /// LoadDatedValues search for.
    /// </summary>
    protected static string[] QueryValues(string key, string[] values)
    {
        return ConfigStore2.ReadAttributes(StringTable.LookupString(130629526), key, values);
    }
    protected static bool ExecuteValuesQuery(string key, string[] values, string[] newValues)
    {
        return ConfigStore2.WriteAttributes(StringTable.LookupString(130629526), key, values, newValues);
    }
}
