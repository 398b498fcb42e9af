/*
 * Reads and writes per-user settings kept in one settings store, most of them one key at a time.
 * Most accessors take a section name and key names from StringTable, then call ReadSettingValues
 * or WriteSettingValues. Those two pass one fixed store name on to ConfigStore2.ReadAttributes and
 * WriteAttributes. Values are stored as text: flags are written with bool.ToString and read back
 * by parsing or by a case-insensitive compare, and numbers go through ToString and int parsing.
 * Most getters fall back to a per-setting default when nothing is stored or the text won't parse.
 * Secret values pass through SecretProtector on the way in and out, and the token writers that
 * save two or three keys read back the unchanged ones first.
 */
using System;
using System.Drawing;
using System.IO;

/// <summary>
/// 個人専用セツテイ
/// </summary>
internal sealed class AccountProvider : ConfigStore2
{
    #region コンストラクタ
    /// <summary>
    /// Every member below is static, so callers use the class without creating an instance.
    /// </summary>
    public AccountProvider() { }
    #endregion

    #region メソツド

    #region ReadAcceptedFlag
    /// <summary>
    /// Returns true only when the first stored value equals a fixed text, ignoring case. A null
    /// result, an empty array, an empty string or any other text gives false. WriteAcceptedFlag
    /// stores bool.ToString output under the same section and key.
    /// </summary>
    public static bool ReadAcceptedFlag()
    {
        bool ret = false;
        // GetStoragePath reads from this same section under a different key.
        string section = StringTable.LookupString(130629400);
        string[] retStrAry;
        retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629390) });
        // string.Compare with ignoreCase true returns 0 for a match that differs only in letter
        // case.
        if (retStrAry != null && retStrAry.Length >= 1
            && !string.IsNullOrEmpty(retStrAry[0])
            && string.Compare(retStrAry[0], StringTable.LookupString(130629436), true) == 0)
        {
            ret = true;
        }
        return ret;
    }
    #endregion

    #region WriteAcceptedFlag
    /// <summary>
    /// Stores "True" or "False" and returns the success result that ConfigStore2.WriteAttributes
    /// reports.
    /// </summary>
    public static bool WriteAcceptedFlag(bool accepted)
    {
        string section = StringTable.LookupString(130629400);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629390) }, new string[] { accepted.ToString() });
    }
    #endregion

    #region GetStoragePath
    /// <summary>
    /// Returns the stored path when one is present and non-empty. Otherwise it builds a default
    /// path under ConfigStore2's folder. Only the path text is built; no folder is created on disk.
    /// </summary>
    public static string GetStoragePath()
    {
        string ret = null;
        string section = StringTable.LookupString(130629400);
        string[] retStrAry;
        retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130625751) });
        if (retStrAry == null || retStrAry.Length < 1 || string.IsNullOrEmpty(retStrAry[0]))
        {
            // デフォルトパス
            string folder = ConfigStore2.GetFolderPath();
            // The two Path.Combine calls nest the parts, giving folder, then the first fixed name,
            // then the second fixed name.
            ret = Path.Combine(folder, StringTable.LookupString(130625733));
            ret = Path.Combine(ret, StringTable.LookupString(130625780));
        }
        else if (!string.IsNullOrEmpty(retStrAry[0]))
        {
            ret = retStrAry[0].ToString();
        }
        return ret;
    }
    #endregion

    #region GetAccountType
    /// <summary>
    /// The account's kind as the watchlist page compares it: the first text for a trial licence,
    /// whose backfill the main form caps at five days, the second for any other. The licence is
    /// the main form's registration info.
    /// </summary>
    internal static string GetAccountType()
    {
        // When the main form returns nothing, or something that is not a QuoteSettings,
        // registration is null and the account counts as non-trial. The bitwise AND tests only the
        // Trial bit, so other provider bits set alongside it do not change the result.
        QuoteSettings registration = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, null, null) as QuoteSettings;
        if (registration != null && (registration.GetProvider() & EntryKind.Trial) == EntryKind.Trial)
        {
            return StringTable.LookupString(130645506);
        }
        return StringTable.LookupString(130565792);
    }
    #endregion

    #region GetPrimaryEntry
    /// <summary>
    /// Reads a key and its protected value from one section. It indexes [0] and [1] directly, so it
    /// relies on ReadSettingValues returning one element for each requested key, in order. If
    /// unprotecting fails, the error is logged and the entry is built with the stored key and a
    /// null value.
    /// </summary>
    public static KeyValueEntry GetPrimaryEntry()
    {
        string section = StringTable.LookupString(130625767);
        string[] retStrAry;
        retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130625681), StringTable.LookupString(130625669) });
        string key = retStrAry[0];
        string value = null;
        try
        {
            // Reverses the SecretProtector.ProtectString applied in SavePrimaryEntry.
            value = SecretProtector.UnprotectString(retStrAry[1]);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130625672), ex);
        }
        // The entry is returned even when decryption failed, so callers must expect a null Value.
        KeyValueEntry ret = new KeyValueEntry(key, value);
        return ret;
    }
    #endregion

    #region GetSecondaryEntry
    /// <summary>
    /// Uses the same two key names as GetPrimaryEntry in a different section, so only the section
    /// tells the two entries apart. A decryption failure is logged with its own message.
    /// </summary>
    public static KeyValueEntry GetSecondaryEntry()
    {
        string section = StringTable.LookupString(130625700);
        string[] retStrAry;
        retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130625681), StringTable.LookupString(130625669) });
        string key = retStrAry[0];
        string value = null;
        try
        {
            value = SecretProtector.UnprotectString(retStrAry[1]);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130625617), ex);
        }
        KeyValueEntry ret = new KeyValueEntry(key, value);
        return ret;
    }
    #endregion

    #region LoadProxyConfig
    /// <summary>
    /// Reads the enabled flag, host, port, user and password in that key order. The result is null
    /// unless exactly five values come back. Host and port are passed on as stored text, and the
    /// port is never parsed here.
    /// </summary>
    public static ProxySettings LoadProxyConfig()
    {
        ProxySettings ret = null;
        string section = StringTable.LookupString(130625612);
        string[] keys = new string[] {
                                    StringTable.LookupString(130625648),
                                    StringTable.LookupString(130625633),
                                    StringTable.LookupString(130625559),
                                    StringTable.LookupString(130625560),
                                    StringTable.LookupString(130625545)
                                    };
        string[] retStrAry = ReadSettingValues(section, keys);
        if (retStrAry.Length == 5)
        {
            bool enabled = false;
            string host = retStrAry[1];
            string port = retStrAry[2];
            string user = null;
            string password = null;
            // When TryParse fails, enabled is left false and the raw text is logged as a warning.
            // Loading continues with the other fields.
            if (!bool.TryParse(retStrAry[0], out enabled))
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130625598), new object[] { retStrAry[0] });
            }
            // User and password are unprotected only when their text is non-empty. Both share one
            // try block: if the user fails, password is skipped and both stay null. If only the
            // password fails, the user is kept and the password stays null.
            try
            {
                if (retStrAry[3] != null && retStrAry[3].Length > 0)
                {
                    user = SecretProtector.UnprotectString(retStrAry[3]);
                }
                if (retStrAry[4] != null && retStrAry[4].Length > 0)
                {
                    password = SecretProtector.UnprotectString(retStrAry[4]);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130625999), new object[] { ex.Message, ex.StackTrace });
            }
            // The object is built whether or not the parsing or decryption above succeeded.
            ret = new ProxySettings(enabled, host, port, user, password);
        }
        return ret;
    }
    #endregion

    #region SaveProxyConfig
    /// <summary>
    /// Writes the same five keys, in the same order, that LoadProxyConfig reads, so the two methods
    /// must be changed together. proxy must not be null. The write result is not returned.
    /// </summary>
    public static void SaveProxyConfig(ProxySettings proxy)
    {
        // User and password are protected even when they are empty. LoadProxyConfig unprotects
        // them only if the stored text is non-empty.
        string user = SecretProtector.ProtectString(proxy.ProxyUser());
        string password = SecretProtector.ProtectString(proxy.ProxyPassword());
        string section = StringTable.LookupString(130625612);
        string[] keys = new string[] {
                                    StringTable.LookupString(130625648),
                                    StringTable.LookupString(130625633),
                                    StringTable.LookupString(130625559),
                                    StringTable.LookupString(130625560),
                                    StringTable.LookupString(130625545)
                                    };
        // The enabled flag is stored with bool.ToString, which is the form that bool.TryParse in
        // LoadProxyConfig reads back.
        string[] sets = new string[] { proxy.IsEnabled().ToString(), proxy.ProxyHost(), proxy.ProxyPort(), user, password };
        WriteSettingValues(section, keys, sets);
    }
    #endregion

    #region SavePrimaryEntry
    /// <summary>
    /// Stores the key as plain text and only the value protected, matching the way GetPrimaryEntry
    /// reads them. entry must not be null.
    /// </summary>
    public static void SavePrimaryEntry(KeyValueEntry entry)
    {
        string key = entry.Key;
        string valueEnc = SecretProtector.ProtectString(entry.Value);
        string section = StringTable.LookupString(130625767);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130625681), StringTable.LookupString(130625669) },
                                    new string[] { key, valueEnc });
    }
    #endregion

    #region SaveSecondaryEntry
    /// <summary>
    /// Same as SavePrimaryEntry, but writes to the secondary section that GetSecondaryEntry reads.
    /// </summary>
    public static void SaveSecondaryEntry(KeyValueEntry entry)
    {
        string key = entry.Key;
        string valueEnc = SecretProtector.ProtectString(entry.Value);
        string section = StringTable.LookupString(130625700);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130625681), StringTable.LookupString(130625669) },
                                    new string[] { key, valueEnc });
    }
    #endregion

    #region GetUserFilePath
    /// <summary>
    /// Returns the stored path if it is non-empty. Otherwise it returns ConfigStore2's folder
    /// combined with a fixed file name. A null array, an empty array, a null value or an empty
    /// value all give the default.
    /// </summary>
    public static string GetUserFilePath()
    {
        string section = StringTable.LookupString(130625968);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629184) });
        string ret = null;
        if (retStrAry == null || retStrAry.Length == 0 || retStrAry[0] == null || retStrAry[0].Length == 0)
        {
            ret = ConfigStore2.GetFolderPath();
            return Path.Combine(ret, StringTable.LookupString(130625952));
        }
        ret = retStrAry[0];
        return ret;
    }
    #endregion

    #region SaveUserFilePath
    /// <summary>
    /// Writes the path as given. An empty string reads back through GetUserFilePath as the default
    /// path.
    /// </summary>
    public static bool SaveUserFilePath(string path)
    {
        string section = StringTable.LookupString(130625968);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629184) }, new string[] { path });
    }
    #endregion

    #region GetFlagA
    /// <summary>
    /// Flags A, B, C, D, E, G, H, P and S all use the same key name, each in its own section, so
    /// only the section tells them apart. With nothing stored this returns false. bool.Parse
    /// accepts "True" or "False" in any case; null or any other text is logged as an error and
    /// gives false, and the bad value stays stored.
    /// </summary>
    public static bool GetFlagA()
    {
        string section = StringTable.LookupString(130625963);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130625887), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagA
    /// <summary>
    /// Returns whether ConfigStore2 reported a successful write.
    /// </summary>
    public static bool SetFlagA(bool flag)
    {
        string section = StringTable.LookupString(130625963);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagB
    /// <summary>
    /// Same read-and-parse pattern as GetFlagA, in its own section and with its own error message.
    /// </summary>
    public static bool GetFlagB()
    {
        string section = StringTable.LookupString(130625917);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130625897), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagB
    /// <summary>
    /// Writes the flag as bool.ToString text and returns the write result.
    /// </summary>
    public static bool SetFlagB(bool flag)
    {
        string section = StringTable.LookupString(130625917);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region LoadValueList
    /// <summary>
    /// Reads a '|'-separated list of names together with a selected name. Split keeps empty
    /// entries, so "a||b" gives ["a", "", "b"] and "" gives [""]. Both values are indexed directly,
    /// so the store must return two elements.
    /// </summary>
    public static SelectionState LoadValueList()
    {
        string section = StringTable.LookupString(130625847);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130625851), StringTable.LookupString(130626256) });
        string[] names = retStrAry[0].Split(new char[] { '|' });
        string name = retStrAry[1];
        SelectionState ret = new SelectionState();
        ret.SetName(name);
        ret.SetNames(names);
        return ret;
    }
    #endregion

    #region SaveValueList
    /// <summary>
    /// Writes only the selected name. The stored list key is left unchanged.
    /// </summary>
    public static bool SaveValueList(string name)
    {
        string section = StringTable.LookupString(130625847);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130626256) }, new string[] { name });
    }
    #endregion

    #region GetWindowBounds
    /// <summary>
    /// Reads X, Y, Width and Height in that key order. int.TryParse sets its out value to 0 when it
    /// fails, so any missing or bad field becomes 0. For example, ["10", "20", "abc", "300"] gives
    /// Rectangle(10, 20, 0, 300).
    /// </summary>
    public static Rectangle GetWindowBounds()
    {
        string section = StringTable.LookupString(130626252);
        string[] rgks = new string[] {
                                    StringTable.LookupString(130626289),
                                    StringTable.LookupString(130626298),
                                    StringTable.LookupString(130626287),
                                    StringTable.LookupString(130626195)
                                    };
        string[] retStrAry = ReadSettingValues(section, rgks);
        int x = 0;
        int y = 0;
        int width = 0;
        int height = 0;
        int.TryParse(retStrAry[0], out x);
        int.TryParse(retStrAry[1], out y);
        int.TryParse(retStrAry[2], out width);
        int.TryParse(retStrAry[3], out height);
        Rectangle ret = new Rectangle(x, y, width, height);
        return ret;
    }
    #endregion

    #region SaveWindowBounds
    /// <summary>
    /// Uses the same key order as GetWindowBounds. The four ints are written as decimal text, which
    /// int.TryParse reads back.
    /// </summary>
    public static bool SaveWindowBounds(Rectangle rect)
    {
        string section = StringTable.LookupString(130626252);
        string[] rgks = new string[] {
                                    StringTable.LookupString(130626289),
                                    StringTable.LookupString(130626298),
                                    StringTable.LookupString(130626287),
                                    StringTable.LookupString(130626195)
                                    };
        string[] sets = new string[] { rect.X.ToString(), rect.Y.ToString(), rect.Width.ToString(), rect.Height.ToString() };
        return WriteSettingValues(section, rgks, sets);
    }
    #endregion

    #region GetFlagC
    /// <summary>
    /// Same read-and-parse pattern as GetFlagA: false when nothing is stored or the text does not
    /// parse.
    /// </summary>
    public static bool GetFlagC()
    {
        string section = StringTable.LookupString(130626182);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626237), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagC
    /// <summary>
    /// Writes to the section that GetFlagC reads.
    /// </summary>
    public static bool SetFlagC(bool flag)
    {
        string section = StringTable.LookupString(130626182);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagD
    /// <summary>
    /// False when nothing is stored or the text does not parse, with its own error message.
    /// </summary>
    public static bool GetFlagD()
    {
        string section = StringTable.LookupString(130626138);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626161), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagD
    /// <summary>
    /// Writes to the section that GetFlagD reads.
    /// </summary>
    public static bool SetFlagD(bool flag)
    {
        string section = StringTable.LookupString(130626138);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagE
    /// <summary>
    /// Unlike flags A to D, a stored value that does not parse is overwritten with "False", so
    /// later reads parse cleanly. The result of that write is ignored, and false is returned either
    /// way.
    /// </summary>
    public static bool GetFlagE()
    {
        string section = StringTable.LookupString(130626078);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626056), new object[0]);
            // 読めない値はfalseで上書き
            WriteSettingValues(StringTable.LookupString(130626078), new string[] { StringTable.LookupString(130629409) }, new string[] { false.ToString() });
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagE
    /// <summary>
    /// Returns nothing, so write failures are not reported to the caller.
    /// </summary>
    public static void SetFlagE(bool flag)
    {
        string section = StringTable.LookupString(130626078);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagF
    /// <summary>
    /// Uses its own key name rather than the key shared by most flags. Like GetFlagE, it rewrites a
    /// value that does not parse as "False".
    /// </summary>
    public static bool GetFlagF()
    {
        string section = StringTable.LookupString(130626516);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626499) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626544), new object[0]);
            // 読めない値はfalseで上書き
            WriteSettingValues(StringTable.LookupString(130626516), new string[] { StringTable.LookupString(130626499) }, new string[] { false.ToString() });
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagF
    public static void SetFlagF(bool flag)
    {
        string section = StringTable.LookupString(130626516);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626499) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagG
    /// <summary>
    /// Same pattern as GetFlagA: false when nothing is stored or the text does not parse.
    /// </summary>
    public static bool GetFlagG()
    {
        string section = StringTable.LookupString(130626457);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626442), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagG
    /// <summary>
    /// Writes to the section that GetFlagG reads and returns the write result.
    /// </summary>
    public static bool SetFlagG(bool flag)
    {
        string section = StringTable.LookupString(130626457);
        return WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetHiddenFolderPath
    /// <summary>
    /// Returns a folder that sits beside the settings file, creating it and marking it hidden if it
    /// does not exist. The path is returned even when setting the hidden attribute fails.
    /// </summary>
    internal static string GetHiddenFolderPath()
    {
        // Must run first so that ConfigStore2.FilePath is set before its directory is taken.
        ConfigStore2.EnsureFilePath();
        string ret = Path.GetDirectoryName(ConfigStore2.FilePath);
        ret = Path.Combine(ret, StringTable.LookupString(130626385));
        if (File.Exists(ret))
        {
            // A plain file with the folder's name would make CreateDirectory throw, so the file is
            // removed first.
            File.Delete(ret);
        }
        if (!Directory.Exists(ret))
        {
            Directory.CreateDirectory(ret);
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(ret);
                // OR keeps the directory's existing attributes and adds Hidden. This is done only
                // for a newly created directory; an existing one keeps its attributes as they are.
                dirInfo.Attributes = dirInfo.Attributes | FileAttributes.Hidden;
            }
            catch (Exception ex)
            {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130626371), ex);
            }
        }
        return ret;
    }
    #endregion

    #region GetStringSettingA
    /// <summary>
    /// Returns the stored text. A null array, an empty array, or a null or empty value all give the
    /// same fixed default from StringTable.
    /// </summary>
    internal static string GetStringSettingA()
    {
        string ret = StringTable.LookupString(130626405);
        string section = StringTable.LookupString(130622047);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626408) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return ret;
        }
        ret = retStrAry[0];
        if (ret == null || ret.Length == 0)
        {
            ret = StringTable.LookupString(130626405);
        }
        return ret;
    }
    #endregion

    #region SetStringSettingA
    /// <summary>
    /// Writes the value as given. An empty value reads back through GetStringSettingA as the
    /// default.
    /// </summary>
    internal static void SetStringSettingA(string value)
    {
        string section = StringTable.LookupString(130622047);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626408) }, new string[] { value });
    }
    #endregion

    #region GetFlagH
    /// <summary>
    /// Defaults to true when nothing is stored or the stored value is null. bool.TryParse sets its
    /// out value to false when it fails, so unparseable text such as "yes" gives false, not the
    /// default.
    /// </summary>
    internal static bool GetFlagH()
    {
        bool ret = true;
        string section = StringTable.LookupString(130626335);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length != 0 && retStrAry[0] != null)
        {
            bool.TryParse(retStrAry[0], out ret);
        }
        return ret;
    }
    #endregion

    #region SetFlagH
    /// <summary>
    /// Writes to the section that GetFlagH reads.
    /// </summary>
    internal static void SetFlagH(bool flag)
    {
        string section = StringTable.LookupString(130626335);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetStringSettingB
    /// <summary>
    /// Same default-on-empty pattern as GetStringSettingA, with its own section, key and default.
    /// </summary>
    internal static string GetStringSettingB()
    {
        string ret = StringTable.LookupString(130626359);
        string section = StringTable.LookupString(130626363);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626772) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return ret;
        }
        ret = retStrAry[0];
        if (ret == null || ret.Length == 0)
        {
            ret = StringTable.LookupString(130626359);
        }
        return ret;
    }
    #endregion

    #region SetStringSettingB
    /// <summary>
    /// Writes the value as given. An empty value reads back through GetStringSettingB as the
    /// default.
    /// </summary>
    internal static void SetStringSettingB(string value)
    {
        string section = StringTable.LookupString(130626363);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626772) }, new string[] { value });
    }
    #endregion

    #region GetTokenA
    /// <summary>
    /// Returns the stored value, or null when the read gives a null or empty array.
    /// </summary>
    internal static string GetTokenA()
    {
        string section = StringTable.LookupString(130626779);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626764) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region GetTokenB
    /// <summary>
    /// This section holds tokens B, C and D and flags I, J and K under separate keys. Returns null
    /// when nothing is read.
    /// </summary>
    internal static string GetTokenB()
    {
        string section = StringTable.LookupString(130624841);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626806) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SaveTokenPair
    /// <summary>
    /// Writes token B and token D in one call. D is read first and written back with its current
    /// value, so only B changes.
    /// </summary>
    internal static void SaveTokenPair(string tokenB)
    {
        string tokenD = GetTokenD();
        string section = StringTable.LookupString(130624841);
        string[] keys = new string[] { StringTable.LookupString(130626806), StringTable.LookupString(130626789) };
        WriteSettingValues(section, keys, new string[] { tokenB, tokenD });
    }
    #endregion

    #region GetTokenC
    /// <summary>
    /// Reads token C from the same section as tokens B and D.
    /// </summary>
    internal static string GetTokenC()
    {
        string section = StringTable.LookupString(130624841);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626795) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SaveTokenC
    /// <summary>
    /// Writes only token C's key, so the other keys in the section are not touched.
    /// </summary>
    internal static void SaveTokenC(string tokenC)
    {
        GetTokenD();
        string section = StringTable.LookupString(130624841);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626795) }, new string[] { tokenC });
    }
    #endregion

    #region GetTokenD
    /// <summary>
    /// Returns the stored token D, or null when nothing is read.
    /// </summary>
    internal static string GetTokenD()
    {
        string section = StringTable.LookupString(130624841);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626789) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SaveTokenPairAlt
    /// <summary>
    /// Mirrors SaveTokenPair: B is read first and written back with its current value, so only D
    /// changes.
    /// </summary>
    internal static void SaveTokenPairAlt(string tokenD)
    {
        string tokenB = GetTokenB();
        string section = StringTable.LookupString(130624841);
        string[] keys = new string[] { StringTable.LookupString(130626806), StringTable.LookupString(130626789) };
        WriteSettingValues(section, keys, new string[] { tokenB, tokenD });
    }
    #endregion

    #region GetFlagI
    /// <summary>
    /// Returns false when the value is missing or null. Otherwise the result is true unless the
    /// value equals one fixed text, ignoring case, so any other text counts as true.
    /// </summary>
    internal static bool GetFlagI()
    {
        string section = StringTable.LookupString(130624841);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626712) });
        if (retStrAry == null || retStrAry.Length == 0 || retStrAry[0] == null)
        {
            return false;
        }
        bool ret = true;
        if (string.Compare(retStrAry[0], StringTable.LookupString(130626741), true) == 0)
        {
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagI
    /// <summary>
    /// Writes only the flag key, as bool.ToString text.
    /// </summary>
    internal static void SetFlagI(bool flag)
    {
        GetTokenB();
        string section = StringTable.LookupString(130624841);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626712) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagJ
    /// <summary>
    /// False when nothing is stored or the text does not parse.
    /// </summary>
    internal static bool GetFlagJ()
    {
        string section = StringTable.LookupString(130624841);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626745) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626629), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SaveFlagJWithTokens
    /// <summary>
    /// Writes token B, token D and flag J in one call. B and D are read from the store and written
    /// back, so only J changes.
    /// </summary>
    internal static void SaveFlagJWithTokens(bool flag)
    {
        string tokenB = GetTokenB();
        GetTokenD();
        string section = StringTable.LookupString(130624841);
        string[] keys = new string[] {
                                    StringTable.LookupString(130626806),
                                    StringTable.LookupString(130626789),
                                    StringTable.LookupString(130626745)
                                    };
        string[] sets = new string[] { tokenB, GetTokenD(), flag.ToString() };
        WriteSettingValues(section, keys, sets);
    }
    #endregion

    #region GetFlagK
    /// <summary>
    /// False when nothing is stored or the text does not parse.
    /// </summary>
    internal static bool GetFlagK()
    {
        string section = StringTable.LookupString(130624841);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626579) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626615), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagK
    /// <summary>
    /// Writes flag K into the shared token section.
    /// </summary>
    internal static void SetFlagK(bool flag)
    {
        string section = StringTable.LookupString(130624841);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626579) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagL
    /// <summary>
    /// This section holds flags L and M, string C and the count setting. L is false when nothing is
    /// stored or the text does not parse.
    /// </summary>
    internal static bool GetFlagL()
    {
        string section = StringTable.LookupString(130621682);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629390) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130627013), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagL
    /// <summary>
    /// Writes to the section that GetFlagL reads.
    /// </summary>
    internal static void SetFlagL(bool flag)
    {
        string section = StringTable.LookupString(130621682);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629390) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagM
    /// <summary>
    /// Unlike L, M defaults to true both when nothing is stored and when the text does not parse.
    /// It logs the same message as GetFlagL.
    /// </summary>
    internal static bool GetFlagM()
    {
        string section = StringTable.LookupString(130621682);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130627049) });
        if (retStrAry.Length == 0)
        {
            return true;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130627013), new object[0]);
            ret = true;
        }
        return ret;
    }
    #endregion

    #region SetFlagM
    /// <summary>
    /// Writes to the section that GetFlagM reads.
    /// </summary>
    internal static void SetFlagM(bool flag)
    {
        string section = StringTable.LookupString(130621682);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130627049) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetStringC
    /// <summary>
    /// Returns null when the read gives an empty array; otherwise returns the stored value as it
    /// is.
    /// </summary>
    internal static string GetStringC()
    {
        string section = StringTable.LookupString(130621682);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626949) });
        if (retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringC
    /// <summary>
    /// value must not be null, because ToString is called on it.
    /// </summary>
    internal static void SetStringC(string value)
    {
        string section = StringTable.LookupString(130621682);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626949) }, new string[] { value.ToString() });
    }
    #endregion

    #region GetCountSetting
    /// <summary>
    /// Defaults to 3 when nothing is stored. int.Parse throws on null, empty text, non-digits or
    /// values outside the int range, and all of these give 3. There is no range check, so "-5"
    /// returns -5.
    /// </summary>
    internal static int GetCountSetting()
    {
        int defaultCount = 3;
        string section = StringTable.LookupString(130621682);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626952) });
        if (retStrAry.Length == 0)
        {
            return defaultCount;
        }
        int ret;
        try
        {
            ret = int.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130627013), new object[0]);
            ret = defaultCount;
        }
        return ret;
    }
    #endregion

    #region SetCountSetting
    /// <summary>
    /// Writes the count as decimal text.
    /// </summary>
    internal static void SetCountSetting(int count)
    {
        string section = StringTable.LookupString(130621682);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626952) }, new string[] { count.ToString() });
    }
    #endregion

    #region GetStringD
    /// <summary>
    /// Returns null when the read gives a null or empty array.
    /// </summary>
    internal static string GetStringD()
    {
        string section = StringTable.LookupString(130626982);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626900) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringD
    /// <summary>
    /// Writes the value as given; no ToString call is made, unlike SetStringC.
    /// </summary>
    internal static void SetStringD(string value)
    {
        string section = StringTable.LookupString(130626982);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626900) }, new string[] { value });
    }
    #endregion

    #region GetStringE
    /// <summary>
    /// This section also holds the interval, flags N and O, and the level setting.
    /// </summary>
    internal static string GetStringE()
    {
        string section = StringTable.LookupString(130621623);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626906) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringE
    internal static void SetStringE(string value)
    {
        string section = StringTable.LookupString(130621623);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626906) }, new string[] { value });
    }
    #endregion

    #region GetIntervalSeconds
    /// <summary>
    /// Keeps stored values from 1 to 60 and falls back to 3 for anything else. int.TryParse sets 0
    /// on failure, and 0 is then caught by the range check. For example, "45" gives 45, while "90",
    /// "0" and "abc" each give 3.
    /// </summary>
    internal static int GetIntervalSeconds()
    {
        int ret = 3;
        string section = StringTable.LookupString(130621623);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626889) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return ret;
        }
        int.TryParse(retStrAry[0], out ret);
        if (ret <= 0 || ret > 60)
        {
            ret = 3;
        }
        return ret;
    }
    #endregion

    #region SetIntervalSeconds
    /// <summary>
    /// Writes any int. A value outside 1 to 60 reads back through GetIntervalSeconds as 3.
    /// </summary>
    internal static void SetIntervalSeconds(int interval)
    {
        string section = StringTable.LookupString(130621623);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626889) }, new string[] { interval.ToString() });
    }
    #endregion

    #region GetFlagN
    /// <summary>
    /// Defaults to true both when nothing is stored and when the text does not parse.
    /// </summary>
    internal static bool GetFlagN()
    {
        string section = StringTable.LookupString(130621623);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626918) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return true;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626846), new object[0]);
            ret = true;
        }
        return ret;
    }
    #endregion

    #region SetFlagN
    internal static void SetFlagN(bool flag)
    {
        string section = StringTable.LookupString(130621623);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626918) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagO
    /// <summary>
    /// Defaults to true both when nothing is stored and when the text does not parse, with its own
    /// error message.
    /// </summary>
    internal static bool GetFlagO()
    {
        string section = StringTable.LookupString(130621623);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130626848) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return true;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130627291), new object[0]);
            ret = true;
        }
        return ret;
    }
    #endregion

    #region SetFlagO
    internal static void SetFlagO(bool flag)
    {
        string section = StringTable.LookupString(130621623);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130626848) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetLevelSetting
    /// <summary>
    /// Defaults to 1 when nothing is stored or the text does not parse. There is no range check, so
    /// "0" gives 0 and "abc" gives 1.
    /// </summary>
    internal static int GetLevelSetting()
    {
        int level = 1;
        string section = StringTable.LookupString(130621623);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130627308) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return level;
        }
        int ret;
        try
        {
            if (!int.TryParse(retStrAry[0], out level))
            {
                level = 1;
            }
            ret = level;
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130627227), new object[0]);
            ret = level;
        }
        return ret;
    }
    #endregion

    #region SetLevelSetting
    /// <summary>
    /// Writes the level as decimal text.
    /// </summary>
    internal static void SetLevelSetting(int level)
    {
        string section = StringTable.LookupString(130621623);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130627308) }, new string[] { level.ToString() });
    }
    #endregion

    #region GetStringF
    /// <summary>
    /// Uses the same key name as GetUserFilePath but a different section. Returns null when the
    /// read gives an empty array.
    /// </summary>
    public static string GetStringF()
    {
        string section = StringTable.LookupString(130627232);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629184) });
        if (retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringF
    /// <summary>
    /// value must not be null, because ToString is called on it.
    /// </summary>
    public static void SetStringF(string value)
    {
        string section = StringTable.LookupString(130627232);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629184) }, new string[] { value.ToString() });
    }
    #endregion

    #region GetStringG
    /// <summary>
    /// Uses the same key name as GetStringF, in its own section.
    /// </summary>
    public static string GetStringG()
    {
        string section = StringTable.LookupString(130627165);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629184) });
        if (retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringG
    public static void SetStringG(string value)
    {
        // Unlike SetStringF, a null value is replaced with an empty string, so the ToString call
        // below cannot fail.
        if (value == null) value = string.Empty;
        string section = StringTable.LookupString(130627165);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629184) }, new string[] { value.ToString() });
    }
    #endregion

    #region GetFlagP
    /// <summary>
    /// Defaults to true when nothing is stored. It returns false only for the same fixed text that
    /// GetFlagI checks, ignoring case. A null value compares as unequal and gives true.
    /// </summary>
    public static bool GetFlagP()
    {
        string section = StringTable.LookupString(130627196);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return true;
        }
        if (string.Compare(retStrAry[0], StringTable.LookupString(130626741), true) == 0)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region SetFlagP
    /// <summary>
    /// Writes to the section that GetFlagP reads.
    /// </summary>
    public static void SetFlagP(bool flag)
    {
        string section = StringTable.LookupString(130627196);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetFlagQ
    /// <summary>
    /// Returns true only when the value equals the fixed text that ReadAcceptedFlag compares
    /// against. It uses the same key name as that flag, in a different section; missing or other
    /// text gives false.
    /// </summary>
    internal static bool GetFlagQ()
    {
        string section = StringTable.LookupString(130621585);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629390) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return false;
        }
        if (string.Compare(retStrAry[0], StringTable.LookupString(130629436), true) == 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region SetFlagQ
    /// <summary>
    /// Writes to the section that GetFlagQ reads.
    /// </summary>
    internal static void SetFlagQ(bool flag)
    {
        string section = StringTable.LookupString(130621585);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629390) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetStringH
    /// <summary>
    /// Reads from the same section as flag Q and string I. Returns null when nothing is read.
    /// </summary>
    internal static string GetStringH()
    {
        string section = StringTable.LookupString(130621585);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130627183) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringH
    /// <summary>
    /// value must not be null, because ToString is called on it.
    /// </summary>
    internal static void SetStringH(string value)
    {
        string section = StringTable.LookupString(130621585);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130627183) }, new string[] { value.ToString() });
    }
    #endregion

    #region GetStringI
    /// <summary>
    /// Returns null when the read gives an empty array.
    /// </summary>
    public static string GetStringI()
    {
        string section = StringTable.LookupString(130621585);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130627090) });
        if (retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringI
    /// <summary>
    /// value must not be null, because ToString is called on it.
    /// </summary>
    public static void SetStringI(string value)
    {
        string section = StringTable.LookupString(130621585);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130627090) }, new string[] { value.ToString() });
    }
    #endregion

    #region GetFlagR
    /// <summary>
    /// Same compare as GetFlagQ in its own section: true only for the fixed text, false for
    /// anything else or when nothing is stored.
    /// </summary>
    internal static bool GetFlagR()
    {
        string section = StringTable.LookupString(130627087);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629390) });
        if (retStrAry == null || retStrAry.Length == 0)
        {
            return false;
        }
        if (string.Compare(retStrAry[0], StringTable.LookupString(130629436), true) == 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region SetFlagR
    /// <summary>
    /// Writes to the section that GetFlagR reads.
    /// </summary>
    internal static void SetFlagR(bool flag)
    {
        string section = StringTable.LookupString(130627087);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629390) }, new string[] { flag.ToString() });
    }
    #endregion

    #region IsNotBusy
    /// <summary>
    /// Reads no stored setting. The result depends only on whether ClientTag.ProductId is zero.
    /// </summary>
    public static bool IsNotBusy()
    {
        if (ClientTag.ProductId == 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region GetFlagS
    /// <summary>
    /// False when nothing is stored or the text does not parse. It logs the same message as
    /// GetFlagE but does not rewrite the stored value.
    /// </summary>
    public static bool GetFlagS()
    {
        string section = StringTable.LookupString(130621863);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130629409) });
        if (retStrAry.Length == 0)
        {
            return false;
        }
        bool ret;
        try
        {
            ret = bool.Parse(retStrAry[0]);
        }
        catch (Exception)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130626056), new object[0]);
            ret = false;
        }
        return ret;
    }
    #endregion

    #region SetFlagS
    /// <summary>
    /// Writes to the section that GetFlagS reads.
    /// </summary>
    public static void SetFlagS(bool flag)
    {
        string section = StringTable.LookupString(130621863);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130629409) }, new string[] { flag.ToString() });
    }
    #endregion

    #region GetStringJ
    /// <summary>
    /// Reads from the same section as flag S. Returns null when the read gives an empty array.
    /// </summary>
    public static string GetStringJ()
    {
        string section = StringTable.LookupString(130621863);
        string[] retStrAry = ReadSettingValues(section, new string[] { StringTable.LookupString(130627129) });
        if (retStrAry.Length == 0)
        {
            return null;
        }
        return retStrAry[0];
    }
    #endregion

    #region SetStringJ
    /// <summary>
    /// value must not be null, because ToString is called on it.
    /// </summary>
    public static void SetStringJ(string value)
    {
        string section = StringTable.LookupString(130621863);
        WriteSettingValues(section, new string[] { StringTable.LookupString(130627129) }, new string[] { value.ToString() });
    }
    #endregion

    #region ReadSettingValues
    /// <summary>
    /// Every read in this class goes through here with one fixed store name, so all sections live
    /// in that one store. Callers index the result by the position of each key in keys.
    /// </summary>
    protected static string[] ReadSettingValues(string section, string[] keys)
    {
        return ConfigStore2.ReadAttributes(StringTable.LookupString(130627118), section, keys);
    }
    #endregion

    #region WriteSettingValues
    /// <summary>
    /// keys and values are paired by position, so both arrays must have the same order. Returns the
    /// success result that ConfigStore2.WriteAttributes reports.
    /// </summary>
    protected static bool WriteSettingValues(string section, string[] keys, string[] values)
    {
        return ConfigStore2.WriteAttributes(StringTable.LookupString(130627118), section, keys, values);
    }
    #endregion

    #endregion
}
