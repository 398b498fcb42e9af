/*
 * Downloads two XML documents, a main config and an exchange list, keeps their text in static
 * fields, and builds lookup tables of feed providers and exchange filters from them. Provider
 * settings, server keys and a flag are read from the main config when it supplies them, and are
 * copied into the attribute store reached through ConfigStore2. That store is the fallback when
 * the config lacks them or when demo mode skips the download. The exchange list falls back to a
 * file on disk that each non-empty download rewrites. Both tables are built on first lookup under
 * a lock on the class type, and DropExchanges clears the exchange table so the next lookup
 * rebuilds it.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// All members are static, so every caller shares the same cached text and tables.
/// </summary>
internal sealed class SettingsCache : ConfigStore2
{

    /// <summary>
    /// Each cached string stays empty until a download returns text that parses, so every call
    /// retries the download until it succeeds.
    /// </summary>
    static string l_configXmlString;
    static string l_configResponseXmlString;
    static string l_precacheConfigXmlString;
    static string l_precachConfigResponseXmlString;
    static string l_exchangesXmlString;
    static string l_exchangesResponseXmlString;
    static string l_exchangesResponseXmlCipher;


    /// <summary>
    /// Provider settings keyed by feed. Null until LoadProviders runs. It may hold a null value for
    /// a feed whose tag was present but yielded no setting from the config or the store.
    /// </summary>
    static Dictionary<ProviderKey, IndexRange> m_realTimeFeeds = null;
    /// <summary>
    /// Exchange filters keyed by upper-cased element name. Null until GetExchangeFilter first loads
    /// the list, and again after DropExchanges.
    /// </summary>
    static Dictionary<string, MarketSessionFilter> m_exchanges = null;

    /// <summary>
    /// Returns the parsed main config, downloading only while no text is cached; the source address
    /// is resolved once and reused. An empty download gives an empty document whose tag searches
    /// find nothing, and the next call downloads again. Parse errors reach the caller.
    /// </summary>
    static XmlDocument GetConfigXml()
    {
        if (String.IsNullOrEmpty(l_configXmlString))
        {
            if (String.IsNullOrEmpty(l_configResponseXmlString))
            {
                l_configResponseXmlString = AppPaths2.GetConfigSource();
            }

            l_configXmlString = WebDownloader.DownloadString(l_configResponseXmlString);
        }

        XmlDocument xmlDoc = new XmlDocument();
        if (!String.IsNullOrEmpty(l_configXmlString))
        {
            try
            {
                xmlDoc.LoadXml(l_configXmlString);
            }
            catch (XmlException)
            {
                // Text that does not parse is not kept, so the next call downloads it again.
                l_configXmlString = null;
                throw;
            }
        }

        return xmlDoc;
    }

    /// <summary>
    /// Returns the parsed exchange list. When no text is cached it downloads from the exchanges
    /// source. A non-empty download is saved to a file in the install directory, and an empty one
    /// makes it read that file instead, so the last saved download serves when the download yields
    /// nothing. File.ReadAllText throws if that file does not exist yet.
    /// </summary>
    static XmlDocument GetExchangesConfigXml()
    {
        if (String.IsNullOrEmpty(l_exchangesXmlString))
        {
            String appStartupPath = IntegrityChecker.GetInstallDirectory();
            appStartupPath = Path.Combine(appStartupPath, StringTable.LookupString(130615910));

            if (String.IsNullOrEmpty(l_exchangesResponseXmlCipher))
                l_exchangesResponseXmlCipher = AppPaths2.GetExchangesSource();

            l_exchangesXmlString = WebDownloader.DownloadString(l_exchangesResponseXmlCipher);

            if (String.IsNullOrEmpty(l_exchangesXmlString))
                l_exchangesXmlString = File.ReadAllText(appStartupPath);
            else
                WebDownloader.SaveLocalCopy(appStartupPath, l_exchangesXmlString);
        }

        XmlDocument xmlDoc = new XmlDocument();
        if (!String.IsNullOrEmpty(l_exchangesXmlString))
        {
            try
            {
                xmlDoc.LoadXml(l_exchangesXmlString);
            }
            catch (XmlException)
            {
                // Text that does not parse is not kept, so the next call reads it again.
                l_exchangesXmlString = null;
                throw;
            }
        }

        return xmlDoc;
    }

    public static void LoadProviders()
    {
        // The dictionary is assigned once the config is read and before it is filled, so a second
        // caller that takes the lock later returns at once and loading happens only once per
        // process. A config that fails to load leaves it unassigned for the next call.
        lock (typeof(SettingsCache))
        {
            if (m_realTimeFeeds != null)
                return;

            XmlDocument configXML = GetConfigXml();

            // Assigned before any AddProvider call because AddProvider adds straight into this
            // field.
            m_realTimeFeeds = new Dictionary<ProviderKey, IndexRange>();

            // The product type picks the set. A product that is neither subscription nor special
            // gets seven feeds, a subscription product gets only Combo, and a special product that
            // is not a subscription gets only ComboType2. Feeds outside the chosen set are absent,
            // so lookups for them return null.
            if (!ClientTag.IsSubscriptionProduct() && !ClientTag.IsSpecialProduct())
            {
                AddProvider(configXML, StringTable.LookupString(130615838), ProviderKey.MCXDirect);
                AddProvider(configXML, StringTable.LookupString(130616276), ProviderKey.FnODirect);
                AddProvider(configXML, StringTable.LookupString(130629329), ProviderKey.NCDEXDirect);
                AddProvider(configXML, StringTable.LookupString(130616260), ProviderKey.CurrencyDer);
                AddProvider(configXML, StringTable.LookupString(130621552), ProviderKey.Equity);
                AddProvider(configXML, StringTable.LookupString(130629315), ProviderKey.Forex);
                AddProvider(configXML, StringTable.LookupString(130616267), ProviderKey.Yahoo);
            }
            else if (ClientTag.IsSubscriptionProduct())
            {
                AddProvider(configXML, StringTable.LookupString(130616306), ProviderKey.Combo);
            }
            else
            {
                AddProvider(configXML, StringTable.LookupString(130616300), ProviderKey.ComboType2);
            }
        }
    }

    /// <summary>
    /// Reads the first element with the given tag. If it yields a setting, that setting is written
    /// to the attribute store; if not, the stored string is parsed instead, so an earlier value can
    /// stand in for unusable config data. An absent tag adds nothing, while a present tag with no
    /// config or stored value adds a null entry.
    /// </summary>
    static void AddProvider(XmlDocument configXML, string tagName, ProviderKey key)
    {
        XmlNodeList dataFeeds = configXML.GetElementsByTagName(tagName);
        if (dataFeeds == null || dataFeeds.Count == 0)
            return;

        IndexRange rtSetting = IndexRange.FromXmlNode(dataFeeds[0]);
        if (rtSetting == null)
        {
            string[] baseUrls = ConfigStore2.ReadAttributes(StringTable.LookupString(130627118), tagName,
                new string[] { StringTable.LookupString(130615822) });
            if (baseUrls != null && baseUrls.Length > 0)
            {
                rtSetting = IndexRange.Parse(baseUrls[0]);
            }
        }
        else
        {
            // Stores name, start, index and end as one string. The branch above reads the same
            // attribute back through IndexRange.Parse, so this format has to be one Parse accepts.
            string storedValue = String
                .Format(StringTable.LookupString(130615870), rtSetting.GetName(), rtSetting.GetStart(), rtSetting.GetIndex(), rtSetting.GetEnd());

            ConfigStore2.WriteAttributes(StringTable.LookupString(130627118), tagName,
                new string[] { StringTable.LookupString(130615822) }, new string[] { storedValue });
        }
        // Each key is added once per load, since LoadProviders calls this once per key right after
        // creating the dictionary.
        m_realTimeFeeds.Add(key, rtSetting);
    }

    public static IndexRange GetProvider(EntryKind aFeedSetting)
    {
        // Combo is the starting value, so an EntryKind not listed below maps to Combo.
        ProviderKey key = ProviderKey.Combo;
        switch (aFeedSetting)
        {
            case EntryKind.Combo:
                key = ProviderKey.Combo;
                break;
            case EntryKind.ComboType2:
                key = ProviderKey.ComboType2;
                break;
            case EntryKind.CurrencyDer:
                key = ProviderKey.CurrencyDer;
                break;
            case EntryKind.Equity:
                key = ProviderKey.Equity;
                break;
            case EntryKind.FnODirect:
                key = ProviderKey.FnODirect;
                break;
            case EntryKind.Forex:
                key = ProviderKey.Forex;
                break;
            case EntryKind.MCXDirect:
                key = ProviderKey.MCXDirect;
                break;
            case EntryKind.NCDEXDirect:
                key = ProviderKey.NCDEXDirect;
                break;
            case EntryKind.Yahoo:
                key = ProviderKey.Yahoo;
                break;
        }
        return GetProviderByKey(key);
    }

    /// <summary>
    /// Triggers the one-time provider load, so the first call may download the config and can throw
    /// on a parse error. Returns null for a key that the product's set did not include.
    /// </summary>
    public static IndexRange GetProviderByKey(ProviderKey aFeedSetting)
    {
        IndexRange rtSetting = null;

        LoadProviders();
        if (m_realTimeFeeds.ContainsKey(aFeedSetting))
        {
            rtSetting = m_realTimeFeeds[aFeedSetting];
        }

        return rtSetting;
    }

    /// <summary>
    /// Outside demo mode, takes the named attribute from the first element with this tag in the
    /// main config. It copies that value into the attribute store, logs it with foundLogFormat when
    /// one is given, and returns it. In demo mode, or when the tag or attribute is missing, it
    /// returns the value last stored for the tag, logged with storedLogFormat, or a fixed default
    /// string when nothing is stored.
    /// </summary>
    static string ReadServerKey(string tagName, string foundLogFormat, string storedLogFormat)
    {
        if (!ClientTag.IsDemoMode)
        {
            XmlDocument configXML = GetConfigXml();
            if (configXML != null)
            {
                XmlNodeList nodes = configXML.GetElementsByTagName(tagName);
                if (nodes != null && nodes.Count != 0)
                {
                    XmlAttribute attribute = nodes[0].Attributes[StringTable.LookupString(130626408)];
                    if (attribute != null)
                    {
                        string value = attribute.Value;
                        ConfigStore2.WriteAttributes(StringTable.LookupString(130627118), tagName,
                            new string[] { StringTable.LookupString(130626408) }, new string[] { value });
                        if (foundLogFormat != null)
                            Logger.WriteMessage(LogLevel.Info, foundLogFormat, new object[] { value });
                        return value;
                    }
                }
            }
        }

        string[] storedValues = ConfigStore2.ReadAttributes(StringTable.LookupString(130627118), tagName,
            new string[] { StringTable.LookupString(130626408) });
        if (storedValues == null || storedValues.Length == 0 || storedValues[0] == null)
            return StringTable.LookupString(130616197);

        if (storedLogFormat != null)
            Logger.WriteMessage(LogLevel.Info, storedLogFormat, new object[] { storedValues[0] });
        return storedValues[0];
    }

    public static string GetPrimaryKey()
    {
        // Each key getter reads the tag that LoadProviders uses for one feed. The primary and
        // secondary getters pass no log formats, so their keys are not logged.
        return ReadServerKey(StringTable.LookupString(130615838), null, null);
    }

    public static string GetSecondaryKey()
    {
        return ReadServerKey(StringTable.LookupString(130616276), null, null);
    }

    public static string GetTertiaryKey()
    {
        return ReadServerKey(StringTable.LookupString(130629329), StringTable.LookupString(130616251), StringTable.LookupString(130616251));
    }

    public static string GetQuaternaryKey()
    {
        return ReadServerKey(StringTable.LookupString(130616260), StringTable.LookupString(130616146), StringTable.LookupString(130616146));
    }

    public static string GetQuinaryKey()
    {
        return ReadServerKey(StringTable.LookupString(130621552), StringTable.LookupString(130616180), StringTable.LookupString(130616180));
    }

    public static string GetSenaryKey()
    {
        return ReadServerKey(StringTable.LookupString(130629315), StringTable.LookupString(130616174), StringTable.LookupString(130616174));
    }

    public static string GetSeptenaryKey()
    {
        return ReadServerKey(StringTable.LookupString(130616267), StringTable.LookupString(130616068), StringTable.LookupString(130616068));
    }

    public static string GetOctonaryKey()
    {
        // This getter logs a config value and a stored value with different formats; the getters
        // above it use one format for both.
        return ReadServerKey(StringTable.LookupString(130616306), StringTable.LookupString(130616180), StringTable.LookupString(130616114));
    }

    public static string BuildStreamUrl()
    {
        // Each URL is a shared prefix, the server FeedSettings reports at call time, and a
        // per-service suffix. Changing the current server changes every URL built afterwards.
        return StringTable.LookupString(130629171) + FeedSettings.GetCurrentServer() + StringTable.LookupString(130616531);
    }

    public static string BuildSnapshotUrl()
    {
        return StringTable.LookupString(130629171) + FeedSettings.GetCurrentServer() + StringTable.LookupString(130616468);
    }

    public static string BuildHistoryUrl()
    {
        // The history and chart builders use the same suffix and so return the same URL.
        return StringTable.LookupString(130629171) + FeedSettings.GetCurrentServer() + StringTable.LookupString(130616490);
    }

    public static string BuildChartUrl()
    {
        return StringTable.LookupString(130629171) + FeedSettings.GetCurrentServer() + StringTable.LookupString(130616490);
    }

    public static string BuildNewsUrl()
    {
        return StringTable.LookupString(130629171) + FeedSettings.GetCurrentServer() + StringTable.LookupString(130616425);
    }

    /// <summary>
    /// Reads a flag from the main config the same way ReadServerKey reads a key. A value that
    /// bool.TryParse rejects counts as false and is stored as False. Stored values are written with
    /// bool.ToString, which TryParse reads back. Demo mode or a missing entry falls back to the
    /// stored value, and to false when none is stored.
    /// </summary>
    public static bool GetBoolSetting()
    {
        bool result = false;

        if (!ClientTag.IsDemoMode)
        {
            XmlDocument configXML = GetConfigXml();
            if (configXML != null)
            {
                XmlNodeList nodes = configXML.GetElementsByTagName(StringTable.LookupString(130616367));
                if (nodes != null && nodes.Count != 0)
                {
                    XmlAttribute attribute = nodes[0].Attributes[StringTable.LookupString(130616792)];
                    if (attribute != null)
                    {
                        bool.TryParse(attribute.Value, out result);
                        ConfigStore2.WriteAttributes(StringTable.LookupString(130627118), StringTable.LookupString(130616367),
                            new string[] { StringTable.LookupString(130616792) }, new string[] { result.ToString() });
                        return result;
                    }
                }
            }
        }

        string[] storedValues = ConfigStore2.ReadAttributes(StringTable.LookupString(130627118), StringTable.LookupString(130616367),
            new string[] { StringTable.LookupString(130616792) });
        if (storedValues == null || storedValues.Length == 0 || storedValues[0] == null)
            return false;

        bool.TryParse(storedValues[0], out result);
        return result;
    }

    public static ValueTriplet GetInstrumentInfo(string aName)
    {
        // Returns null for a name not in the exchange list.
        MarketSessionFilter filter = GetExchangeFilter(aName);
        if (filter != null)
            return filter.GetSettings();
        return null;
    }

    public static MyFeed.Utils.ExchangeType GetExchangeType(string aName)
    {
        MarketSessionFilter filter = GetExchangeFilter(aName);
        // An unknown name yields Stock. Stock is also used when an entry's type text fails to
        // parse, so a Stock result can also mean the name was not found.
        MyFeed.Utils.ExchangeType exchangeType = MyFeed.Utils.ExchangeType.Stock;
        if (filter != null)
            exchangeType = filter.GetExchange();
        return exchangeType;
    }

    public static List<string> GetInstrumentNames()
    {
        // Called only to make the exchange list load; its result is discarded.
        GetExchangeFilter(StringTable.LookupString(130629612));
        List<string> names = new List<string>();
        if (m_exchanges != null)
            names = m_exchanges.Keys.ToList();
        return names;
    }

    #region Exchange Values Code
    /// <summary>
    /// Forgets the exchange list, which the next GetExchangeFilter builds again.
    /// </summary>
    internal static void DropExchanges()
    {
        // Takes the same lock as GetExchangeFilter, so a rebuild in progress finishes before the
        // table is cleared.
        lock (typeof(SettingsCache))
        {
            m_exchanges = null;
        }
    }

    internal static MarketSessionFilter GetExchangeFilter(string aName)
    {
        MarketSessionFilter result = null;

        lock (typeof(SettingsCache))
        {
            // The dictionary is assigned once the document is read, before parsing. If the
            // document has no exchange list, it stays empty and later calls neither reload nor
            // find any name. A document that fails to load leaves it unassigned for the next call.
            if (m_exchanges == null)
            {
                XmlDocument exchangesXML = GetExchangesConfigXml();

                m_exchanges = new Dictionary<string, MarketSessionFilter>();

                // Only the first matching element is read; each of its child elements describes
                // one exchange.
                XmlNodeList nodes = exchangesXML.GetElementsByTagName(StringTable.LookupString(130616777));

                if (nodes == null || nodes.Count == 0)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130616806), new object[0]);
                    Logger.Write(false, StringTable.LookupString(130616806));
                    return null;
                }

                foreach (XmlNode node in nodes[0].ChildNodes)
                {
                    // Keys are upper-cased and the lookup at the end is exact, so only the
                    // upper-case form of a name can match, for example ABC but not abc.
                    String key = node.Name.ToUpper();
                    String firstText = node.Attributes[StringTable.LookupString(130616747)].Value;
                    String secondText = node.Attributes[StringTable.LookupString(130616665)].Value;
                    String thirdText = node.Attributes[StringTable.LookupString(130616654)].Value;
                    String typeText = node.Attributes[StringTable.LookupString(130629357)].Value;

                    int firstValue = 0, secondValue = 0, thirdValue = 0;

                    // A number that does not parse is logged and left at 0, and the entry is still
                    // added.
                    if (!int.TryParse(firstText, out firstValue))
                    {
                        Logger.Write(false, StringTable.LookupString(130616678) + key);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130616678) + key, new object[0]);
                    }
                    if (!int.TryParse(secondText, out secondValue))
                    {
                        Logger.Write(false, StringTable.LookupString(130616618) + key);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130616618) + key, new object[0]);
                    }
                    if (!int.TryParse(thirdText, out thirdValue))
                    {
                        Logger.Write(false, StringTable.LookupString(130616985) + key);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130616985) + key, new object[0]);
                    }

                    ValueTriplet settings = new ValueTriplet();
                    settings.FirstValue(firstValue);
                    settings.SecondValue(secondValue);
                    settings.ThirdValue(thirdValue);

                    MyFeed.Utils.ExchangeType exchangeType = MyFeed.Utils.ExchangeType.Stock;
                    try
                    {
                        // Text that Enum.Parse rejects, including text that differs from a member
                        // name only in case, falls back to Stock and logs an error.
                        exchangeType = (MyFeed.Utils.ExchangeType)Enum.Parse(typeof(MyFeed.Utils.ExchangeType), typeText);
                    }
                    catch
                    {
                        exchangeType = MyFeed.Utils.ExchangeType.Stock;
                        Logger.Write(false, StringTable.LookupString(130616898) + key);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130616898) + key, new object[0]);
                    }

                    // Names that collide after upper-casing keep the first entry and only log the
                    // later ones. For example, children named abc and ABC both map to ABC, and
                    // only the first is kept.
                    if (m_exchanges.ContainsKey(key))
                    {
                        Logger.Write(false, StringTable.LookupString(130616843) + key);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130616843) + key, new object[0]);
                    }
                    else
                    {
                        MarketSessionFilter exchangeSettings = new MarketSessionFilter(key, settings, exchangeType, null, null);
                        m_exchanges.Add(key, exchangeSettings);
                    }
                }
            }

            // A name absent from the table leaves the result null.
            if (m_exchanges.ContainsKey(aName))
                result = m_exchanges[aName];
        }

        return result;
    }

    #endregion

}
