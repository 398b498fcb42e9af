/*
 * Downloads one zipped CSV per day from the PJM website, parses its rows into DataRecord objects
 * and writes them to a temporary CSV that one of three exporters receives. ExportSchedule walks
 * the date range, skipping holidays, and calls ReadScheduleEntries for each day. That method
 * downloads through getHourlyDocFromPJM, extracts the archive and feeds each row to parseLine.
 * parseLine filters rows by report frequency and tags each symbol with one of ten upcoming period
 * dates taken from getJuneDates. All HTTP requests share the m_cookies collection, which
 * getCookies fills once per instance before the first download.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Net.Cache;

internal sealed class ScheduleDownloader
{
    /// <summary>
    /// Receives every console message through HandleFeedCommand; the sender argument is sometimes
    /// this and sometimes null.
    /// </summary>
    private IWatchlistHost app;
    /// <summary>
    /// Starts false and becomes true on the first getCookies call, so the cookie-priming requests
    /// run at most once per instance, even if they fail.
    /// </summary>
    private bool firstTime = false;
    /// <summary>
    /// Cookies kept across requests. readResponse only adds cookies whose names it hasn't stored
    /// yet, and addCookies copies the whole collection into each new request.
    /// </summary>
    private System.Net.CookieCollection m_cookies = new System.Net.CookieCollection();

    internal ScheduleDownloader(IWatchlistHost _app)
    {
        app = _app;
    }

    /// <summary>
    /// Returns twelve dates indexed by month number minus one. Each is the last Thursday of that
    /// month within the year that starts at _start, moved off a holiday or replaced by an override
    /// date, and parseLine uses them as period dates. If _start is later than its own month's last
    /// Thursday, that month's slot is never set and keeps DateTime's default value, which is
    /// earlier than any real date.
    /// </summary>
    private DateTime[] getJuneDates(DateTime _start)
    {
        DateTime[] results = new DateTime[12];

        /////get the dates for the thursdays of that month
        DateTime tmpStart = _start;
        // Example: _start 2024-01-15 gives a window ending 2025-01-01. The January slot is Jan 25,
        // and the December slot is Dec 26, the month's last Thursday. The window ends on the first
        // day of _start's month a year later, so no month number repeats across years.
        while (tmpStart < _start.AddDays(1 - _start.Day).AddMonths(12))
        {
            if (tmpStart.DayOfWeek == DayOfWeek.Thursday)
            {
                // Thursdays are visited in ascending order, so each later one replaces the slot
                // and the month's last Thursday is what remains.
                if (tmpStart > results[tmpStart.Month - 1])
                {
                    results[tmpStart.Month - 1] = tmpStart;
                }
            }
            tmpStart = tmpStart.AddDays(1);
        }

        //is it a holiday
        List<DateLabel> deds = ExchangeRegistry.LoadDatedValues("holidays");
        for (int i = 0; i < 12; i++)
        {
            bool isholiday = false;
            //is it a holiday
            DateTime tmpDay = results[i];

            DateTime chkDate;
            // An override date is taken as it is, and the holiday test is skipped for that slot.
            if (IntegrityChecker.TryGetOverrideDate(tmpDay, out chkDate))
            {
                results[i] = chkDate;
                continue;
            }

            foreach (DateLabel ded in deds)
            {
                // Only the calendar date is compared, so a holiday stamp that carries a time of
                // day still matches.
                if (tmpDay.Year == ded.Stamp().Year &&
                    tmpDay.Month == ded.Stamp().Month &&
                    tmpDay.Day == ded.Stamp().Day)
                {
                    isholiday = true;
                    break;
                }
            }
            // A holiday slot moves to the following day; if that leaves the month, it moves to the
            // day before the original instead. A holiday on the 28th of a 30-day month gives the
            // 29th, and a holiday on the 30th also gives the 29th.
            if (isholiday == true)
            {
                //add a day
                int month = tmpDay.Month;
                tmpDay = tmpDay.AddDays(1);
                if (tmpDay.Month != month)
                {
                    //remove two days
                    tmpDay = tmpDay.AddDays(-1);
                    tmpDay = tmpDay.AddDays(-1);
                }
                results[i] = tmpDay;
            }
        }

        return results;
    }


    /// <summary>
    /// Runs the whole export for days from start up to but not including end. It reads each day's
    /// records, writes one formatted line per record to a temp file and passes that file to the
    /// exporter chosen by fileDef's scope. The category picks the report frequency that parseLine
    /// filters by.
    /// </summary>
    internal void ExportSchedule(DateTime start, DateTime end, string OutputDir, ConfigEntry2 fileDef)
    {
        string tmpFile = System.IO.Path.GetTempFileName();
        new ProcessLauncher();

        if (fileDef == null)
        {
            return;
        }

        ReportType freq;
        string freqPrefix;
        // The category is matched case-insensitively through ToUpper; an unknown value logs an
        // error and returns before any file is written. freqPrefix is used only by the third scope
        // branch below.
        switch (fileDef.GetCategory().ToUpper())
        {
            case "MONTH":
            case "M":
            case "MNTH":
                {
                    freq = ReportType.Monthly;
                    freqPrefix = StringTable.LookupString(130645956);
                    break;
                }
            case "DAY":
                {
                    freq = ReportType.Daily;
                    // This is the same table entry that parseLine compares PTID with for daily
                    // reports.
                    freqPrefix = StringTable.LookupString(130645962);
                    break;
                }
            case "HOUR":
                {
                    freq = ReportType.Hourly;
                    freqPrefix = StringTable.LookupString(130646014);
                    break;
                }
            default:
                {
                    app.HandleFeedCommand(EventKind.ConsoleLog, -1, null, "ERROR: Unknown freqency in FileDefinition:" + fileDef.GetCategory().ToUpper());
                    return;
                }
        }

        app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Processing PJM data");

        //get holidays list
        List<DateLabel> deds = ExchangeRegistry.LoadDatedValues("holidays");

        System.IO.StreamWriter fout = new System.IO.StreamWriter(tmpFile);

        // start is advanced on every path through the loop, including skipped holidays and days
        // that return nothing, so the loop ends once start reaches end.
        while (start < end)
        {
            bool skipDay = false;
            foreach (DateLabel ded in deds)
            {
                if (ded.Stamp().Day == start.Day &&
                    ded.Stamp().Month == start.Month &&
                    ded.Stamp().Year == start.Year)
                {
                    skipDay = true;
                    break;
                }
            }

            // Holidays are skipped without downloading anything and without a console message.
            if (skipDay == true)
            {
                start = start.AddDays(1);
                continue;
            }

            app.HandleFeedCommand(EventKind.ConsoleLog, -1, null, "Processing date:" + start.ToShortDateString());

            // ReadScheduleEntries returns an empty list when the download, extraction or parsing
            // yields nothing; a null or empty result both count as a day without data.
            List<DataRecord> posFiles = ReadScheduleEntries(start, freq);
            if (posFiles == null || posFiles.Count == 0)
            {
                start = start.AddDays(1);
                if (start.DayOfWeek != DayOfWeek.Saturday && start.DayOfWeek != DayOfWeek.Sunday)
                {
                    app.HandleFeedCommand(EventKind.ConsoleLog, -1, null, "ERROR Skipping date:" + start.ToShortDateString());
                    Logger.WriteMessage(LogLevel.Warning, "ERROR Skipping date:{0}", new object[] { start.ToString() });
                }
                continue;
            }
            else
            {
                //write out header for this period
                app.HandleFeedCommand(EventKind.ConsoleLog, -1, null, "Found " + posFiles.Count.ToString());

                Logger.WriteMessage(LogLevel.Info, "Found {0}", new object[] { posFiles.Count });
                // Advanced before the records are written; each record carries its own timestamp,
                // so the output is unaffected.
                start = start.AddDays(1);

                foreach (DataRecord posFile in posFiles)
                {
                    // The date is written as month, day and year without zero padding, joined by
                    // the table separator. It comes from the record timestamp, which is the file
                    // date, not the row's own date.
                    string tmpdate = posFile.GetTimestamp().Month.ToString() + StringTable.LookupString(130615946)
                            + posFile.GetTimestamp().Day.ToString() + StringTable.LookupString(130615946)
                            + posFile.GetTimestamp().Year.ToString();

                    // The format string comes from the string table and takes nine arguments in
                    // this order: symbol, name, date, low, open, high, close, volume and day
                    // count.
                    string outfile = String.Format(StringTable.LookupString(130643226),
                        posFile.GetSymbol(), posFile.GetName(), tmpdate, posFile.GetLow(), posFile.GetOpen(),
                        posFile.GetHigh(), posFile.GetClose(), posFile.GetVolume(), posFile.GetDayCount());

                    fout.WriteLine(outfile);
                }
            }
        }
        // The writer is closed before the temp file is handed on, so the exporter reads the
        // complete data.
        fout.Flush();
        fout.Dispose();

        // Scope is compared case-insensitively with three string-table values; if none matches,
        // nothing is exported and the temp file is simply deleted.
        if (String.Compare(fileDef.GetScope(), StringTable.LookupString(130624841), true) == 0)
        {
            app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643244));
            ProcessLauncher.RunScriptFile(OutputDir, tmpFile, ExportMode.Vertica);
        }
        else if (String.Compare(fileDef.GetScope(), StringTable.LookupString(130621623), true) == 0)
        {
            app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Writing data to file(s)");
            ZenranixWriter2 _NetFileCopy = new ZenranixWriter2(OutputDir);
            _NetFileCopy.ImportCsvFile(tmpFile);
            _NetFileCopy.Dispose();
        }
        else if (String.Compare(fileDef.GetScope(), StringTable.LookupString(130621863), true) == 0)
        {
            ExportWriter.ConvertCsvFile(OutputDir, freqPrefix, tmpFile);
        }

        // Runs after every scope branch, including when no scope matched.
        if (System.IO.File.Exists(tmpFile))
        {
            System.IO.File.Delete(tmpFile);
        }
    }

    /// <summary>
    /// Downloads the archive for one day, extracts it and turns each data row into a DataRecord
    /// through parseLine. A failed download, a failed extraction or a wrong file count is logged
    /// and gives an empty list rather than an exception. The temp file and the extraction directory
    /// are removed at the end on every path. Example: an archive holding one CSV with a header and
    /// three valid rows returns three records.
    /// </summary>
    internal List<DataRecord> ReadScheduleEntries(DateTime _fileDate, ReportType _freq)
    {
        List<DataRecord> srcfiles = new List<DataRecord>();
        string tmpFile = System.IO.Path.GetTempFileName();
        // GetTempFileName creates an empty file at this path; it is deleted below so that the same
        // path can serve as the extraction directory.
        string filePath = System.IO.Path.GetTempFileName();
        // Drops the time of day, so the file date, the URL and every record timestamp refer to
        // midnight.
        _fileDate = new DateTime(_fileDate.Year, _fileDate.Month, _fileDate.Day);
        // Computed from the file date itself, so the twelve period dates run forward from that
        // day.
        DateTime[] juneDates = getJuneDates(_fileDate);

        // Returns false only when the HTTP request throws; on success the body has been written
        // into tmpFile.
        if (!getHourlyDocFromPJM(_fileDate, tmpFile))
        {
            Logger.WriteMessage(LogLevel.Warning, "There are no files for {0}", new object[] { _fileDate.ToString() });
        }
        else
        {
            //
            // Take the source file and extract it into a temp directory
            //
            bool extracted = false;
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                // Wrapped so that a bad or non-zip download logs a message and leaves extracted
                // false instead of throwing.
                ZipExtractor.ExtractArchive(tmpFile, filePath, null, false);
                extracted = true;
            }
            catch (Exception e)
            {
                app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "ERROR extracting data to dir for:" + _fileDate.ToShortDateString());
                Logger.WriteMessage(LogLevel.Warning, "ERROR extracting data to dir for:", new object[] { _fileDate });
                Logger.LogExceptionWithMessage("ERROR tmpFile Try/Catch 1:", e);
            }

            if (extracted)
            {
                if (!System.IO.Directory.Exists(filePath))
                {
                    app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "ERROR Expanded files no longer exist:");
                    Logger.WriteMessage(LogLevel.Error, "ERROR Expanded files no longer exist:", new object[0]);
                }
                else
                {
                    //get list of files
                    string[] files = System.IO.Directory.GetFiles(filePath);
                    // Exactly one extracted file is expected; zero files and several files are
                    // both reported as an error, and no rows are read.
                    if (files == null || files.Length != 1)
                    {
                        app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "ERROR no files in directory after extract:");
                        Logger.WriteMessage(LogLevel.Error, "ERROR no files in directory after extract:", new object[0]);
                    }
                    else
                    {
                        System.IO.StreamReader fin = new System.IO.StreamReader(files[0]);
                        string line = null;
                        // counter only serves to skip the first line, the column header; once it
                        // is past zero it is never zero again, so its later increments have no
                        // effect.
                        int counter = 0;
                        while ((line = fin.ReadLine()) != null)
                        {
                            //skip column header
                            if (counter == 0)
                            {
                                counter++;
                                continue;
                            }

                            // Rows that parseLine rejects come back as null and are dropped here;
                            // parseLine logs its own reasons.
                            DataRecord rec = parseLine(line, _fileDate, _freq, juneDates);
                            if (rec != null)
                            {
                                srcfiles.Add(rec);
                                counter++;
                            }
                        }
                        fin.Dispose();
                    }
                }
            }
        }

        // Cleanup runs on every path, including failed downloads, and its errors are logged
        // instead of thrown.
        try
        {
            if (System.IO.File.Exists(tmpFile))
            {
                System.IO.File.Delete(tmpFile);
            }
            if (System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.Delete(filePath, true);
            }

        }
        catch (Exception forget)
        {
            Logger.LogExceptionWithMessage("PJM Cleanup Error", forget);
        }

        return srcfiles;
    }

    /// <summary>
    /// Turns one CSV row into a DataRecord. It returns null when the row has fewer than 15 fields,
    /// fails the frequency filter, has a bad or too distant date, has an IS_RENEWABLE value that
    /// won't parse or has any non-positive core value. The column names are kept as they stand;
    /// each numeric column fills a price or count slot of the record.
    /// </summary>
    private DataRecord parseLine(string line, DateTime _fileDate, ReportType _freq, DateTime[] juneDates)
    {
        line = line.Trim();
        // A plain comma split. Columns 9, 11, 13 and 14 must exist to pass the length check but
        // are never read.
        string[] fields = line.Split(",".ToCharArray());
        if (fields == null || fields.Length < 15)
        {
            app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "ERROR cannot process the following line:" + line);
            Logger.WriteMessage(LogLevel.Warning, "ERROR cannot process the following line:{0}", new object[] { line });
            return null;
        }

        string GENERATION_NAME  = fields[0].Trim();
        string PTID             = fields[1].Trim();
        string DATETIME_EPT     = fields[2].Trim();
        string DATETIME_ENDCT   = fields[3].Trim();
        string DATETIME_EXPT    = fields[4].Trim();
        string DATETIME_CT      = fields[5].Trim();
        string GEN_KWH          = fields[6].Trim();
        string FUEL_TYPE        = fields[7].Trim();
        string IS_RENEWABLE     = fields[8].Trim();
        string FUEL_CODE        = fields[10].Trim();
        string GEN_TYPE         = fields[12].Trim();

        // Each frequency keeps a different subset of rows. Monthly and hourly rows are kept by a
        // prefix of the upper-cased GENERATION_NAME, daily rows by a case-insensitive exact match
        // of PTID. Empty values never pass.
        if (_freq == ReportType.Monthly &&
            (String.IsNullOrEmpty(GENERATION_NAME) || !GENERATION_NAME.ToUpper().StartsWith(StringTable.LookupString(130632620))))
        {
            return null;
        }
        if (_freq == ReportType.Hourly &&
            (String.IsNullOrEmpty(GENERATION_NAME) || !GENERATION_NAME.ToUpper().StartsWith(StringTable.LookupString(130632534))))
        {
            return null;
        }
        if (_freq == ReportType.Daily &&
            (String.IsNullOrEmpty(PTID) || String.Compare(PTID, StringTable.LookupString(130645962), true) != 0))
        {
            return null;
        }

        float lowValue = 0;
        float openValue = 0;
        float highValue = 0;
        float closeValue = 0;
        int volume = 0;
        int dayCount = 0;

        //clean up the date to parse it
        string[] parts = DATETIME_EPT.Split(new char[] { '-' });
        if (parts.Length != 3)
        {
            logDateError(DATETIME_EPT);
            return null;
        }

        int day = 0;
        int month = 0;
        int year = 0;

        if (!int.TryParse(parts[0], out day))
        {
            logDateError(DATETIME_EPT);
            return null;
        }
        if (!int.TryParse(parts[2], out year))
        {
            logDateError(DATETIME_EPT);
            return null;
        }
        month = DateHelper.ParseMonthNumber(parts[1]);
        if (month < 1)
        {
            logDateError(DATETIME_EPT);
            return null;
        }

        // Day and year are checked only as integers, so a day outside the month's range makes this
        // constructor throw ArgumentOutOfRangeException.
        DateTime lineDate = new DateTime(year, month, day);
        // Rows dated more than 364 days after the current clock time are ignored.
        if (lineDate > DateTime.Now.AddDays(364))
        {
            return null;
        }

        // IS_RENEWABLE fills the close value and is the only required number; the other three
        // price slots fall back to it when they don't parse.
        if (!float.TryParse(IS_RENEWABLE, out closeValue))
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130637824), new object[] { IS_RENEWABLE });
            return null;
        }

        if (!float.TryParse(DATETIME_CT, out lowValue))
        {
            Logger.WriteMessage(LogLevel.Warning, "ERROR cannot convert DATETIME_CT to a numeric field.  Line:{0}", new object[] { DATETIME_CT });
            lowValue = closeValue;
        }

        if (!float.TryParse(GEN_KWH, out openValue))
        {
            Logger.WriteMessage(LogLevel.Warning, "ERROR cannot convert GEN_KWH to a numeric field.  Line:{0}", new object[] { GEN_KWH });
            openValue = closeValue;
        }

        if (!float.TryParse(FUEL_TYPE, out highValue))
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130638224), new object[] { FUEL_TYPE });
            highValue = closeValue;
        }

        // volume and dayCount default to 0 on failure. A zero volume then rejects the row in the
        // check below, while dayCount is never checked.
        if (!int.TryParse(FUEL_CODE, out volume))
        {
            Logger.WriteMessage(LogLevel.Warning, "ERROR cannot convert DURATION to a numeric field.  Line:{0}", new object[] { FUEL_CODE });
            volume = 0;
        }

        if (!int.TryParse(GEN_TYPE, out dayCount))
        {
            Logger.WriteMessage(LogLevel.Warning, "ERROR cannot convert DURATION to a numeric field.  Line:{0}", new object[] { GEN_TYPE });
            dayCount = 0;
        }

        //the ten period dates that follow the file date
        int junePos = _fileDate <= juneDates[_fileDate.Month - 1] ? _fileDate.Month - 1 : _fileDate.Month;
        DateTime[] periodDates = new DateTime[10];
        for (int i = 0; i < periodDates.Length; i++)
        {
            // Wraps back to January; with a December file date past its slot, junePos starts at 12
            // and becomes 0 on the first pass.
            if (junePos >= 12) { junePos = 0; }
            periodDates[i] = juneDates[junePos];
            junePos++;
        }

        // One suffix per period position, in the same order as periodDates; the symbol gets the
        // suffix of the period whose date equals the row date.
        string[] periodSuffixes = new string[]
        {
            StringTable.LookupString(130642990),
            StringTable.LookupString(130643409),
            StringTable.LookupString(130643416),
            StringTable.LookupString(130643395),
            StringTable.LookupString(130632510),
            StringTable.LookupString(130632481),
            StringTable.LookupString(130632488),
            StringTable.LookupString(130632915),
            StringTable.LookupString(130632922),
            StringTable.LookupString(130632909)
        };

        DataRecord rec = new DataRecord();
        // The name always uses the untouched PTID and the raw date text, because it is set before
        // PTID changes below.
        rec.SetName(PTID + "_" + DATETIME_EPT);

        int match = -1;
        for (int i = 0; i < periodDates.Length; i++)
        {
            if (lineDate.Year == periodDates[i].Year && lineDate.Month == periodDates[i].Month && lineDate.Day == periodDates[i].Day)
            {
                match = i;
                break;
            }
        }

        // A row date that matches no period gets a warning and a symbol built from PTID and the
        // raw date text.
        if (match >= 0)
        {
            PTID += periodSuffixes[match];
        }
        else
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130632948), new object[] { DATETIME_EPT });
            PTID = PTID + "_" + DATETIME_EPT;
        }

        // For these two names, matched case-insensitively, both the symbol and the name are
        // extended with DATETIME_ENDCT and the first character of DATETIME_EXPT. An empty
        // DATETIME_EXPT makes Substring throw.
        if (String.Compare(GENERATION_NAME, "GENERATION", true) == 0 || String.Compare(GENERATION_NAME, "GEN", true) == 0)
        {
            PTID = PTID + "_" + DATETIME_ENDCT + "_" + DATETIME_EXPT.Substring(0, 1);
            rec.SetName(rec.GetName() + "_" + DATETIME_ENDCT + "_" + DATETIME_EXPT.Substring(0, 1));
        }

        // Checked after all fallbacks, so a low, open or high that failed to parse holds the close
        // value and passes whenever close is positive.
        if (closeValue <= 0 || lowValue <= 0 || openValue <= 0 || highValue <= 0 || volume <= 0)
        {
            Logger.WriteMessage(LogLevel.Warning, "ERROR found nothing for this line.  Line:{0}", new object[] { PTID });
            return null;
        }

        rec.SetSymbol(PTID);
        rec.SetClose(closeValue);
        rec.SetOpen(openValue);
        rec.SetHigh(highValue);
        rec.SetLow(lowValue);
        rec.SetVolume(volume);
        rec.SetDayCount(dayCount);
        // Midnight of the file date, since ReadScheduleEntries strips the time before calling.
        rec.SetTimestamp(_fileDate);
        return rec;
    }

    /// <summary>
    /// Sends the same bad date text to the console and to the log, each with its own string-table
    /// message.
    /// </summary>
    private void logDateError(string dateText)
    {
        app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130632536) + dateText);
        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130632546), new object[] { dateText });
    }

    /// <summary>
    /// Fills the string-table URL template with the two-digit day, the English month name and the
    /// year. It then primes cookies if needed and downloads the result into outFile, returning
    /// DownloadPage's result. Example: the 5th of March gives day "05" and month "March".
    /// </summary>
    private bool getHourlyDocFromPJM(DateTime _fileDate, string outFile)
    {
        string _HourlySrcFile = StringTable.LookupString(130632879);
        string day = _fileDate.Day.ToString();
        string month = null;
        string year = _fileDate.Year.ToString();
        if (day.Length == 1)
        {
            day = "0" + day;
        }

        // A DateTime month is always 1 to 12, so the default branch is never taken.
        switch (_fileDate.Month)
        {
            case 1:
                {
                    month ="January";
                    break;
                }
            case 2:
                {
                    month ="February";
                    break;
                }
            case 3:
                {
                    month ="March";
                    break;
                }
            case 4:
                {
                    month ="April";
                    break;
                }
            case 5:
                {
                    month ="May";
                    break;
                }
            case 6:
                {
                    month ="June";
                    break;
                }
            case 7:
                {
                    month ="July";
                    break;
                }
            case 8:
                {
                    month ="August";
                    break;
                }
            case 9:
                {
                    month ="September";
                    break;
                }
            case 10:
                {
                    month ="October";
                    break;
                }
            case 11:
                {
                    month ="November";
                    break;
                }
            case 12:
                {
                    month ="December";
                    break;
                }
            default:
                {
                    break;
                }
        }

        _HourlySrcFile = _HourlySrcFile.Replace("$(DAY)", day);
        _HourlySrcFile = _HourlySrcFile.Replace("$(MONTH)", month);
        _HourlySrcFile = _HourlySrcFile.Replace("$(YEAR)", year);
        // Runs before the download so that the request carries the session cookies gathered by the
        // priming requests.
        getCookies();
        bool ret = DownloadPage(_HourlySrcFile, outFile);
        return ret;
    }

    /// <summary>
    /// Sends a GET and then an empty POST to fixed pages and discards both bodies; they only let
    /// readResponse collect cookies into m_cookies. The flag is set before the requests, so a
    /// failure here is not retried by later downloads.
    /// </summary>
    private void getCookies()
    {
        if (firstTime)
        {
            return;
        }
        firstTime = true;

        DownloadPageWithReferer("http://www.pjm.com/etools/act.jsp", null, "http://www.pjm.com/etools/unverified/itemlist.html");
        PostPage("http://www.pjm.com/etools/unverified/itemlist.html?rep_ID=73&rep_xmlname=ITEM_PR_B&loc_id=0&pri_id=0&can_id=0&type_id=DA&sdt=6%2F1%2F2009&edt=6%2F30%2F2009&clt=3", null, "http://www.pjm.com/etools/act.jsp", null);
    }

    /// <summary>
    /// Sends a GET with a fixed referer and writes the body to OutputFile when that is not null.
    /// </summary>
    internal bool DownloadPage(string URL, string OutputFile)
    {
        return DownloadPageWithReferer(URL, OutputFile, "http://www.pjm.com/etools/act.jsp");
    }

    /// <summary>
    /// Builds a GET request, attaches the stored cookies and reads the body; returns false when the
    /// request throws.
    /// </summary>
    internal bool DownloadPageWithReferer(string URL, string OutputFile, string myReferer)
    {
        System.Net.HttpWebRequest myRequest = createRequest(URL, myReferer, "GET");
        myRequest.ContentType = "application/x-www-form-urlencoded";
        addCookies(myRequest);
        return readResponse(myRequest, OutputFile);
    }

    /// <summary>
    /// Works like DownloadPageWithReferer, but takes the method from the string table and sends an
    /// optional body. getCookies passes a null body, which sends a zero Content-Length.
    /// </summary>
    internal bool PostPage(string URL, string OutputFile, string myReferer, string postData)
    {
        System.Net.HttpWebRequest myRequest = createRequest(URL, myReferer, StringTable.LookupString(130633415));
        if (!String.IsNullOrEmpty(postData))
        {
            myRequest.ContentLength = postData.Length;
            System.IO.StreamWriter body = new System.IO.StreamWriter(myRequest.GetRequestStream());
            body.Write(postData);
            body.Close();
        }
        else
        {
            myRequest.ContentLength = 0;
        }
        addCookies(myRequest);
        return readResponse(myRequest, OutputFile);
    }

    /// <summary>
    /// Sets the browser-like headers shared by every request, turns off caching, decodes gzip and
    /// deflate and follows up to 10 redirects.
    /// </summary>
    private System.Net.HttpWebRequest createRequest(string URL, string myReferer, string method)
    {
        System.Net.HttpWebRequest myRequest = (System.Net.WebRequest.Create(URL) as System.Net.HttpWebRequest);
        myRequest.Accept = "text/html, application/xhtml+xml, application/xml; q=0.9, */*; q=0.8";
        myRequest.Referer = "https://www.pjm.com/markets-and-operations.aspx";
        //only supports gzip and deflate.  need to add sdch when firefox supports it
        myRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        myRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:18.0) Gecko/20100101 Firefox/18.0";
        myRequest.KeepAlive = true;
        myRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
        myRequest.AllowAutoRedirect = true;
        myRequest.Expect = String.Empty;
        myRequest.MaximumAutomaticRedirections = 10;
        // Overwrites the referer set above, so the caller's myReferer is the one sent.
        myRequest.Referer = myReferer;
        myRequest.Method = method;
        return myRequest;
    }

    private void addCookies(System.Net.HttpWebRequest myRequest)
    {
        // Each request gets a fresh container; cookies survive between requests only through
        // m_cookies.
        myRequest.CookieContainer = new System.Net.CookieContainer();

        if (m_cookies != null && m_cookies.Count > 0)
        {
            myRequest.CookieContainer.Add(m_cookies);
        }
    }

    /// <summary>
    /// Sends the request, merges the response's cookies into m_cookies, reads up to 1048577 bytes
    /// of body and writes them to OutputFile when one is given. Returns true when no exception was
    /// thrown. Any exception, including the WebException that HttpWebRequest raises for error
    /// status codes, is logged and gives false.
    /// </summary>
    private bool readResponse(System.Net.HttpWebRequest myRequest, string OutputFile)
    {
        bool retval = false;
        try
        {
            //Create the response object.
            System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)myRequest.GetResponse();

            //Save the cookie.
            resp.Cookies = myRequest.CookieContainer.GetCookies(myRequest.RequestUri);

            //Store the current cookies for later use.
            foreach (System.Net.Cookie newCookie in resp.Cookies)
            {
                bool found = false;
                foreach (System.Net.Cookie cookTest in m_cookies)
                {
                    // Names are compared case-insensitively, and a name already stored keeps its
                    // first value; later values for the same name are not taken.
                    if (String.Compare(newCookie.Name, cookTest.Name, true) == 0)
                    {
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    //this cookie is not in the new cookie list, so add it.
                    m_cookies.Add(newCookie);
                }
            }

            int MAX_READ = 1048577;
            byte[] xferData = new byte[MAX_READ]; //block transfer 1M of data
            int offset = 0;
            int bytesRead = 0;
            do
            {
                // Reads into the buffer until the stream ends. Once the buffer is full the
                // requested count is 0, Read returns 0, and the loop stops with offset equal to
                // MAX_READ.
                bytesRead = resp.GetResponseStream().Read(xferData, offset, MAX_READ - offset);
                if (bytesRead == 0 || offset >= MAX_READ)
                {
                    break; //no more data.
                }
                offset += bytesRead;
            } while (true); //end transfer data 

            // A body that fills the whole buffer is only logged and is not written to OutputFile.
            if (offset >= MAX_READ)
            {
                Logger.WriteMessage(LogLevel.Warning, "Result length is beyond 1 meg..truncated:{0}", new object[] { offset });
            }
            else
            {
                if (OutputFile != null)
                {
                    System.IO.FileStream fout;
                    // OpenOrCreate doesn't truncate. The download path comes from GetTempFileName
                    // and starts empty, so the file holds just this body.
                    fout = new System.IO.FileStream(OutputFile, System.IO.FileMode.OpenOrCreate);
                    fout.Write(xferData, 0, offset);
                    fout.Flush();
                    fout.Close();
                }
            }
            resp.Close();
            retval = true;
        }
        catch (Exception ex)
        {
            app.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "PERFORM HTTP GET PJM Exception:" + ex.Message);
            Logger.WriteMessage(LogLevel.Error, "Problem HTTP GET PJM Exception ", new object[0]);
            Logger.LogExceptionWithMessage("HTTP ERROR", ex);
            retval = false;
        }
        return retval;
    }
}
