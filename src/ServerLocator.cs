using System;
using System.Collections.Generic;

using System.Windows.Forms;

internal sealed class ServerLocator : ConfigStore2
{
    private static string sLastUsedDomain;
    private static string sBackupDomain;
    private static string sConnectOK;       // 测试成功的服务器
    private static int iConnectFailedCount;

    static ServerLocator()
    {
    }

    /// <summary>
    /// Returns the cached reachable server, probing only when none has been found yet.
    /// </summary>
    public static string GetActiveServer()
    {
        GetActiveDomain();

        return sConnectOK;
    }

    internal static string GetServerUrl()
    {
        GetActiveDomain();

        return StringTable.LookupString(130629171) + sConnectOK + StringTable.LookupString(130615979);
    }

    /// <summary>
    /// A server found reachable is cached for the process and never probed again. Each failed round
    /// increments a static counter that only a success resets. Once it reaches 10, later calls skip
    /// the loop and leave the server unset.
    /// </summary>
    private static void GetActiveDomain()
    {
        if (!string.IsNullOrEmpty(sConnectOK))
        {
            return;
        }

        while (iConnectFailedCount < 10)
        {
            string[] retValue = null;

            string _url = GetCommonHost();

            try
            {
                string[] s = null;
                if (_url != null)
                {
                    // Blank lines are removed. The first remaining line becomes the primary domain
                    // and the second the backup; a single line clears the backup.
                    s = _url.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (s != null)
                {
                    if (s.Length >= 2)
                    {
                        sLastUsedDomain = s[0];
                        sBackupDomain = s[1];
                    }
                    else if (s.Length == 1)
                    {
                        sLastUsedDomain = s[0];
                        sBackupDomain = string.Empty;
                    }

                    string sSec = StringTable.LookupString(130615644);
                    string sItem = StringTable.LookupString(130615625);
                    string[] keys = new string[] { StringTable.LookupString(130615679), StringTable.LookupString(130615661) };
                    string[] newValues = new string[] { sLastUsedDomain, sBackupDomain };
                    // The downloaded pair is persisted so that GetCommonHost tries these domains
                    // first on later calls.
                    ConfigStore2.WriteAttributes(sSec, sItem, keys, newValues);

                    retValue = new string[] { sLastUsedDomain, sBackupDomain };
                }
            }
            catch
            { }

            // Falls back to the stored pair when the download returned nothing or parsing threw.
            if (retValue == null)
            {
                string sSec = StringTable.LookupString(130615644);
                string sItem = StringTable.LookupString(130615625);
                string[] keys = new string[] { StringTable.LookupString(130615679), StringTable.LookupString(130615661) };
                retValue = ConfigStore2.ReadAttributes(sSec, sItem, keys);
            }
            if (retValue != null)
            {
                // Both indexes are read, so the stored pair is expected to hold two values.
                sLastUsedDomain = retValue[0];
                sBackupDomain = retValue[1];
            }

            // The backup domain is probed only when the primary one fails.
            if (IsActiveDomain(sLastUsedDomain))
            {
                sConnectOK = sLastUsedDomain;
            }
            else if (IsActiveDomain(sBackupDomain))
            {
                sConnectOK = sBackupDomain;
            }

            if (string.IsNullOrEmpty(sConnectOK))
            {
                iConnectFailedCount++;
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130615571), new object[0]);

                // The message box appears once, on the failure that brings the counter to 10.
                if (iConnectFailedCount >= 10)
                {
                    MessageBox.Show(StringTable.LookupString(130615609));
                    return;
                }
            }
            else
            {
                iConnectFailedCount = 0;
                return;
            }
        }
    }

    /// <summary>
    /// Candidates are the stored domains, turned into URLs, followed by the two fixed sites. The
    /// loop walks backwards and inserts at the front, so the stored order is kept and both stored
    /// entries precede the fixed sites. Returns the first non-empty download, or the last empty
    /// result.
    /// </summary>
    private static string GetCommonHost()
    {
        List<string> sites;
        sites = new List<string>();
        sites.Add(StringTable.LookupString(130616026));
        sites.Add(StringTable.LookupString(130616032));

        string sSec = StringTable.LookupString(130615644);
        string sItem = StringTable.LookupString(130615625);
        string[] keys = new string[] { StringTable.LookupString(130615679), StringTable.LookupString(130615661) };
        string[] retValue = ConfigStore2.ReadAttributes(sSec, sItem, keys);

        if (retValue != null && retValue.Length > 0)
        {
            int i;
            for (i = retValue.Length - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(retValue[i]))
                {
                    string sw = retValue[i].Trim();
                    // The suffix appended depends on how the stored value ends. The prefix is
                    // added unless the lower-cased result already ends with a given lookup string.
                    if (sw.EndsWith(StringTable.LookupString(130615946)))
                    {
                        sw += StringTable.LookupString(130615986);
                    }
                    else
                    {
                        sw += StringTable.LookupString(130615979);
                    }
                    if (!sw.ToLower().EndsWith(StringTable.LookupString(130615875)))
                    {
                        sw = StringTable.LookupString(130629171) + sw;
                    }

                    sites.Insert(0, sw);
                }
            }
        }

        string content = null;
        foreach (string s in sites)
        {
            content = RetryWebClient.DownloadStringNoCache(s, 2, 30);
            if (!string.IsNullOrEmpty(content))
            {
                break;
            }
        }

        return content;
    }

    /// <summary>
    /// A domain counts as reachable when a single-attempt download returns non-empty text. An empty
    /// or null domain is still turned into a URL and probed.
    /// </summary>
    private static bool IsActiveDomain(string domain)
    {
        string url = StringTable.LookupString(130629171) + domain + StringTable.LookupString(130615927);
        string content = WebDownloader.DownloadStringWithRetry(url, 1);
        if (!string.IsNullOrEmpty(content))
        {
            return true;
        }
        return false;
    }
}
