/*
 * Lazily loads a reference list of contract labels into static tables and uses it to fetch and
 * parse price history from the web. EnsureLoaded fills two tables: upper-case label to symbol, and
 * label to a display name ranked by expiry for contracts not yet expired. GetLabels returns the
 * second table, and LoadForecast uses the first to find the symbol for a requested name.
 * LoadForecast then downloads a CSV through a shared WebSession, parses each row into a
 * HistoryRecord, aggregates the bars and rewrites the volumes as differences between consecutive
 * records.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Windows.Forms;

internal sealed class TimetableCache
{
    internal TimetableCache()
    {
    }

    /// <summary>
    /// Location of the reference file, resolved from AppPaths2 on the first load and reused by
    /// later loads.
    /// </summary>
    private static string cryptoCommodityDataFile = null;
    /// <summary>
    /// Maps each upper-case label to its symbol, whether expired or not; a non-null value also
    /// marks the tables as loaded.
    /// </summary>
    private static Hashtable cryptoCommodityToNameLogo = null;
    /// <summary>
    /// Maps each unexpired label to its ranked display text; it is null after a failed load, and
    /// GetLabels passes that null on.
    /// </summary>
    private static Hashtable cryptiCommodityToDisplay = null;
    private static WebSession cryptoWebRequestHandler = null;
    /// <summary>
    /// Creation time of the current session, used to replace the session after 30 minutes; it
    /// starts a day in the past.
    /// </summary>
    private static DateTime cryptoWebRequestHandlerLastSessionTime = DateTime.Now.AddDays(-1);

    internal static Hashtable GetLabels()
    {
        EnsureLoaded();
        return cryptiCommodityToDisplay;
    }

    private static void EnsureLoaded()
    {
        // Once loaded, even from an empty download, the tables are not rebuilt; only a thrown
        // exception resets them to null so that the next call tries again.
        if (cryptoCommodityToNameLogo != null) return;
        try
        {
            if (String.IsNullOrEmpty(cryptoCommodityDataFile))
            {
                cryptoCommodityDataFile = AppPaths2.GetReferenceFile(ReferenceDataKind.MCXCodes);
            }
            String FileData = WebDownloader.DownloadStringWithRetry(cryptoCommodityDataFile, 2);
            cryptoCommodityToNameLogo = new Hashtable();
            cryptiCommodityToDisplay = new Hashtable();
            // An empty download leaves both tables empty but non-null, so GetLabels returns an
            // empty table and later calls do not retry.
            if (string.IsNullOrEmpty(FileData))
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130655391), new object[0]);
                return;
            }
            Hashtable logomonthtotal = new Hashtable();
            String[] linelist = FileData.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var rowdata in linelist)
            {
                string[] tempdata = rowdata.Split(new char[] {','});
                if (tempdata.Length < 2) continue;
                string symbol = tempdata[0];
                string symbolWithLabel = tempdata[1].ToUpper();
                
                // The label is added before any date check, so contracts with expired or malformed
                // dates can still be looked up by LoadForecast. A repeated label makes Add throw,
                // and the catch then sets both tables to null.
                cryptoCommodityToNameLogo.Add(symbolWithLabel, symbol);
                tempdata = symbolWithLabel.Split(new char[] { ' ' });
                // The label must be exactly a name and an expiry date separated by one space.
                if (tempdata.Length != 2)
                    continue;
                string name = tempdata[0].ToUpper();
                string expiryDate = tempdata[1];
                tempdata = expiryDate.Split(new char[] { '/', '-' });
                if (tempdata.Length != 3)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130655416) + expiryDate, new object[0]);
                    continue;
                }
                // The expiry is read as day, month, year, split on slash or dash; the month may be
                // a number or a text abbreviation that MonthConverter turns into a positive month
                // number.
                string year = tempdata[2];
                string month = tempdata[1];
                string day = tempdata[0];
                int m_mon = 0; int m_day = 0; int m_year = 0;
                if (!int.TryParse(month, out m_mon))
                {
                    m_mon = MonthConverter.ParseMonthAbbreviation(month);
                    if (m_mon <= 0)
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130655324) + expiryDate, new object[0]);
                        continue;
                    }
                }
                if (!int.TryParse(day, out m_day))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130655345) + expiryDate, new object[0]);
                    continue;
                }
                if (!int.TryParse(year, out m_year))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130655336) + expiryDate, new object[0]);
                    continue;
                }
                // Numbers that parse but are out of range, such as a month of 13, make the
                // DateTime constructor throw, and the catch then resets the whole load.
                DateTime expiryDateTime = new DateTime(m_year, m_mon, m_day);
                List<FileEntry> dts = null;
                FileEntry rw = new FileEntry(symbol, symbolWithLabel, expiryDateTime);
                // Today is taken as the date at UTC plus 330 minutes (five and a half hours), with
                // the time cut off. Contracts expiring before that date get no display entry,
                // while one expiring today is kept.
                DateTime dtTime = DateTime.UtcNow.AddMinutes(330);
                dtTime = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day);
                if (expiryDateTime < dtTime) continue;

                if (!logomonthtotal.ContainsKey(name))
                {
                    dts = new List<FileEntry>();
                    logomonthtotal.Add(name, dts);
                }
                else
                {
                    dts = logomonthtotal[name] as List<FileEntry>;
                }
                dts.Add(rw);
            }
            foreach (string q in logomonthtotal.Keys)
            {
                List<FileEntry> dt = logomonthtotal[q] as List<FileEntry>;
                // List.Sort is not stable, so entries with the same expiry can end up in either
                // order.
                dt.Sort(CompareByExpiry);
                // Ranks are 1-based: for three unexpired contracts of one name, the nearest expiry
                // gets rank 1 and the farthest rank 3. Each rank is appended after the name and a
                // separator from the string table.
                for (int i = 1; i <= dt.Count; i++)
                {
                    FileEntry checkDay = dt[i - 1];
                    string[] tempdata = checkDay.FilePath.Split(new char[]{' '});
                    cryptiCommodityToDisplay.Add(checkDay.FilePath, StringTable.LookupString(130620576) + tempdata[0] + StringTable.LookupString(130639956) + i.ToString());
                }
            }
        }
        catch (Exception)
        {
            // Nulling both tables makes the next EnsureLoaded call retry the whole load.
            cryptoCommodityToNameLogo = null;
            cryptiCommodityToDisplay = null;
        }
        return;
    }

    /// <summary>
    /// Orders entries by ascending Expiry and returns 0 for equal dates.
    /// </summary>
    private static int CompareByExpiry(FileEntry a, FileEntry b)
    {

        if (a.Expiry > b.Expiry) return 1;
        if (a.Expiry < b.Expiry) return -1;
        return 0;
    }

    private static void LogSkipped(int messageId, object value)
    {
        object[] temp = new object[1];
        temp[0] = value;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(messageId), temp);
    }

    internal static List<HistoryRecord> LoadForecast(String cryptoCmpName)
    {
        List<HistoryRecord> cryptoCmpData = null;
        String cryptoUrl = null;
        string xs_message = StringTable.LookupString(130655234);
        object[] temp = new object[1];
        temp[0] = cryptoCmpName;
        Logger.WriteMessage(LogLevel.Info, xs_message, temp);
        EnsureLoaded();
        // A failed load returns null here; an empty load continues, finds no symbol below and also
        // returns null.
        if (cryptoCommodityToNameLogo == null) return null;

        string m_cmp = null;
        // Labels and the requested name are compared after removing the same two table strings
        // from both and ignoring case. The first matching key wins, and because Hashtable
        // enumeration order is not defined, either symbol may be picked if two labels normalise
        // alike.
        foreach (string symbolFromCode in cryptoCommodityToNameLogo.Keys)
        {
            string tempSymbol1 = symbolFromCode.Replace(StringTable.LookupString(130638743), string.Empty);
            tempSymbol1 = tempSymbol1.Replace(StringTable.LookupString(130639956), string.Empty);
            string tempSymbol2 = cryptoCmpName.Replace(StringTable.LookupString(130638743), string.Empty);
            tempSymbol2 = tempSymbol2.Replace(StringTable.LookupString(130639956), string.Empty);
            if (string.Compare(tempSymbol1, tempSymbol2, true) == 0)
            {
                m_cmp = cryptoCommodityToNameLogo[symbolFromCode].ToString();
                break;
            }
        }
        if (string.IsNullOrEmpty(m_cmp))
        {
            string beta = StringTable.LookupString(130655271);
            object[] temp2 = new object[1];
            temp2[0] = cryptoCmpName;
            Logger.WriteMessage(LogLevel.Warning, beta, temp2);
            return cryptoCmpData;
        }

        // The session is shared across calls and replaced once it is older than 30 minutes; the
        // timestamp is set only when a session is created, so using the session does not extend
        // it.
        if (cryptoWebRequestHandler == null || cryptoWebRequestHandlerLastSessionTime.AddMinutes(30) < DateTime.Now)
        {
            cryptoWebRequestHandler = new WebSession(StringTable.LookupString(130655680));
            cryptoWebRequestHandlerLastSessionTime = DateTime.Now;
        }
        // The symbol replaces a placeholder in a URL template; if the first page comes back null
        // or empty, a second template is tried with the same session.
        cryptoUrl = StringTable.LookupString(130655718).Replace(StringTable.LookupString(130631435), m_cmp);
        CookieCollection cryptoCookie = new CookieCollection();
        string cryptoDataFile = cryptoWebRequestHandler.FetchPage(cryptoUrl, StringTable.LookupString(130655584), out cryptoCookie, 3);
        if (cryptoDataFile == null || cryptoDataFile.Length == 0)
        {
            cryptoUrl = StringTable.LookupString(130655538).Replace(StringTable.LookupString(130631435), m_cmp);
            cryptoDataFile = cryptoWebRequestHandler.FetchPage(cryptoUrl, StringTable.LookupString(130655584), out cryptoCookie, 3);
        }
        if (cryptoDataFile == null || cryptoDataFile.Length == 0)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130655928), new object[0]);
            return cryptoCmpData;
        }

        string[] m_data = cryptoDataFile.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // Starting at index 1 skips the first line of the response.
        for (int i = 1; i < m_data.Length; i++)
        {
            string catchLine = m_data[i];
            string[] lineData = catchLine.Split(new char[] { ',' });
            // Each row needs exactly six comma fields: timestamp, open, high, low, close, volume.
            // A row that fails any check is logged and skipped, and parsing continues.
            if (lineData.Length != 6)
            {
                LogSkipped(130635971, catchLine);
                continue;
            }
            string m_timestamp = lineData[0];
            string m_open = lineData[1];
            string m_high = lineData[2];
            string m_low = lineData[3];
            string m_close = lineData[4];
            string m_volume = lineData[5];

            string[] d_datetime = m_timestamp.Split(new char[] { ' ' });
            // The timestamp must be a date, a time and a day-half marker separated by spaces.
            if (d_datetime.Length != 3)
            {
                LogSkipped(130655813, m_timestamp);
                continue;
            }
            string datePart = d_datetime[0];
            string timePart = d_datetime[1];
            string dayHalf = d_datetime[2];

            string[] dateFields = datePart.Split(new char[] { '/', '-' });
            if (dateFields.Length != 3)
            {
                LogSkipped(130655841, datePart);
                continue;
            }
            // This date is read month first, then day, then year, unlike the day-month-year order
            // of the reference file.
            string dayText = dateFields[1];
            string monthText = dateFields[0];
            string yearText = dateFields[2];
            int day = 0; int month = 0; int year = 0;
            if (!int.TryParse(dayText, out day))
            {
                LogSkipped(130655745, dayText);
                continue;
            }
            if (!int.TryParse(monthText, out month))
            {
                LogSkipped(130655779, monthText);
                continue;
            }
            if (!int.TryParse(yearText, out year))
            {
                LogSkipped(130656195, yearText);
                continue;
            }

            string[] timeFields = timePart.Split(new char[] { ':' });
            if (timeFields.Length != 3)
            {
                LogSkipped(130656226, timePart);
                continue;
            }
            string hourText = timeFields[0];
            string minuteText = timeFields[1];
            string secondText = timeFields[2];
            int hour = 0; int minute = 0; int second = 0;
            if (!int.TryParse(hourText, out hour))
            {
                LogSkipped(130655779, hourText);
                continue;
            }
            if (!int.TryParse(minuteText, out minute))
            {
                LogSkipped(130656195, minuteText);
                continue;
            }
            if (!int.TryParse(secondText, out second))
            {
                LogSkipped(130656195, secondText);
                continue;
            }

            float open = 0;
            float high = 0;
            float low = 0;
            float close = 0;
            float volume = 0;
            if (!float.TryParse(m_open, out open))
            {
                LogSkipped(130656130, m_open);
                continue;
            }
            if (!float.TryParse(m_high, out high))
            {
                LogSkipped(130656130, m_high);
                continue;
            }
            if (!float.TryParse(m_low, out low))
            {
                LogSkipped(130656130, m_low);
                continue;
            }
            if (!float.TryParse(m_close, out close))
            {
                LogSkipped(130656130, m_close);
                continue;
            }
            if (!float.TryParse(m_volume, out volume))
            {
                LogSkipped(130656130, m_volume);
                continue;
            }

            // A marker equal to the table string, ignoring case, with an hour below 12 adds 12 to
            // the hour: 3 becomes 15, while 12 stays 12.
            if (string.Compare(dayHalf, StringTable.LookupString(130617435), true) == 0 && hour < 12)
            {
                hour = hour + 12;
            }
            HistoryRecord catchFile = new HistoryRecord();
            catchFile.SetName(cryptoCmpName);
            catchFile.SetSymbol(StringTable.LookupString(130620576));
            catchFile.SetOpen(open);
            catchFile.SetHigh(high);
            catchFile.SetLow(low);
            catchFile.SetClose(close);
            catchFile.SetVolume(volume);
            catchFile.SetYear((ushort)year);
            catchFile.SetMonth((byte)month);
            catchFile.SetDay((byte)day);
            catchFile.SetHour((byte)hour);
            catchFile.SetMinute((byte)minute);
            catchFile.SetSecond((byte)second);
            catchFile.SetMillisecond((ushort)0);
            if (cryptoCmpData == null)
            {
                cryptoCmpData = new List<HistoryRecord>();
            }
            cryptoCmpData.Add(catchFile);
        }

        // Rows are aggregated before volumes are adjusted, so the differences below are taken
        // between aggregated records; if no row parsed, null is passed in.
        cryptoCmpData = BarAggregator2.AggregateBars(cryptoCmpData);
        if (cryptoCmpData != null && cryptoCmpData.Count >= 2)
        {
            // Each volume after the first becomes its rise over the previous record's original
            // volume, which dftemp keeps before any change: 100, 150, 180 becomes 100, 50, 30. A
            // volume not above the previous one is left as is and logged with both values.
            float df1 = cryptoCmpData[0].GetVolume();
            for (int i = 1; i < cryptoCmpData.Count; i++)
            {
                HistoryRecord df1_file = cryptoCmpData[i];
                float dftemp = df1_file.GetVolume();

                if (df1_file.GetVolume() > df1)
                {
                    df1_file.SetVolume(df1_file.GetVolume() - df1);
                }
                else
                {
                    object[] temp3 = new object[2];
                    temp3[0] = df1;
                    temp3[1] = df1_file.GetVolume();
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130656163), temp3);
                }
                df1 = dftemp;
            }
        }
        return cryptoCmpData;
    }
}
