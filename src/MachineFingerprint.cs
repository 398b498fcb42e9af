/*
 * Builds integer identifiers for the machine from disk, processor, board and network adapter data
 * read through WMI and NetworkInterface. The query and property texts come from StringTable. The
 * disk, processor, board and MAC values are cached in static fields after their first positive
 * result. The three adapter-id methods share one pattern: they take the first value from a primary
 * query, then a second query, turn it into digits with DigitsToNumber, and fall back to the
 * Startup folder's creation time when the result is still 0.
 */
using System;
using System.ServiceModel;

using System.Text;
using System.Management;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.IO;
using System.ServiceModel.Activation;
using System.Net.NetworkInformation;

/// <summary>
///  用于产生唯一标识(ID)的函数类
/// </summary>
internal sealed class MachineFingerprint
{
    public MachineFingerprint()
    { }

    /// <summary>
    /// -1 means not yet computed; each getter returns its cache only when the value is positive.
    /// </summary>
    private static int cachedDiskHash = -1;
    private static int cachedProcessorHash = -1;
    private static int cachedBoardHash = -1;
    private static int cachedMacHash = -1;

    /// <summary>
    /// 获取硬盘序列号.
    /// </summary>
    /// <param name="driveLetter">驱动器号(默认为系统区)</param>
    /// <returns>返回由磁盘序列号计算的数值</returns>
    public static int GetDiskSerialHash(string driveLetter)
    {
        // After the first run the cached value comes back no matter which driveLetter is passed.
        if (cachedDiskHash > 0)
        {
            return cachedDiskHash;
        }
        string systemDirectory = null;
        // An empty or null drive letter falls back to the first character of the system directory.
        if (driveLetter == String.Empty || driveLetter == null)
        {
            systemDirectory = System.Environment.SystemDirectory;
            if (systemDirectory == null)
            {
                // Returns 100 without caching when the system directory is unavailable.
                return 100;
            }
            else
            {
                driveLetter = systemDirectory.Substring(0, 1);
            }
        }
        ManagementObject disk = new
        ManagementObject(StringTable.LookupString(130648955) + driveLetter + StringTable.LookupString(130648836));
        disk.Get();
        string serial = disk[StringTable.LookupString(130648847)].ToString();

        // Sums each ASCII byte times a factor that grows twelvefold per byte, starting from
        // 123456. Example: "AB" gives 123456 + 65 + 66 * 12 = 124313.
        int hash = 123456;
        if (serial != null)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(serial);
            int factor = 1;
            for (int i = 0; i < bytes.Length; i++)
            {
                hash += bytes[i] * (factor);
                factor *= 12;
            }
        }
        hash = Math.Abs(hash);
        cachedDiskHash = hash;
        return hash;
    }
    /// <summary>
    /// 获取CPU序列号
    /// </summary>
    /// <returns>返回由CPU序列号计算的数值</returns>
    public static int GetProcessorIdHash()
    {
        if (cachedProcessorHash > 0)
        {
            return cachedProcessorHash;
        }
        ManagementObjectSearcher searcher = new
        ManagementObjectSearcher(StringTable.LookupString(130648870));
        string ids = string.Empty;
        // Property values from all returned objects are joined into one string before hashing, so
        // the order of the results affects the hash.
        foreach (ManagementObject item in searcher.Get())
        {
            ids += item.GetPropertyValue(StringTable.LookupString(130649282)).ToString();
        }
        int hash = 123456;
        if (ids != null)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(ids);
            int factor = 1;
            for (int i = 0; i < bytes.Length; i++)
            {
                hash += bytes[i] * (factor);
                factor *= 12;
            }
        }
        hash = Math.Abs(hash);
        cachedProcessorHash = hash;
        return hash;
    }

    public static int GetBoardIdHash()
    {
        if (cachedBoardHash > 0)
        {
            return cachedBoardHash;
        }
        ManagementObjectSearcher searcher = new
        ManagementObjectSearcher(StringTable.LookupString(130649340));
        string ids = string.Empty;
        foreach (ManagementObject item in searcher.Get())
        {
            // Objects whose property read or ToString fails are logged and left out of the joined
            // string.
            try
            {
                ids += item.GetPropertyValue(StringTable.LookupString(130649240)).ToString();
            }
            catch (Exception ex)
            {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130649269), ex);
            }
        }
        int hash = 123456;
        if (ids != null)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(ids);
            int factor = 1;
            for (int i = 0; i < bytes.Length; i++)
            {
                hash += bytes[i] * (factor);
                factor *= 12;
            }
        }
        hash = Math.Abs(hash);
        cachedBoardHash = hash;
        return hash;
    }

    internal static int GetMacAddressHash()
    {
        if (cachedMacHash > 0)
        {
            return cachedMacHash;
        }
        NetworkInterface[] interfaces =
        NetworkInterface.GetAllNetworkInterfaces();
        // Starts at 100 and adds each address byte times a factor that grows by 16 per byte, only
        // for the Ethernet-type interfaces listed. Example: bytes 00 1A give 100 + 0 + 26 * 16 =
        // 516.
        int hash = 100;
        foreach (NetworkInterface adapter in interfaces)
        {
            if (adapter.NetworkInterfaceType ==
                 NetworkInterfaceType.Ethernet || adapter.NetworkInterfaceType ==
                 NetworkInterfaceType.Ethernet3Megabit ||
                 adapter.NetworkInterfaceType ==
                 NetworkInterfaceType.FastEthernetFx ||
                 adapter.NetworkInterfaceType ==
                 NetworkInterfaceType.FastEthernetT ||
                 adapter.NetworkInterfaceType ==
                 NetworkInterfaceType.GigabitEthernet)
            {
                PhysicalAddress address = adapter.GetPhysicalAddress();
                if (address.GetAddressBytes() != null)
                {
                    int factor = 1;
                    foreach (byte b in address.GetAddressBytes())
                    {
                        hash += factor * b;
                        factor *= 16;
                    }
                }
            }
        }
        hash = Math.Abs(hash);
        cachedMacHash = hash;
        return hash;
    }

    /// <summary>
    /// Returns a digit-derived number from the first object with a non-null property value, trying
    /// a second query when the first yields 0. Failures inside the queries are logged and leave the
    /// result at 0.
    /// </summary>
    internal static int GetAdapterIdHash()
    {
        int result = 0;
        ManagementObjectSearcher searcher = new
        ManagementObjectSearcher(StringTable.LookupString(130649250));

        try
        {
            foreach (ManagementObject item in searcher.Get())
            {
                Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649166));
                object value = null;
                try
                {
                    value = item.GetPropertyValue(StringTable.LookupString(130649240));
                }
                catch (Exception ex)
                {
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649201), ex.Message);
                }
                // Stops at the first object with a value, even if that value converts to 0.
                if (value !=
                     null)
                {
                    result = DigitsToNumber(value.ToString());
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649188), value.ToString());
                    break;
                }
            }
            // The second query also runs when the first query's value converts to 0, not only when
            // no value was found.
            if (result == 0)
            {
                searcher = new ManagementObjectSearcher(StringTable.LookupString(130649110));
                foreach (ManagementObject item in searcher.Get())
                {
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649150));
                    object value = null;
                    try
                    {
                        value = item.GetPropertyValue(StringTable.LookupString(130649240));
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649121), ex.Message);
                    }
                    if (value != null)
                    {
                        result = DigitsToNumber(value.ToString());
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
        // The Startup folder's creation time is the last fallback; if the folder is missing the
        // method returns 0.
        if (result == 0)
        {
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            if (!string.IsNullOrEmpty(startupFolder) && Directory.Exists(startupFolder))
            {
                DirectoryInfo folder = new DirectoryInfo(startupFolder);
                long ticks = folder.CreationTimeUtc.Ticks;
                // Halving until the ticks fit in an int leaves a value from 2^30 to int.MaxValue
                // whenever the ticks started above int.MaxValue.
                while (ticks > int.MaxValue)
                    ticks = ticks / 2;
                result = (int)ticks;
            }
        }
        return result;
    }

    /// <summary>
    /// Same flow as GetAdapterIdHash, except that the id is trimmed and the second query depends on
    /// whether any value was found rather than on the result being 0.
    /// </summary>
    internal static int GetAdapterIdHashTrimmed()
    {
        int result = 0;
        ManagementObjectSearcher searcher = new
        ManagementObjectSearcher(StringTable.LookupString(130649250));

        try
        {
            bool found = false;
            foreach (ManagementObject item in searcher.Get())
            {
                Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649166));
                object value = null;
                try
                {
                    value = item.GetPropertyValue(StringTable.LookupString(130649240));
                }
                catch (Exception ex)
                {
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649201), ex.Message);
                }
                if (value !=
                     null)
                {
                    string id = value.ToString();
                    id = id.Trim();
                    // Strips the looked-up marker from both ends, two characters at a time, before
                    // the digits are taken.
                    while (id.StartsWith(StringTable.LookupString(130621975)))
                        id = id.Substring(2);
                    while (id.EndsWith(StringTable.LookupString(130621975)))
                        id = id.Substring(0, id.Length - 2);
                    result = DigitsToNumber(id);
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649188), value.ToString());
                    found = true;
                    break;
                }
            }
            // A value that converts to 0 still counts as found here, so the second query is
            // skipped and only the folder fallback can change the result.
            if (!found)
            {
                searcher = new ManagementObjectSearcher(StringTable.LookupString(130649110));
                foreach (ManagementObject item in searcher.Get())
                {
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649150));
                    object value = null;
                    try
                    {
                        value = item.GetPropertyValue(StringTable.LookupString(130649240));
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649121), ex.Message);
                    }
                    if (value != null)
                    {
                        string id = value.ToString();
                        id = id.Trim();
                        while (id.StartsWith(StringTable.LookupString(130621975)))
                            id = id.Substring(2);
                        while (id.EndsWith(StringTable.LookupString(130621975)))
                            id = id.Substring(0, id.Length - 2);
                        result = DigitsToNumber(id);
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
        if (result == 0)
        {
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            if (!string.IsNullOrEmpty(startupFolder) && Directory.Exists(startupFolder))
            {
                DirectoryInfo folder = new DirectoryInfo(startupFolder);
                long ticks = folder.CreationTimeUtc.Ticks;
                while (ticks > int.MaxValue)
                    ticks = ticks / 2;
                result = (int)ticks;
            }
        }
        return result;
    }

    /// <summary>
    /// Runs the same adapter-id lookup as GetAdapterIdHashTrimmed, but only when
    /// IntegrityChecker.IsRestricted() is false. When noFolderFallback is true it can return 0.
    /// </summary>
    internal static int GetFallbackHash(bool noFolderFallback)
    {
        int result = 0;
        if (!IntegrityChecker.IsRestricted())
        {
            ManagementObjectSearcher searcher = new
            ManagementObjectSearcher(StringTable.LookupString(130649250));
            try
            {
                bool found = false;
                foreach (ManagementObject item in searcher.Get())
                {
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649166));
                    object value =
                     null;
                    try
                    {
                        value =
                         item.GetPropertyValue(StringTable.LookupString(130649240));
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649201), ex.Message);
                    }
                    if (value !=
                         null)
                    {
                        string id = value.ToString();
                        id = id.Trim();
                        while (id.StartsWith(StringTable.LookupString(130621975)))
                            id = id.Substring(2);
                        while (id.EndsWith(StringTable.LookupString(130621975)))
                            id = id.Substring(0, id.Length - 2);
                        result = DigitsToNumber(id);
                        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649188), value.ToString());
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    searcher = new ManagementObjectSearcher(StringTable.LookupString(130649110));
                    foreach (ManagementObject item in searcher.Get())
                    {
                        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649150));
                        object value = null;
                        try
                        {
                            value = item.GetPropertyValue(StringTable.LookupString(130649240));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130649121), ex.Message);
                        }
                        if (value != null)
                        {
                            string id = value.ToString();
                            id = id.Trim();
                            while (id.StartsWith(StringTable.LookupString(130621975)))
                                id = id.Substring(2);
                            while (id.EndsWith(StringTable.LookupString(130621975)))
                                id = id.Substring(0, id.Length - 2);
                            result = DigitsToNumber(id);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        // With noFolderFallback set, a 0 from the queries, or a skipped query, stays 0.
        if (result == 0 && !noFolderFallback)
        {
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            if (!string.IsNullOrEmpty(startupFolder) && Directory.Exists(startupFolder))
            {
                DirectoryInfo folder = new DirectoryInfo(startupFolder);
                long ticks = folder.CreationTimeUtc.Ticks;
                while (ticks > int.MaxValue)
                    ticks = ticks / 2;
                result = (int)ticks;
            }
        }
        return result;
    }

    /// <summary>
    /// Maps each character to a digit, then parses at most the last nine digits, so the result
    /// stays under int.MaxValue. Example: "AB-12" becomes "01012", which is 1012.
    /// </summary>
    private static int DigitsToNumber(string text)
    {
        int result = 0;
        char[] chars = text.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            // Digits are kept as they are; letters map by their distance from 'A' modulo 10, and
            // every other character becomes '0'.
            if (!char.IsDigit(chars[i]))
            {
                if (char.IsLetter(chars[i]))
                {
                    // Lowercase letters count from 'A' too. Example: 'C' gives 2 and 'c' gives 34
                    // % 10 = 4; the absolute value covers letters that sort below 'A'.
                    int digit = chars[i] - 'A';
                    digit = Math.Abs(digit);
                    digit %= 10;
                    char replacement = '0';
                    switch (digit)
                    {
                        case 0: replacement = '0';
                            break;
                        case 1: replacement = '1';
                            break;
                        case 2: replacement = '2';
                            break;
                        case 3: replacement = '3';
                            break;
                        case 4: replacement = '4';
                            break;
                        case 5: replacement = '5';
                            break;
                        case 6: replacement = '6';
                            break;
                        case 7: replacement = '7';
                            break;
                        case 8: replacement = '8';
                            break;
                        case 9: replacement = '9';
                            break;
                        default: replacement = '0';
                            break;
                    }
                    chars[i] = replacement;
                }
                else
                    chars[i] = '0';
            }
        }

        string digits = new String(chars);
        // Keeps the rightmost nine characters; 999999999 is the largest value this can produce.
        if (digits.Length > 9)
        {
            digits = digits.Substring(digits.Length - 9);
        }
        result = int.Parse(digits);
        return result;
    }
}
