using System;
using System.Collections.Generic;

internal sealed class FeedSettings : ConfigStore2
{
    static FeedSettings()
    {
    }

    /// <summary>
    /// Reads a unit and a count. When the lower-cased unit equals one lookup string, the count is
    /// multiplied by 60, so a stored 5 returns 300. Otherwise the count is returned as stored.
    /// </summary>
    internal static int GetRefreshInterval()
    {
        string key = StringTable.LookupString(130615532);
        string[] values = new string[2] { StringTable.LookupString(130615449), StringTable.LookupString(130627472) };
        // The code reads v[0] as the unit and v[1] as the count, matching the order the two
        // attributes were requested in.
        string[] v = QueryValues(key, values);

        int res = 0;
        // A missing or non-numeric count throws here. The exception is logged and the result stays
        // 0.
        try { res = int.Parse(v[1]); }
        catch (Exception ex) { Logger.LogExceptionWithMessage(StringTable.LookupString(130615426), ex); }

        // The unit is compared after ToLower, so a stored unit in any letter case matches the same
        // lookup string.
        string unit = (v[0] ?? string.Empty).ToLower();
        if (unit == StringTable.LookupString(130615480))
        {
            res *= 60;
        }

        return res;
    }
    /// <summary>
    /// Same rules as GetRefreshInterval but under its own key. A count that fails to parse gives 0,
    /// and a matching unit multiplies the count by 60.
    /// </summary>
    internal static int GetTimeoutInterval()
    {
        string key = StringTable.LookupString(130615380);
        string[] values = new string[2] { StringTable.LookupString(130615449), StringTable.LookupString(130627472) };
        string[] v = QueryValues(key, values);

        int res = 0;
        try { res = int.Parse(v[1]); }
        catch (Exception ex) { Logger.LogExceptionWithMessage(StringTable.LookupString(130615362), ex); }

        string unit = (v[0] ?? string.Empty).ToLower();
        if (unit == StringTable.LookupString(130615480))
        {
            res *= 60;
        }

        return res;
    }
    /// <summary>
    /// Only the count attribute is written. Any unit already stored stays in place and still
    /// decides the scaling when the value is read back.
    /// </summary>
    internal static void SaveRefreshInterval(int iMinute)
    {
        string key = StringTable.LookupString(130615380);
        string[] values = new string[1] { StringTable.LookupString(130627472) };
        string[] v = new string[1] { iMinute.ToString() };

        ExecuteValuesQuery(key, values, v);
    }


    internal static List<string> GetPrimaryFeeds()
    {
        return GetCatelogInfo(StringTable.LookupString(130615399));
    }
    /// <summary>
    /// Returns the stored list, with two required names appended when no case-insensitive match is
    /// already present. Existing entries keep their order and case. An empty stored list yields
    /// just those two.
    /// </summary>
    internal static List<string> GetFeedsEnsuringDefaults()
    {
        List<string> ret = GetCatelogInfo(StringTable.LookupString(130615317));

        bool bCat1 = false;
        bool bCat2 = false;

        string cat1 = StringTable.LookupString(130615326);
        string cat2 = StringTable.LookupString(130615307);
        foreach (string str in ret)
        {
            if (string.Compare(cat1, str, true) == 0)
            {
                bCat1 = true;
            }

            if (string.Compare(cat2, str, true) == 0)
            {
                bCat2 = true;
            }
        }
        if (!bCat1)
        {
            ret.Add(cat1);
        }
        if (!bCat2)
        {
            ret.Add(cat2);
        }

        return ret;
    }
    internal static List<string> GetSecondaryFeeds()
    {
        return GetCatelogInfo(StringTable.LookupString(130615333));
    }
    internal static List<string> GetTertiaryFeeds()
    {
        return GetCatelogInfo(StringTable.LookupString(130615343));
    }
    /// <summary>
    /// Builds a new list on every call, so callers may change the result without affecting later
    /// calls.
    /// </summary>
    internal static List<string> GetDefaultWatchList()
    {
        List<string> res = new List<string>();

        List<string> ss = new List<string>();
        ss.Add(StringTable.LookupString(130615770));
        ss.Add(StringTable.LookupString(130629304));
        ss.Add(StringTable.LookupString(130615755));
        ss.Add(StringTable.LookupString(130615307));
        ss.Add(StringTable.LookupString(130615326));
        ss.Add(StringTable.LookupString(130615783));
        ss.Add(StringTable.LookupString(130615785));
        foreach (string str in ss)
        {
            res.Add(str);
        }

        return res;
    }
    /// <summary>
    /// Builds a new list on every call, so callers may change the result without affecting later
    /// calls.
    /// </summary>
    internal static List<string> GetDefaultSymbolList()
    {
        List<string> res = new List<string>();

        List<string> ss = new List<string>();
        ss.Add(StringTable.LookupString(130629304));
        ss.Add(StringTable.LookupString(130615755));
        ss.Add(StringTable.LookupString(130615307));
        ss.Add(StringTable.LookupString(130615326));
        ss.Add(StringTable.LookupString(130615683));
        ss.Add(StringTable.LookupString(130615785));
        foreach (string str in ss)
        {
            res.Add(str);
        }

        return res;
    }

    public static string GetCurrentServer()
    {
        string server = ServerLocator.GetActiveServer();
        return server;
    }
    /// <summary>
    /// GetCurrentServer does not read this stored value. It returns whatever ServerLocator found
    /// reachable.
    /// </summary>
    public static void SaveServerSetting(string strName)
    {
        string key = StringTable.LookupString(130626408);
        string[] values = new string[1] { StringTable.LookupString(130627472) };
        string[] v = new string[1] { strName };

        ExecuteValuesQuery(key, values, v);
    }

    /// <summary>
    /// The single attribute holds names separated by '|'. Empty segments are dropped, so "A||B|"
    /// gives [A, B]. A missing value, or a result that is not exactly one item, gives an empty
    /// list.
    /// </summary>
    private static List<string> GetCatelogInfo(string key)
    {
        List<string> res = new List<string>();

        string[] values = new string[1] { StringTable.LookupString(130615739) };
        string[] v = QueryValues(key, values);
        if (v != null && v.Length == 1)
        {
            string[] items = v[0].Split('|');
            if (items != null && items.Length != 0)
            {
                foreach (string item in items)
                {
                    if (item != null && item.Length > 0)
                    {
                        res.Add(item);
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Every read and write in this class targets one fixed section of the settings store.
    /// </summary>
    protected static string[] QueryValues(string key, string[] values)
    {
        return ConfigStore2.ReadAttributes(StringTable.LookupString(130615721), key, values);
    }
    protected static bool ExecuteValuesQuery(string key, string[] values, string[] newValues)
    {
        return ConfigStore2.WriteAttributes(StringTable.LookupString(130615721), key, values, newValues);
    }
}
