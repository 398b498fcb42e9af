/*
 * Fetches time-stamped price records for a symbol over the network and turns them into
 * HistoryRecord objects. Each loader works out a start time and then blocks until the main form
 * supplies QuoteSettings. It then builds a URL from a cached format template using the market, the
 * adjusted symbol and the start seconds, downloads the payload and parses it line by line. Times
 * travel as whole seconds counted from 1 January 2010: ToUnixSeconds produces them and
 * ParseRecords turns them back into dates. URL templates and epoch constants are lazily filled
 * static fields shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal sealed class RecordLoader
{
    /// <summary>
    /// Format templates fetched once from SettingsCache and then reused; each is formatted with {0}
    /// market, {1} symbol name and {2} start seconds.
    /// </summary>
    private static string s_streamUrl;
    private static string s_snapshotUrl;
    private static string s_newsUrl;
    private static string s_historyUrl;
    private static string s_chartUrl;
    /// <summary>
    /// Seconds from year 1 to the 2010 epoch, and ticks per second; both stay zero until
    /// EnsureEpoch fills them.
    /// </summary>
    private static long s_epochSeconds;
    private static long s_ticksPerSecond;

    /// <summary>
    /// Starts at 08:00 local time today, moved back daysBack days; with daysBack 3 on the 10th, the
    /// start is 08:00 on the 7th. An out-of-range date is logged and yields an empty list instead
    /// of throwing.
    /// </summary>
    internal static List<HistoryRecord> LoadRecords(string source, string symbol, uint period, int daysBack)
    {
        DateTime start;
        try
        {
            start = TodayAtEight().AddDays((double)(-1 * daysBack));
        }
        catch (Exception excep)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130642802), excep);
            return new List<HistoryRecord>();
        }

        return LoadRecords(source, symbol, period, start);
    }

    /// <summary>
    /// Returns null when settings report the feed disabled. If any step throws, the error is logged
    /// and the list is returned empty or partly filled. Otherwise the list holds every record
    /// parsed from the download.
    /// </summary>
    internal static List<HistoryRecord> LoadRecords(string source, string symbol, uint period, DateTime start)
    {
        List<HistoryRecord> records = new List<HistoryRecord>();
        try
        {
            QuoteSettings settings = WaitForSettings();
            if (!settings.GetEnabled())
            {
                return null;
            }

            long seconds = ToUnixSeconds(start);

            string name = symbol;
            // Case-insensitive remaps: one symbol is swapped for another, and either of two
            // further names maps to a third; the character replacement below then applies to
            // whatever name results.
            if (string.Compare(name, StringTable.LookupString(130645962), true) == 0)
            {
                name = StringTable.LookupString(130654219);
            }
            if (string.Compare(name, StringTable.LookupString(130654268), true) == 0
                || string.Compare(name, StringTable.LookupString(130654252), true) == 0)
            {
                name = StringTable.LookupString(130654687);
            }
            name = name.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));

            // Built once and cached; an empty string also triggers a rebuild, unlike the null
            // checks in ResolveSourceTemplate.
            if (string.IsNullOrEmpty(s_streamUrl))
            {
                s_streamUrl = SettingsCache.BuildStreamUrl();
            }

            string url = string.Format(s_streamUrl, settings.GetMarket(), name, seconds);
            ParseRecords(source, Download(url), records);
        }
        catch (Exception excep)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130642802), excep);
        }

        return records;
    }

    /// <summary>
    /// Same start-date arithmetic and failure handling as LoadRecords, but the URL template is
    /// chosen by source.
    /// </summary>
    internal static List<HistoryRecord> LoadSourceRecords(string source, string symbol, uint period, int daysBack)
    {
        DateTime start;
        try
        {
            start = TodayAtEight().AddDays((double)(-1 * daysBack));
        }
        catch (Exception excep)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130642802), excep);
            return new List<HistoryRecord>();
        }

        return LoadSourceRecords(source, symbol, period, start);
    }

    /// <summary>
    /// Unlike LoadRecords, applies only the character replacement to the symbol. If source matches
    /// no known template, template stays null and string.Format throws; the failure is logged and
    /// the list comes back empty.
    /// </summary>
    internal static List<HistoryRecord> LoadSourceRecords(string source, string symbol, uint period, DateTime start)
    {
        List<HistoryRecord> records = new List<HistoryRecord>();
        try
        {
            string template = ResolveSourceTemplate(source);

            QuoteSettings settings = WaitForSettings();
            if (!settings.GetEnabled())
            {
                return null;
            }

            long seconds = ToUnixSeconds(start);
            string name = symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));

            string url = string.Format(template, settings.GetMarket(), name, seconds);
            ParseRecords(source, Download(url), records);
        }
        catch (Exception excep)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130642802), excep);
        }

        return records;
    }

    /// <summary>
    /// Counts whole seconds from 1 January 2010 00:00, not from 1970: time.Ticks divided by ticks
    /// per second gives seconds since year 1, and the epoch's own seconds are subtracted. For 2
    /// January 2010 08:00 that is 86400 + 28800 = 115200. Integer division drops fractions, and
    /// earlier times give negative values.
    /// </summary>
    public static long ToUnixSeconds(DateTime time)
    {
        EnsureEpoch();
        long seconds = time.Ticks / s_ticksPerSecond;
        seconds -= s_epochSeconds;
        return seconds;
    }

    /// <summary>
    /// Inverse of ToUnixSeconds: adds the seconds to 1 January 2010, so 115200 returns 2 January
    /// 2010 08:00.
    /// </summary>
    public static DateTime FromUnixSeconds(long seconds)
    {
        EnsureEpoch();
        DateTime time = new DateTime(2010, 1, 1, 0, 0, 0);
        time = time.AddSeconds((double)seconds);
        return time;
    }

    /// <summary>
    /// Encrypts the current UTC tick count with a pass phrase built from a fixed string plus
    /// today's UTC month, day and year. The token therefore changes on every call, and the pass
    /// phrase changes each UTC day. Salt, hash name, two iterations, init vector and a 256-bit key
    /// size go to SymmetricDecryptor.EncryptToBytes.
    /// </summary>
    public static byte[] BuildSignedRequest()
    {
        DateTime now = DateTime.UtcNow;
        string passPhrase = StringTable.LookupString(130654705)
            + string.Format(StringTable.LookupString(130654695), now.Month, now.Day, now.Year);
        string plainText = DateTime.UtcNow.Ticks.ToString();
        string salt = StringTable.LookupString(130654622);
        string hashAlgorithm = StringTable.LookupString(130619195);
        int iterations = 2;
        string initVector = StringTable.LookupString(130619180);
        int keySize = 256;

        return SymmetricDecryptor.EncryptToBytes(plainText, passPhrase, salt, hashAlgorithm, iterations, initVector, keySize);
    }

    #region Inner Function
    /// <summary>
    /// Local date with the time fixed at 08:00:00, the base for the daysBack offsets.
    /// </summary>
    private static DateTime TodayAtEight()
    {
        DateTime now = DateTime.Now;
        return new DateTime(now.Year, now.Month, now.Day, 8, 0, 0);
    }

    /// <summary>
    /// Derives the constants from two DateTime values one second apart, so ticks per second comes
    /// out at 10,000,000. The check reruns the setup only while either value is not positive.
    /// </summary>
    private static void EnsureEpoch()
    {
        if (s_epochSeconds <= 0L || s_ticksPerSecond <= 0L)
        {
            s_epochSeconds = 0L;
            DateTime epoch = new DateTime(2010, 1, 1, 0, 0, 0);
            DateTime oneSecondLater = new DateTime(2010, 1, 1, 0, 0, 1);
            s_ticksPerSecond = oneSecondLater.Ticks - epoch.Ticks;
            s_epochSeconds = epoch.Ticks / s_ticksPerSecond;
        }
    }

    /// <summary>
    /// Polls the main form until it returns a QuoteSettings object, with no delay or limit, so the
    /// calling thread blocks until that happens.
    /// </summary>
    private static QuoteSettings WaitForSettings()
    {
        QuoteSettings settings = null;
        do
        {
            object result = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, null, null);
            settings = result as QuoteSettings;
        }
        while (settings == null);

        return settings;
    }

    /// <summary>
    /// Each match overwrites template, so if one source equaled several strings the last block
    /// would win. Each template is built on first use and cached in its static field. An unmatched
    /// source returns null.
    /// </summary>
    private static string ResolveSourceTemplate(string source)
    {
        string template = null;

        if (string.Compare(source, StringTable.LookupString(130629612), true) == 0)
        {
            if (s_newsUrl == null)
            {
                s_newsUrl = SettingsCache.BuildNewsUrl();
            }
            template = s_newsUrl;
        }
        if (string.Compare(source, StringTable.LookupString(130619053), true) == 0)
        {
            if (s_historyUrl == null)
            {
                s_historyUrl = SettingsCache.BuildHistoryUrl();
            }
            template = s_historyUrl;
        }
        if (string.Compare(source, StringTable.LookupString(130624236), true) == 0)
        {
            if (s_chartUrl == null)
            {
                s_chartUrl = SettingsCache.BuildChartUrl();
            }
            template = s_chartUrl;
        }
        if (string.Compare(source, StringTable.LookupString(130620576), true) == 0
            || string.Compare(source, StringTable.LookupString(130621495), true) == 0)
        {
            if (s_snapshotUrl == null)
            {
                s_snapshotUrl = SettingsCache.BuildSnapshotUrl();
            }
            template = s_snapshotUrl;
        }

        return template;
    }

    /// <summary>
    /// Sends the URL with a fresh token through the MCXDirect client. A string response is used as
    /// is; a byte array is decompressed and read as ASCII. Any other response type returns null,
    /// and ParseRecords then throws on Split, which the loaders catch and log.
    /// </summary>
    private static string Download(string url)
    {
        byte[] token = BuildSignedRequest();
        WebFeedClient client = WebFeedClient.GetClient(EntryKind.MCXDirect);
        object response = client.SendRequest(url, StringTable.LookupString(130642759), token);

        string text = null;
        if (response is string)
        {
            text = response as string;
        }
        if (response is byte[])
        {
            byte[] data = PayloadCodec.Decompress(response as byte[]);
            text = Encoding.ASCII.GetString(data);
        }

        return text;
    }

    /// <summary>
    /// Accepts only unsigned decimal or exponent notation under a fixed culture, so a leading minus
    /// sign, whitespace or thousands separators make parsing fail.
    /// </summary>
    private static bool TryParseValue(string text, out float value)
    {
        return float.TryParse(text,
            NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
            CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)),
            out value);
    }

    private static void ReportBadLine(int messageId, string line)
    {
        LogFileWriter.WriteFormat(StringTable.LookupString(messageId), new object[] { line });
    }

    /// <summary>
    /// Each line is comma-separated: name, seconds since 2010, open, high, low, close, volume and
    /// an optional average. Lines with fewer than seven fields, or with an unparseable required
    /// field, are logged and skipped. A bad average is logged, but the record is kept with average
    /// 0.
    /// </summary>
    private static void ParseRecords(string source, string payload, List<HistoryRecord> records)
    {
        string[] lines = payload.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }

            string[] fields = line.Split(new char[] { ',' });
            if (fields.Length < 7)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618696), new object[] { line });
                continue;
            }

            string name = fields[0];
            long seconds;
            float open;
            float high;
            float low;
            float close;
            float volume;
            float average = 0f;

            if (!long.TryParse(fields[1], out seconds))
            {
                ReportBadLine(130618731, line);
                continue;
            }
            if (!TryParseValue(fields[2], out open))
            {
                ReportBadLine(130618731, line);
                continue;
            }
            if (!TryParseValue(fields[3], out high))
            {
                ReportBadLine(130618632, line);
                continue;
            }
            if (!TryParseValue(fields[4], out low))
            {
                ReportBadLine(130618665, line);
                continue;
            }
            if (!TryParseValue(fields[5], out close))
            {
                ReportBadLine(130619087, line);
                continue;
            }
            if (!TryParseValue(fields[6], out volume))
            {
                ReportBadLine(130619119, line);
                continue;
            }
            if (fields.Length > 7 && !TryParseValue(fields[7], out average))
            {
                ReportBadLine(130619022, line);
                average = 0f;
            }

            // Seconds are converted back from the 2010 epoch; 115200 gives 2 January 2010
            // 08:00:00. The result is stored field by field, with milliseconds and sequence set to
            // zero.
            DateTime time = new DateTime(2010, 1, 1, 0, 0, 0);
            time = time.AddSeconds((double)seconds);

            HistoryRecord record = new HistoryRecord();
            // The payload's name is upper-cased, while the source argument is what gets stored
            // through SetSymbol.
            record.SetName(name.ToUpper());
            record.SetSymbol(source);
            record.SetClose(close);
            record.SetDay((byte)time.Day);
            record.SetHigh(high);
            record.SetHour((byte)time.Hour);
            record.SetLow(low);
            record.SetSequence((ushort)0);
            record.SetMillisecond((ushort)0);
            record.SetMinute((byte)time.Minute);
            record.SetMonth((byte)time.Month);
            record.SetAverage(average);
            record.SetOpen(open);
            record.SetSecond((byte)time.Second);
            record.SetVolume(volume);
            record.SetYear((ushort)time.Year);
            record.SetToken(60u);
            records.Add(record);
        }
    }
    #endregion Inner Function
}
