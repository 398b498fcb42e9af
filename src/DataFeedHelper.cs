/*
 * Fetches instrument symbol lists from the market feed and keeps a copy of each in a
 * SharedMarketFiles folder under the application base directory, falling back to that copy when
 * the feed reports no contracts. It also builds code maps from two-column reference files, which
 * are downloaded without caching or read from the same folder, and answers single lookups from
 * them. LookupCode reloads a map on every call, and IsSpecialSymbol builds on LookupCode.
 * ToCanonicalName and ToLegacyCode translate between two sets of MarketStrings constants and keep
 * no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

/// <summary>
/// Helper for symbol maps to convert friendly instrument translation to server sym and vice versa.
/// </summary>
internal sealed class DataFeedHelper
{
    /// <summary>
    /// Returns the symbol lines for one market kind, or null for any kind the switch does not list.
    /// The request key is a SettingsCache getter plus the shared suffix, and each kind has a fixed
    /// cache file name.
    /// </summary>
    public static List<string> GetDataLines(EntryKind marketType)
    {
        string exchDesc = null, configFile = null;

        switch (marketType)
        {
            case EntryKind.MCXDirect:
                exchDesc = SettingsCache.GetPrimaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "MCXInstrumentSymbols.lst"; 
                break;
            case EntryKind.FnODirect:
                exchDesc = SettingsCache.GetSecondaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "FnOInstrumentSymbols.lst"; break;
            case EntryKind.NCDEXDirect:
                exchDesc = SettingsCache.GetTertiaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "NCDEXInstrumentSymbols.lst"; break;
            case EntryKind.CurrencyDer:
                exchDesc = SettingsCache.GetQuaternaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "CurrencyDerInstrumentSymbols.lst"; break;
            case EntryKind.Equity:
                exchDesc = SettingsCache.GetQuinaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "EquityInstrumentSymbols.lst"; break;
            case EntryKind.Forex:
                exchDesc = SettingsCache.GetSenaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "ForexInstrumentSymbols.lst"; break;
            case EntryKind.Yahoo:
                exchDesc = SettingsCache.GetSeptenaryKey() + MarketStrings.SymbolListSuffix;
                configFile = "YahooInstrumentSymbols.lst"; break;
        }
        if (exchDesc == null) 
            return null;

        Logger.WriteMessage(LogLevel.Debug, MarketStrings.SymbolRequestLog, new object[] { exchDesc });

        WebFeedClient exM = WebFeedClient.GetClient(marketType);
        List<string> res = exM.FetchLines(exchDesc, MarketStrings.AddInstrumentSymbolRequestStr, false);
        // A reply made of only the no-contract marker, compared ignoring case, leads to a one
        // second wait, a fresh Authenticate on the same client and one more fetch; there is no
        // further retry.
        if (res.Count == 1 && string.Compare(res[0], MarketStrings.NoContractRes, true) == 0)
        {
            Logger.WriteMessage(LogLevel.Info, MarketStrings.NoContractRes, new object[0]);
            Thread.Sleep(1000);
            exM.Authenticate();
            res = exM.FetchLines(exchDesc, MarketStrings.AddInstrumentSymbolRequestStr, false);
        }

        string sharedPath = AppDomain.CurrentDomain.BaseDirectory;
        sharedPath = Path.Combine(sharedPath, "SharedMarketFiles");
        if (!Directory.Exists(sharedPath))
        {
            Directory.CreateDirectory(sharedPath);
        }
        configFile = Path.Combine(sharedPath, configFile);

        // If the marker is still the only line, the saved list is read instead, so that file must
        // already exist or File.ReadAllLines throws; any other reply overwrites the file with the
        // latest lines.
        if (res.Count == 1 && string.Compare(res[0], MarketStrings.NoContractRes, true) == 0)
        {
            res = File.ReadAllLines(configFile).ToList<string>();
        }
        else
        {
            File.WriteAllLines(configFile, res.ToArray());
        }
        return res;
    }

    /// <summary>
    /// Builds a map from the file named after the EntryKind in SharedMarketFiles, keyed by the
    /// uppercased second column with the uppercased first column as value. A missing file forces a
    /// download, and forceFabricate forces one even when the file exists.
    /// </summary>
    public static Dictionary<string, string> LoadCodeMap(EntryKind exch, bool forceFabricate)
    {
        string configFile = exch.ToString();
        Dictionary<string, string> map = new Dictionary<string, string>();
        string res = null;
        string sharedPath = AppDomain.CurrentDomain.BaseDirectory;
        sharedPath = Path.Combine(sharedPath, "SharedMarketFiles");
        if (!Directory.Exists(sharedPath))
        {
            Directory.CreateDirectory(sharedPath);
        }
        configFile = Path.Combine(sharedPath, configFile);
        try
        {
            if (!File.Exists(configFile))
                forceFabricate = true;

            if (forceFabricate)
            {
                // Up to three attempts with a 30 second timeout each, bypassing any cache; a null
                // or empty result falls back to the existing file, while a non-empty one replaces
                // it.
                res = RetryWebClient.DownloadStringNoCache(AppPaths2.GetReferenceFile(exch), 3, 30);
            }

            if (string.IsNullOrEmpty(res))
            {
                if (File.Exists(configFile))
                    res = File.ReadAllText(configFile);
            }
            else
            {
                WebDownloader.SaveLocalCopy(configFile, res);
            }
            // Blank lines are dropped. Example: " nifty , abc " adds key "ABC" with value "NIFTY";
            // "a,,b" still gives two fields because empty entries are removed; a line with three
            // non-empty fields is skipped; a field of only spaces is rejected after Trim; for a
            // repeated key the first line wins.
            var lines = res.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var arr = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr != null && arr.Length == 2 && !string.IsNullOrEmpty(arr[0]) && !string.IsNullOrEmpty(arr[1]))
                {
                    string server = arr[1].Trim().ToUpper();
                    string friendly = arr[0].Trim().ToUpper();
                    if (string.IsNullOrEmpty(friendly) == false && string.IsNullOrEmpty(server) == false &&
                        !map.ContainsKey(server))
                    {
                        map.Add(server, friendly);
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // Any exception is logged and the entries added so far are returned, so the caller
            // gets a possibly empty map.
            Logger.LogExceptionWithMessage(MarketStrings.ServerUnreachable, exc);
        }
        return map;
    }

    /// <summary>
    /// Uppercases the key and matches it exactly against MarketStrings constants; four codes give
    /// FnODir and five give EQ, including EQ itself, while null, empty or unmatched keys give null.
    /// </summary>
    public static string ToCanonicalName(string searchKey)
    {
        if (string.IsNullOrEmpty(searchKey) == true)
            return null;
        string exch = null;
        switch (searchKey.ToUpper())
        {
            case MarketStrings.ES:
                exch = MarketStrings.EquityCash;
                break;
            case MarketStrings.CS:
                exch = MarketStrings.CurrDer;
                break;
            case MarketStrings.FS:
            case MarketStrings.IS:
            case MarketStrings.OS:
            case MarketStrings.SS:
                exch = MarketStrings.FnODir;
                break;
            case MarketStrings.M:
                exch = MarketStrings.MCXdir;
                break;
            case MarketStrings.IND:
            case MarketStrings.EQ:
            case MarketStrings.OptionIndexType:
            case MarketStrings.OptionMiniIndexType:
            case MarketStrings.OptionStockType:
                exch = MarketStrings.EQ;
                break;
            default:
                break;
        }
        return exch;
    }

    /// <summary>
    /// Reverses ToCanonicalName for four names only; FnODir always comes back as FS, so IS, OS and
    /// SS do not survive a round trip, and EQ gives null.
    /// </summary>
    public static string ToLegacyCode(string searchKey)
    {
        if (string.IsNullOrEmpty(searchKey) == true)
            return null;
        string exch = null;
        switch (searchKey.ToUpper())
        {
            case MarketStrings.EquityCash:
                exch = MarketStrings.ES;
                break;
            case MarketStrings.CurrDer:
                exch = MarketStrings.CS;
                break;
            case MarketStrings.FnODir:
                exch = MarketStrings.FS;
                break;
            case MarketStrings.MCXdir:
                exch = MarketStrings.M;
                break;
            default:
                break;
        }
        return exch;
    }

    /// <summary>
    /// Reads the map from disk first and downloads only when it comes back empty, repeating this
    /// work on each call. The argument is matched as given against the uppercased second-column
    /// keys, so it must already be uppercase; the first-column value or null is returned.
    /// </summary>
    public static string LookupCode(EntryKind exch, string friendly)
    {
        var dict = DataFeedHelper.LoadCodeMap(exch, false);
        string server = null;
        if (dict == null || dict.Count == 0)
            dict = DataFeedHelper.LoadCodeMap(exch, true);

        if (dict.ContainsKey(friendly))
            server = dict[friendly];

        return server;
    }

    public static bool IsSpecialSymbol(string expiry)
    {
        bool expriring = false;
        if (!string.IsNullOrEmpty(expiry))
        {
            // Drops the first five characters of any value that starts with MarketStrings.EQ.
            if (expiry.StartsWith(MarketStrings.EQ))
                expiry = expiry.Substring(5);

            // The remaining text is looked up in the ComboType2 map, and only a result equal to
            // OptionStockType, ignoring case, makes the method return true.
            string eType = LookupCode (EntryKind.ComboType2, expiry);
            if (string.Compare(eType, MarketStrings.OptionStockType, true) == 0)
            {
                expriring = true;
            }
        }
        return expriring;
    }
}
