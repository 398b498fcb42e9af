/*
 * Downloads end-of-day price rows from remote pages and archives, parses them into DataRecord
 * lists, and writes them as comma-separated lines. ExportRecords drives the main flow in two
 * passes. It first pulls each listed symbol's history through FetchRecordsInRange, then walks the
 * date range one day at a time through FetchDailyRecords. Each pass is written to a temporary
 * file, which is handed to one of three outputs chosen by the config scope. The page parsers
 * narrow the downloaded text with TextScanner tag searches, read table rows cell by cell, and turn
 * text dates into numbers through TryParseFullDate or TryParseDayMonth. Progress and failures go
 * to the host through HandleFeedCommand and to Logger.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class DailyRecordImporter
{
    /// <summary>
    /// Receives the console and progress messages this importer sends; it is assigned only in the
    /// constructor and never replaced.
    /// </summary>
    IWatchlistHost host;
    /// <summary>
    /// No null check is made, so a null host surfaces as an exception on the first
    /// HandleFeedCommand call made by any reporting method.
    /// </summary>
    internal DailyRecordImporter(IWatchlistHost host)
    {
        this.host = host;
    }

    internal List<DataRecord> ReadRecordsOn(DateTime date)
    {
        return null;
    }

    /// <summary>
    /// Runs two export passes over the same temporary path. The first writes rows for each symbol
    /// in a looked-up feed list, fetched through FetchRecordsInRange. The second writes rows for
    /// every non-holiday day from startDate up to, but not including, endDate. After each pass the
    /// file is closed, sent to the output whose looked-up name matches config.GetScope() ignoring
    /// case, and deleted. If the scope matches none of the three names, nothing is sent, but the
    /// file is still deleted. A null config returns before any download.
    /// </summary>
    internal void ExportRecords(DateTime startDate, DateTime endDate, string destination, ConfigEntry2 config)
    {
        // Path.GetTempFileName creates an empty file and returns its path; the StreamWriter below
        // overwrites it rather than appending.
        string tempFile = Path.GetTempFileName();
        new ProcessLauncher();
        StreamWriter writer = new StreamWriter(tempFile);
        // Checked before any download, because both hand-off stages read config.GetScope().
        if (config == null)
        {
            return;
        }
        // The same looked-up value is also passed to LoadDatedValues and ConvertCsvFile below, so
        // the feed list, the holiday list and the conversion all use one key.
        List<ProfileNames> symbols = ExchangeRegistry.LoadFeedItems(StringTable.LookupString(130620606));
        foreach (ProfileNames symbol in symbols)
        {
            // GetPrimaryName serves both as the label in the message and as the symbol passed to
            // the page download.
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130641559) + symbol.GetPrimaryName());
            List<DataRecord> records = FetchRecordsInRange(symbol.GetPrimaryName(), startDate, endDate);
            // A symbol with no rows only logs a warning, adds nothing to the file, and the loop
            // moves to the next symbol.
            if (records == null || records.Count == 0)
            {
                host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641536) + symbol.GetPrimaryName());
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130641581), symbol.GetPrimaryName());
            }
            else
            {
                // The progress message ends with the row count, so a symbol with 250 rows produces
                // a message ending in 250.
                host.HandleFeedCommand(EventKind.ExportProgress, -1, this, StringTable.LookupString(130641483) + symbol.GetPrimaryName()
                    + StringTable.LookupString(130641509) + records.Count.ToString());
                Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641515), symbol.GetPrimaryName(), records.Count);
                foreach (DataRecord record in records)
                {
                    // Month, day and year are joined without zero padding, so month 3, day 5 of
                    // year Y becomes 3/5/Y.
                    string dateText = record.GetTimestamp().Month + "/" + record.GetTimestamp().Day + "/" + record.GetTimestamp().Year;
                    // Column order: symbol, name, date, low, open, high, close, volume, unquoted.
                    // Numbers are formatted with the current culture.
                    string line = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", new object[]{record.GetSymbol(),
                        record.GetName(), dateText, record.GetLow(), record.GetOpen(),
                        record.GetHigh(), record.GetClose(), record.GetVolume()});
                    writer.WriteLine(line);
                }
            }
        }
        // Flush and Dispose must come before the hand-off, so the output stage sees every written
        // line and the file is no longer held open when it is deleted.
        writer.Flush();
        writer.Dispose();
        // The third argument of string.Compare is true, so scope names match ignoring case; the
        // three branches are checked in order and at most one runs.
        if (string.Compare(config.GetScope(), StringTable.LookupString(130624841), true) == 0)
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this,
                "Calling the Filezilla SFTP Uploader to upload the Zenranix File");
            // File.Delete runs as soon as this call returns, so the launcher must no longer need
            // the temporary file by then.
            ProcessLauncher.RunScriptFile(destination, tempFile, ExportMode.Upload);
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Calling the Windows FTP to upload.");
        }
        else if (string.Compare(config.GetScope(), StringTable.LookupString(130621623), true) == 0)
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Starting FTP Upload Process");
            // The writer is built on destination, fed the temporary CSV, and disposed before the
            // file is deleted below.
            ZenranixWriter2 zenranixWriter = new ZenranixWriter2(destination);
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Calling the Windows FTP to upload.");
            zenranixWriter.ImportCsvFile(tempFile);
            zenranixWriter.Dispose();
        }
        else if (string.Compare(config.GetScope(), StringTable.LookupString(130621863), true) == 0)
        {
            // Converts the temporary CSV into destination, passing the same looked-up key that
            // selected the feed list.
            ExportWriter.ConvertCsvFile(destination, StringTable.LookupString(130620606), tempFile);
        }
        // Deleting frees the path; the second pass opens a new StreamWriter on the same path,
        // which creates the file again.
        File.Delete(tempFile);

        // Days before a fixed cutoff are never requested: an earlier startDate is raised to the
        // cutoff, and a later one is kept as given.
        if (startDate < new DateTime(2008, 3, 1))
        {
            startDate = new DateTime(2008, 3, 1);
        }
        // Only the day, month and year of each holiday are compared below, so any time of day
        // stored with it is ignored.
        List<DateLabel> holidays = ExchangeRegistry.LoadDatedValues(StringTable.LookupString(130620606));
        writer = new StreamWriter(tempFile);
        // endDate is exclusive, and every branch below advances startDate by one day, so the loop
        // always ends. For a three-day range that starts on a holiday, only the second and third
        // days are downloaded.
        while (startDate < endDate)
        {
            bool isHoliday = false;
            foreach (DateLabel holiday in holidays)
            {
                // The whole holiday list is scanned linearly for each day, stopping at the first
                // match.
                if (holiday.Stamp().Day == startDate.Day && holiday.Stamp().Month == startDate.Month
                    && holiday.Stamp().Year == startDate.Year)
                {
                    isHoliday = true;
                    break;
                }
            }
            if (isHoliday)
            {
                startDate = startDate.AddDays(1);
            }
            else
            {
                host.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130641915) + startDate.ToShortDateString());
                Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641817), startDate.ToString());
                // FetchDailyRecords builds its list before any download and returns it even after
                // failures, so a failed day arrives here as an empty list.
                List<DataRecord> dailyRecords = FetchDailyRecords(startDate);
                if (dailyRecords == null || dailyRecords.Count == 0)
                {
                    startDate = startDate.AddDays(1);
                    // The test is made on the already advanced date. A Friday with no data
                    // advances to Saturday, so no warning is logged for it.
                    if (startDate.DayOfWeek != DayOfWeek.Saturday && startDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641536) + startDate.ToString());
                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130641581), startDate.ToString());
                    }
                }
                else
                {
                    host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641844) + dailyRecords.Count.ToString());
                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641758), dailyRecords.Count);
                    // startDate moves on before the rows are written; the rows keep the timestamps
                    // FetchDailyRecords gave them.
                    startDate = startDate.AddDays(1);
                    foreach (DataRecord record in dailyRecords)
                    {
                        // Uses the same column order and date format as the first pass, so both
                        // passes give lines of one shape to the output stage.
                        string dateText = record.GetTimestamp().Month + "/" + record.GetTimestamp().Day + "/" + record.GetTimestamp().Year;
                        string line = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", new object[]{record.GetSymbol(),
                            record.GetName(), dateText, record.GetLow(), record.GetOpen(),
                            record.GetHigh(), record.GetClose(), record.GetVolume()});
                        writer.WriteLine(line);
                    }
                }
            }
        }
        writer.Flush();
        writer.Dispose();
        // The second hand-off uses the same three scope names as the first, but reports through a
        // looked-up message instead of fixed text.
        if (string.Compare(config.GetScope(), StringTable.LookupString(130624841), true) == 0)
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641763));
            ProcessLauncher.RunScriptFile(destination, tempFile, ExportMode.Upload);
        }
        else if (string.Compare(config.GetScope(), StringTable.LookupString(130621623), true) == 0)
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641763));
            ZenranixWriter2 zenranixWriter = new ZenranixWriter2(destination);
            zenranixWriter.ImportCsvFile(tempFile);
            zenranixWriter.Dispose();
        }
        else if (string.Compare(config.GetScope(), StringTable.LookupString(130621863), true) == 0)
        {
            ExportWriter.ConvertCsvFile(destination, StringTable.LookupString(130620606), tempFile);
        }
        // The temporary file is removed whichever scope branch ran, including when none matched.
        File.Delete(tempFile);
    }

    /// <summary>
    /// Fetches one day's archive, extracts it to a scratch folder, and parses its single file into
    /// records stamped with date. A failed download, extraction or read is reported and returns
    /// whatever was parsed so far, possibly an empty list. The archive file and the folder are
    /// deleted at the end whether or not parsing worked.
    /// </summary>
    internal List<DataRecord> FetchDailyRecords(DateTime date)
    {
        string archiveFile = Path.GetTempFileName();
        // GetTempFileName serves only to get a unique path; the file it creates is deleted at once
        // so the extractor can use that path as a folder.
        string extractFolder = Path.GetTempFileName();
        List<DataRecord> records = new List<DataRecord>();
        if (File.Exists(extractFolder))
        {
            File.Delete(extractFolder);
        }
        // A failed download skips extraction and parsing and goes straight to the cleanup step
        // with an empty list.
        if (!DownloadDailyArchive(date, archiveFile))
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Getfiles Download has failed for: " + date.ToShortDateString());
            Logger.WriteMessage(LogLevel.Warning,
                "Getfiles Download has failed for: {0}", date);
        }
        else
        {
            bool extracted = true;
            try
            {
                // Any extraction exception is caught and logged, so one bad archive does not stop
                // the caller's day loop.
                ZipExtractor.ExtractArchive(archiveFile, extractFolder, null, false);
            }
            catch (Exception exception)
            {
                host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Getfiles Unzip process has failed for: " + date.ToShortDateString());
                Logger.WriteMessage(LogLevel.Warning,
                    "Getfiles Unzip process has failed for: {0}", date);
                Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), exception);
                extracted = false;
            }
            if (extracted)
            {
                // Extraction can finish without an exception and still leave no folder, so this is
                // checked separately.
                if (!Directory.Exists(extractFolder))
                {
                    host.HandleFeedCommand(EventKind.ConsoleLog, -1, this,
                        "Error unziping the file. Check if it was downloaded successfully in temporary directory. ");
                    Logger.WriteMessage(LogLevel.Error,
                        "Error unziping the file. Check if it was downloaded successfully in temporary directory. ");
                }
                else
                {
                    string[] files = Directory.GetFiles(extractFolder);
                    // Exactly one extracted file is required; an empty folder or several files
                    // count as an error and give no records.
                    if (files == null || files.Length != 1)
                    {
                        host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637928));
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637928));
                    }
                    else
                    {
                        StreamReader reader = new StreamReader(files[0]);
                        try
                        {
                            string line = null;
                            int lineCount = 0;

                            while ((line = reader.ReadLine()) != null)
                            {
                                // The first line is taken as a header and skipped. lineCount grows
                                // again only for accepted rows, but once it is above zero its
                                // value no longer matters.
                                if (lineCount == 0)
                                {
                                    lineCount++;
                                    continue;
                                }
                                line = line.Trim();
                                // String.Split with a char array splits on every character of the
                                // looked-up separator, not on the separator as one string.
                                string[] fields = line.Split(StringTable.LookupString(130629322).ToCharArray());
                                // Rows with fewer than 13 fields are skipped silently. The fields
                                // used are 0 symbol, 1 name, 4 low, 5 open, 6 high, 7 close and 11
                                // volume; the rest are ignored.
                                if (fields != null && fields.Length >= 13)
                                {
                                    string symbol = fields[0].Trim();
                                    string name = fields[1].Trim();
                                    string lowText = fields[4].Trim();
                                    string openText = fields[5].Trim();
                                    string highText = fields[6].Trim();
                                    string closeText = fields[7].Trim();
                                    string volumeText = fields[11].Trim();
                                    float low = 0, open = 0, high = 0, close = 0;
                                    int volume = 0;
                                    // Close is parsed first because it is the one required value:
                                    // without it the row is dropped. A bad low, open or high falls
                                    // back to close, and a bad volume becomes 0. A row with close
                                    // 12.5 and an unreadable high is kept with high 12.5.
                                    if (!float.TryParse(closeText, out close))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130637824), closeText);
                                        continue;
                                    }
                                    if (!float.TryParse(lowText, out low))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130637870), lowText);
                                        low = close;
                                    }
                                    if (!float.TryParse(openText, out open))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130638325), openText);
                                        open = close;
                                    }
                                    if (!float.TryParse(highText, out high))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130638224), highText);
                                        high = close;
                                    }
                                    if (!int.TryParse(volumeText, out volume))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130638268), volumeText);
                                        volume = 0;
                                    }
                                    DataRecord record = new DataRecord();
                                    record.SetSymbol(symbol);
                                    record.SetName(name);
                                    record.SetClose(close);
                                    record.SetOpen(open);
                                    record.SetHigh(high);
                                    record.SetLow(low);
                                    record.SetVolume(volume);
                                    // Each record gets the requested date, not a date read from
                                    // the file.
                                    record.SetTimestamp(date);
                                    records.Add(record);
                                    lineCount++;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // A read or parse exception ends reading of this file; the rows
                            // already added are kept and returned.
                            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Error processing Getfiles Data for date: " + date.ToShortDateString());
                            Logger.WriteMessage(LogLevel.Warning, "Error processing Getfiles Data for date: {0}", date);
                            Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), exception);
                        }

                        // Because the catch above does not rethrow, this Dispose is reached
                        // whether or not parsing threw.
                        reader.Dispose();
                    }
                }
            }
        }

        // Runs on every path through the method; a failed delete is only logged, and the records
        // are still returned.
        try
        {
            if (File.Exists(archiveFile))
            {
                File.Delete(archiveFile);
            }
            if (Directory.Exists(extractFolder))
            {
                Directory.Delete(extractFolder, true);
            }
        }
        catch (Exception exception)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), exception);
        }
        return records;
    }

    /// <summary>
    /// Builds the archive address for date and downloads it into targetFile, trying a second
    /// address if the first download fails.
    /// </summary>
    private bool DownloadDailyArchive(DateTime date, string targetFile)
    {
        string url = StringTable.LookupString(130638140);
        bool downloaded = false;
        DateTime day = date;
        string dayText = null;
        dayText = day.Day.ToString();
        int month = day.Month;
        string monthText = month.ToString();
        string yearText = day.Year.ToString();
        // A one-character day or month gets a looked-up prefix, so day 7 becomes that prefix
        // followed by 7, while day 17 is left as is.
        if (dayText.Length == 1)
        {
            dayText = StringTable.LookupString(130641188) + dayText;
        }
        if (monthText.Length == 1)
        {
            monthText = StringTable.LookupString(130641188) + monthText;
        }
        // Keeps the third and fourth characters of the year text, which are the last two digits of
        // a four-digit year.
        yearText = yearText.Substring(2, 2);
        // Day, month and two-digit year are joined in that order into one token, which replaces a
        // looked-up placeholder in the address template.
        dayText = dayText + monthText + yearText;
        string address = url.Replace(StringTable.LookupString(130638576), dayText);
        // Any file already at targetFile is removed before the download writes to it.
        if (File.Exists(targetFile))
        {
            File.Delete(targetFile);
        }
        downloaded = WebDownloader.DownloadFile(address, targetFile, 3);
        if (downloaded == false)
        {
            // The retry removes a looked-up substring from the address and downloads once more;
            // the retry's result is what the method returns.
            address = address.Replace(StringTable.LookupString(130638563), string.Empty);
            downloaded = WebDownloader.DownloadFile(address, targetFile, 3);
        }
        return downloaded;
    }

    /// <summary>
    /// Writes monthly-page records for symbol in the same eight-column layout as ExportRecords,
    /// overwriting targetFile. ReadRecordsInRange works only on months and years, so rows from the
    /// whole first and last month are written, not just the days inside the range.
    /// </summary>
    internal void WriteRecordsToFile(string symbol, DateTime startDate, DateTime endDate, string targetFile)
    {
        StreamWriter writer = new StreamWriter(targetFile);
        List<DataRecord> records = ReadRecordsInRange(symbol, startDate, endDate);
        foreach (DataRecord record in records)
        {
            string dateText = record.GetTimestamp().Month + "/" + record.GetTimestamp().Day + "/" + record.GetTimestamp().Year;
            string line = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", new object[]{record.GetSymbol(),
                record.GetName(), dateText, record.GetLow(), record.GetOpen(),
                record.GetHigh(), record.GetClose(), record.GetVolume()});
            writer.WriteLine(line);
        }
        writer.Flush();
        writer.Dispose();
    }

    /// <summary>
    /// The day and time parts of both dates are dropped: a range from day 20 of month 3 to day 5 of
    /// month 4 in one year fetches all of months 3 and 4.
    /// </summary>
    internal List<DataRecord> ReadRecordsInRange(string symbol, DateTime startDate, DateTime endDate)
    {
        return ReadMonthlyRecords(symbol, startDate.Month, startDate.Year, endDate.Month, endDate.Year);
    }

    /// <summary>
    /// Downloads one page per month, from startMonth of startYear through endMonth of endYear
    /// inclusive, and collects their rows. A failed download skips that month, an exception while
    /// walking a page drops the rest of that page, and a bad row is skipped. If startYear is after
    /// endYear, or startMonth is after endMonth within one year, nothing is fetched.
    /// </summary>
    internal List<DataRecord> ReadMonthlyRecords(string symbol, int startMonth, int startYear, int endMonth, int endYear)
    {
        List<DataRecord> records = new List<DataRecord>();

        for (int year = startYear; year <= endYear; year++ )
        {
            int firstMonth = 0;
            int lastMonth = 0;
            // The first year starts at startMonth, the last year ends at endMonth, and years in
            // between cover months 1 to 12. From month 11 of year Y to month 2 of Y+1, the loop
            // fetches months 11 and 12 of Y, then months 1 and 2 of Y+1: four pages in all.
            if (year == startYear)
            {
                firstMonth = startMonth;
            }
            else
            {
                firstMonth = 1;
            }
            if (year == endYear)
            {
                lastMonth = endMonth;
            }
            else
            {
                lastMonth = 12;
            }

            for (int month = firstMonth; month <= lastMonth; month++ )
            {
                // Each month uses its own temporary file, which is deleted on a failed download or
                // right after the page is read.
                string tempFile = Path.GetTempFileName();
                if (!DownloadMonthlyPage(symbol, month, year, tempFile))
                {
                    host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Eoddata Download has failed for; month; year " + month.ToString() + "; " + year.ToString());
                    Logger.WriteMessage(LogLevel.Warning, "Eoddata Download has failed for; month; year {0}; {1}", month, year);
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                    continue;
                }
                StreamReader reader = new StreamReader(tempFile);
                string remaining = null;

                // The whole page is read into memory and the file deleted before parsing, so a
                // parse failure leaves no file behind.
                string data = reader.ReadToEnd();
                string section;
                int index, i, rowCount = 0;
                reader.Dispose();
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }

                try
                {
                    section = data;
                    // FindTag runs six times, each time cutting the text to start at the index it
                    // returns. The text is then cut off at the index from the three-argument
                    // FindTag, leaving the part that holds the table rows. A -1 index here makes
                    // Substring throw, and the outer catch drops this month.
                    for (i = 0; i <= 5; i++)
                    {
                        index = TextScanner.FindTag(StringTable.LookupString(130641161),
                            section);
                        section = section.Substring(index, section.Length - index);
                    }
                    index = TextScanner.FindTag(StringTable.LookupString(130641161),
                           section, 0);
                    section = section.Substring(0, index);

                    remaining = section;
                    // Each pass finds the next row tag in remaining, takes the text up to
                    // FindTagEnd as one row, and keeps the rest for the next pass; the loop stops
                    // when FindTag reports -1.
                    while (true)
                    {
                        string row = null;
                        index = TextScanner.FindTag(StringTable.LookupString(130641213),
                            remaining);
                        if (index == -1)
                        {
                            break;
                        }
                        section = remaining;
                        section = section.Substring(index, section.Length - index);

                        remaining = section;
                        index = TextScanner.FindTagEnd(StringTable.LookupString(130641213),
                            remaining);
                        row = remaining.Substring(0, index);
                        remaining = remaining.Substring(index, remaining.Length - index);
                        rowCount++;

                        // The first two rows of each page are skipped; only the third and later
                        // rows are parsed as data.
                        if (rowCount > 2)
                        {
                            try
                            {
                                int cellCount = 0;
                                string dateText = null;
                                string lowText = null;
                                string openText = null;
                                string highText = null;
                                string closeText = null;
                                // Volume starts with a looked-up default, so a row with fewer than
                                // seven cells still has volume text to parse.
                                string volumeText = StringTable.LookupString(130641188);
                                while (true)
                                {
                                    string cell = null;
                                    string rest = null;
                                    // Cells are cut from the row the same way rows are cut from
                                    // the page: find the cell tag, take text up to FindTagEnd,
                                    // then keep the remainder.
                                    index = TextScanner.FindTag(StringTable.LookupString(130641196), row);
                                    if (index == -1)
                                    {
                                        break;
                                    }
                                    rest = row;
                                    rest = rest.Substring(index, rest.Length - index);
                                    row = rest;
                                    index = TextScanner.FindTagEnd(StringTable.LookupString(130641196), row);
                                    cell = row.Substring(0, index);
                                    cell = TextScanner.StripTags(cell);
                                    // Every cell has its tags stripped and a looked-up substring
                                    // removed before it is stored.
                                    cell = cell.Replace(StringTable.LookupString(130638432), string.Empty);
                                    row = row.Substring(index, row.Length - index);
                                    cellCount++;
                                    // Cells map by position: 1 date, 2 low, 3 open, 4 high, 5
                                    // close and 7 volume. Cell 6 and any cell after 7 are read but
                                    // ignored. Only the date cell is stored untrimmed.
                                    switch (cellCount)
                                    {
                                        case 1:
                                            dateText = cell;
                                            break;
                                        case 2:
                                            lowText = cell.Trim();
                                            break;
                                        case 3:
                                            openText = cell.Trim();
                                            break;
                                        case 4:
                                            highText = cell.Trim();
                                            break;
                                        case 5:
                                            closeText = cell.Trim();
                                            break;
                                        case 6:
                                            break;
                                        case 7:
                                            volumeText = cell.Trim();
                                            break;
                                    }
                                }

                                int recordYear, recordMonth, recordDay;
                                // The date must contain a day, a month name and a year; a row that
                                // fails is reported to the host and skipped with continue, which
                                // goes on to the next row.
                                if (!TryParseFullDate(dateText, out recordYear, out recordMonth, out recordDay))
                                {
                                    host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130638388) + dateText);
                                    Logger.WriteMessage(LogLevel.Warning,
                                        "Error in Data Format. String Value {0}", dateText);
                                    continue;
                                }
                                // new DateTime throws on an impossible value such as day 31 in
                                // month 4; the per-row catch below logs it and goes on to the next
                                // row.
                                DateTime recordDate = new DateTime(recordYear, recordMonth, recordDay);
                                float low = 0, open = 0, high = 0, close = 0;
                                int volume = 0;
                                // Unlike the daily parsers, any unreadable price or volume drops
                                // the whole row here.
                                if (!float.TryParse(lowText, out low))
                                {
                                    Logger.WriteMessage(LogLevel.Warning,
                                        StringTable.LookupString(130637870), lowText);
                                    continue;
                                }
                                if (!float.TryParse(openText, out open))
                                {
                                    Logger.WriteMessage(LogLevel.Warning,
                                        StringTable.LookupString(130638325), openText);
                                    continue;
                                }
                                if (!float.TryParse(highText, out high))
                                {
                                    Logger.WriteMessage(LogLevel.Warning,
                                        StringTable.LookupString(130638224), highText);
                                    continue;
                                }
                                if (!float.TryParse(closeText, out close))
                                {
                                    Logger.WriteMessage(LogLevel.Warning,
                                        StringTable.LookupString(130637824), closeText);
                                    continue;
                                }
                                if (!int.TryParse(volumeText, out volume))
                                {
                                    Logger.WriteMessage(LogLevel.Warning,
                                        StringTable.LookupString(130638268), volumeText);
                                    continue;
                                }
                                DataRecord record = new DataRecord();
                                record.SetSymbol(symbol);
                                // Monthly rows carry an empty name, whereas the other sources use
                                // the symbol or the archive's name field.
                                record.SetName(string.Empty);
                                record.SetClose(close);
                                record.SetOpen(open);
                                record.SetHigh(high);
                                record.SetLow(low);
                                record.SetVolume(volume);
                                record.SetTimestamp(recordDate);
                                records.Add(record);

                            }
                            catch (Exception exception)
                            {
                                // A failure in one row is logged, and the row loop continues with
                                // the next row.
                                Logger.LogExceptionWithMessage(StringTable.LookupString(130638793), exception);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failure while narrowing or walking the page drops the rest of this month;
                    // rows already added are kept.
                    Logger.LogExceptionWithMessage(StringTable.LookupString(130638793), exception);
                }
            }
        }
        return records;
    }

    /// <summary>
    /// Parses text holding a day, a month name and a year into numbers. After two looked-up
    /// substrings are replaced, the text must split on single spaces into exactly three parts: part
    /// 0 is the day, part 2 the year, and part 1 a month word matched by prefix after lowercasing.
    /// Ranges are not checked, so day 40 passes here and fails only when a DateTime is built. On
    /// any failure the outputs stay 0 and false is returned.
    /// </summary>
    private bool TryParseFullDate(string text, out int year, out int month, out int day)
    {
        bool result = false;
        year = 0;
        month = 0;
        day = 0;
        if (String.IsNullOrEmpty(text))
        {
            return result;
        }
        text = text.Replace(StringTable.LookupString(130638829), StringTable.LookupString(130638743));
        text = text.Replace(StringTable.LookupString(130638751), StringTable.LookupString(130638743));
        string[] parts;
        // Split on a single space keeps empty parts, so two spaces in a row produce an extra part
        // and fail the three-part test.
        parts = text.Split(' ');
        if (parts.Length != 3)
        {
            Logger.WriteMessage(LogLevel.Warning, "Error in Data Format. String value {0}", text);
            return result;
        }
        int dayValue, yearValue, monthValue;
        dayValue = 0;
        yearValue = 0;
        monthValue = 0;
        if (!int.TryParse(parts[0], out dayValue))
        {
            Logger.WriteMessage(LogLevel.Warning, "Error in Int Format. String value {0}", parts[0]);
            return result;
        }
        if (!int.TryParse(parts[2], out yearValue))
        {
            Logger.WriteMessage(LogLevel.Warning, "Error in Int Format. String value {0}", parts[2]);
            return result;
        }
        // Month prefixes are tried in order from 1 to 12 and the first match wins, so reordering
        // them changes results if one prefix could begin another month word.
        parts[1] = parts[1].ToLower();
        if (parts[1].StartsWith(StringTable.LookupString(130638662)))
        {
            monthValue = 1;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638664)))
        {
            monthValue = 2;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638706)))
        {
            monthValue = 3;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638692)))
        {
            monthValue = 4;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638702)))
        {
            monthValue = 5;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638608)))
        {
            monthValue = 6;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638618)))
        {
            monthValue = 7;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638604)))
        {
            monthValue = 8;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638646)))
        {
            monthValue = 9;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638648)))
        {
            monthValue = 10;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638626)))
        {
            monthValue = 11;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130639060)))
        {
            monthValue = 12;
        }
        else
        {
            Logger.WriteMessage(LogLevel.Warning, "Error in Month in string format. String value {0}", parts[1]);
            return result;
        }
        // The out values are assigned only after every part has passed, so a caller never sees a
        // partly filled date with true.
        year = yearValue;
        month = monthValue;
        day = dayValue;
        result = true;
        return result;
    }

    /// <summary>
    /// Works like TryParseFullDate but for text with only a day and a month, leaving the year to
    /// the caller. A bad day or month is also reported to the host.
    /// </summary>
    private bool TryParseDayMonth(string text, out int month, out int day)
    {
        bool result = false;
        month = 0;
        day = 0;
        if (String.IsNullOrEmpty(text))
        {
            return result;
        }
        text = text.Replace(StringTable.LookupString(130638829), StringTable.LookupString(130638743));
        text = text.Replace(StringTable.LookupString(130638751), StringTable.LookupString(130638743));
        string[] parts;
        parts = text.Split(' ');
        // Exactly two parts are required, so text that also carries a year fails here.
        if (parts.Length != 2)
        {
            Logger.WriteMessage(LogLevel.Warning, "Error in Data Format. String value {0}", text);
            return result;
        }
        int dayValue, monthValue;
        dayValue = 0;
        monthValue = 0;
        if (!int.TryParse(parts[0], out dayValue))
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Error in Day format. String value" + parts[0]);
            Logger.WriteMessage(LogLevel.Warning, "Error in Int Format. String value {0}", parts[0]);
            return result;
        }
        parts[1] = parts[1].ToLower();
        if (parts[1].StartsWith(StringTable.LookupString(130638662)))
        {
            monthValue = 1;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638664)))
        {
            monthValue = 2;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638706)))
        {
            monthValue = 3;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638692)))
        {
            monthValue = 4;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638702)))
        {
            monthValue = 5;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638608)))
        {
            monthValue = 6;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638618)))
        {
            monthValue = 7;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638604)))
        {
            monthValue = 8;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638646)))
        {
            monthValue = 9;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638648)))
        {
            monthValue = 10;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130638626)))
        {
            monthValue = 11;
        }
        else if (parts[1].StartsWith(StringTable.LookupString(130639060)))
        {
            monthValue = 12;
        }
        else
        {
            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this,
                "Error in Month in string format. String value" + parts[1]);
            Logger.WriteMessage(LogLevel.Warning, "Error in Month in string format. String value {0}", parts[1]);
            return result;
        }
        month = monthValue;
        day = dayValue;
        result = true;
        return result;
    }

    /// <summary>
    /// Removes any file already at targetFile, fills three looked-up placeholders in the address
    /// template with symbol, month and year, and downloads the page. Month and year are inserted
    /// without padding, so month 3 becomes 3.
    /// </summary>
    private bool DownloadMonthlyPage(string symbol, int month, int year, string targetFile)
    {
        string url = StringTable.LookupString(130639081);
        bool downloaded = false;
        if (File.Exists(targetFile))
        {
            File.Delete(targetFile);
        }
        url = url.Replace(StringTable.LookupString(130640948), symbol);
        url = url.Replace(StringTable.LookupString(130638947), month.ToString());
        url = url.Replace(StringTable.LookupString(130638877), year.ToString());
        downloaded = WebDownloader.DownloadFile(url, targetFile, 3);
        return downloaded;
    }

    /// <summary>
    /// Writes the same eight-column layout as WriteRecordsToFile, but takes rows from
    /// FetchRecordsInRange, which follows day boundaries rather than whole months.
    /// </summary>
    internal void WriteFetchedRecords(string symbol, DateTime startDate, DateTime endDate, string targetFile)
    {
        StreamWriter writer = new StreamWriter(targetFile);
        List<DataRecord> records = FetchRecordsInRange(symbol, startDate, endDate);
        foreach (DataRecord record in records)
        {
            string dateText = record.GetTimestamp().Month + "/" + record.GetTimestamp().Day + "/" + record.GetTimestamp().Year;
            string line = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", new object[]{record.GetSymbol(),
                record.GetName(), dateText, record.GetLow(), record.GetOpen(),
                record.GetHigh(), record.GetClose(), record.GetVolume()});
            writer.WriteLine(line);
        }
        writer.Flush();
        writer.Dispose();
    }

    /// <summary>
    /// Walks the range page by page: each page is requested from startDate, its rows after the
    /// first are parsed, and startDate then moves past that page. The do-while fetches at least one
    /// page even when startDate is already after endDate. A failed download ends the whole walk and
    /// returns what was collected so far. Rows on the last page are not filtered against endDate.
    /// </summary>
    internal List<DataRecord> FetchRecordsInRange(string symbol, DateTime startDate, DateTime endDate)
    {
        List<DataRecord> records = new List<DataRecord>();
        do
        {
            int addedCount = 0;
            string tempFile = Path.GetTempFileName();
            if (!DownloadDailyPage(symbol, startDate.Day, startDate.Month, startDate.Year, tempFile))
            {
                host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Eoddata Download has failed for " + startDate.ToShortDateString());
                Logger.WriteMessage(LogLevel.Warning, "Eoddata Download has failed for {0}", startDate.Day, startDate.Month, startDate.Year);
                if(File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
                break;
            }

            // As in ReadMonthlyRecords, the page is read fully into memory and the file deleted
            // before any parsing.
            StreamReader reader = new StreamReader(tempFile);
            string remaining = null;
            string data = reader.ReadToEnd();
            string section;
            int index = 0;
            int i, rowCount = 0;

            reader.Dispose();
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }

            try
            {
                section = data;
                // Uses the same narrowing as ReadMonthlyRecords, but with four FindTag steps
                // instead of six.
                for (i = 0; i <= 3; i++)
                {
                    index = TextScanner.FindTag(StringTable.LookupString(130641161),
                        section);
                    section = section.Substring(index, section.Length - index);
                }
                index = TextScanner.FindTag(StringTable.LookupString(130641161),
                    section, 0);
                section = section.Substring(0, index);

                remaining = section;
                while (true)
                {
                    string row = null;
                    index = TextScanner.FindTag(StringTable.LookupString(130641213),
                        remaining);
                    if (index == -1)
                    {
                        break;
                    }
                    section = remaining;
                    section = section.Substring(index, section.Length - index);

                    remaining = section;
                    index = TextScanner.FindTagEnd(StringTable.LookupString(130641213),
                        remaining);
                    row = remaining.Substring(0, index);
                    remaining = remaining.Substring(index, remaining.Length - index);
                    rowCount++;
                    // Only the first row is skipped on these pages.
                    if (rowCount > 1)
                    {
                        try
                        {
                            int cellCount = 0;
                            string dateText = null;
                            string lowText = null;
                            string openText = null;
                            string highText = null;
                            string closeText = null;
                            // The volume text starts with a looked-up default, so a row that ends
                            // before its sixth cell still has volume text.
                            string volumeText = StringTable.LookupString(130641188);
                            while (true)
                            {
                                string cell = null;
                                string rest = null;
                                // Six cells are read: date, low, open, high, close and volume.
                                // Any later cell is never reached.
                                if (cellCount > 5) break;
                                index = TextScanner.FindTag(StringTable.LookupString(130641196),
                                    row);
                                if (index == -1)
                                {
                                    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130639338));
                                    break;
                                }
                                rest = row;
                                rest = rest.Substring(index, rest.Length - index);
                                row = rest;
                                index = TextScanner.FindTagEnd(StringTable.LookupString(130641196),
                                    row);
                                // A cell with no closing tag ends this row's cell loop; values
                                // already read are kept and still parsed below.
                                if (index == -1)
                                {
                                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130639236), row);
                                    break;
                                }
                                cell = row.Substring(0, index);
                                cell = TextScanner.StripTags(cell);
                                cell = cell.Replace(StringTable.LookupString(130638432), string.Empty);
                                row = row.Substring(index, row.Length - index);
                                cellCount++;
                                // Cells map 1 date, 2 low, 3 open, 4 high, 5 close and 6 volume;
                                // this layout has no skipped column between close and volume.
                                switch (cellCount)
                                {
                                    case 1:
                                        dateText = cell;
                                        break;
                                    case 2:
                                        lowText = cell.Trim();
                                        break;
                                    case 3:
                                        openText = cell.Trim();
                                        break;
                                    case 4:
                                        highText = cell.Trim();
                                        break;
                                    case 5:
                                        closeText = cell.Trim();
                                        break;
                                    case 6:
                                        volumeText = cell.Trim();
                                        break;
                                }
                            }

                            int recordYear = 0;
                            int recordMonth, recordDay;
                            // These pages give only a day and a month, so the year is inferred
                            // from startDate below.
                            if (!TryParseDayMonth(dateText, out recordMonth, out recordDay))
                            {
                                Logger.WriteMessage(LogLevel.Warning, "Error in Data Format. String Value {0}",
                                    dateText);
                                continue;
                            }
                            // A row month earlier than startDate's month is taken to be in the
                            // next year; any other month keeps startDate.Year. For a page starting
                            // in month 12, a row in month 1 gets startDate.Year + 1, while a row
                            // in month 12 keeps startDate.Year.
                            if (recordMonth == startDate.Month)
                            {
                                recordYear = startDate.Year;
                            }
                            else if (recordMonth < startDate.Month)
                            {
                                recordYear = startDate.Year + 1;
                            }
                            else
                            {
                                recordYear = startDate.Year;
                            }
                            DateTime recordDate = new DateTime(recordYear, recordMonth, recordDay);
                            float low = 0, open = 0, high = 0, close = 0;
                            int volume = 0;
                            // An unreadable low, open, high or volume is only logged; TryParse
                            // leaves that value 0 and the row is kept. Only an unreadable close
                            // drops the row.
                            if (!float.TryParse(lowText, out low))
                            {
                                Logger.WriteMessage(LogLevel.Warning,
                                    StringTable.LookupString(130637870),
                                    lowText);
                            }
                            if (!float.TryParse(openText, out open))
                            {
                                Logger.WriteMessage(LogLevel.Warning,
                                    StringTable.LookupString(130638325),
                                    openText);
                            }
                            if (!float.TryParse(highText, out high))
                            {
                                Logger.WriteMessage(LogLevel.Warning,
                                    StringTable.LookupString(130638224),
                                    highText);
                            }
                            if (!float.TryParse(closeText, out close))
                            {
                                Logger.WriteMessage(LogLevel.Warning,
                                    StringTable.LookupString(130637824),
                                    closeText);
                                continue;
                            }
                            if (!int.TryParse(volumeText, out volume))
                            {
                                Logger.WriteMessage(LogLevel.Warning,
                                    StringTable.LookupString(130638268),
                                    volumeText);
                            }
                            DataRecord record = new DataRecord();
                            record.SetSymbol(symbol);
                            // The name is set to the symbol itself.
                            record.SetName(symbol);
                            record.SetClose(close);
                            record.SetOpen(open);
                            record.SetHigh(high);
                            record.SetLow(low);
                            record.SetVolume(volume);
                            record.SetTimestamp(recordDate);
                            records.Add(record);
                            // addedCount counts only this page's records, so the paging step below
                            // reads the last record only when this page added one.
                            addedCount++;
                        }
                        catch (Exception exception)
                        {
                            // A row that throws, such as one with an impossible day, is reported
                            // to the host and skipped, and the row loop continues.
                            host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, exception.Message);
                            Logger.LogExceptionWithMessage(StringTable.LookupString(130639279), exception);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // After a failure here the paging step still runs. It moves on from the last
                // record this page added, or by 15 days if the page added none.
                Logger.LogExceptionWithMessage(StringTable.LookupString(130639279), exception);
            }
            // The next page starts the day after the newest record this page added. If it added
            // nothing, the start moves 15 days on so the loop still moves forward. A page from
            // day 11 with no records gives a next start on day 26.
            if (addedCount > 0)
            {
                startDate = records[records.Count - 1].GetTimestamp();
                startDate = startDate.AddDays(1);
            }
            if (addedCount == 0)
            {
                startDate = startDate.AddDays(15);
            }
        } while (startDate <= endDate);

        return records;
    }

    /// <summary>
    /// Fills four looked-up placeholders with symbol, day, month and year, all unpadded, and
    /// downloads the page into targetFile. Unlike DownloadMonthlyPage, it does not delete an
    /// existing targetFile first.
    /// </summary>
    private bool DownloadDailyPage(string symbol, int day, int month, int year, string targetFile)
    {
        string url = StringTable.LookupString(130639168);
        url = url.Replace(StringTable.LookupString(130640948), symbol);
        url = url.Replace(StringTable.LookupString(130639601), day.ToString());
        url = url.Replace(StringTable.LookupString(130638947), month.ToString());
        url = url.Replace(StringTable.LookupString(130638877), year.ToString());
        return WebDownloader.DownloadFile(url, targetFile, 3);
    }

    /// <summary>
    /// Requests a comma-separated price list for symbol between two dates and parses it. Both dates
    /// pass through a looked-up format string that takes day, month and year in that order. The
    /// first line is skipped as a header, and lines with a bad date or price are skipped. An
    /// exception, such as one from a line with fewer than five fields, ends parsing and returns the
    /// rows already read. Volume is never read, so every record has volume 0.
    /// </summary>
    internal List<DataRecord> ParseCsvRecords(string symbol, DateTime startDate, DateTime endDate)
    {
        List<DataRecord> records = new List<DataRecord>();
        string querySymbol = symbol;
        string url = StringTable.LookupString(130639585);
        string startText = string.Format(StringTable.LookupString(130639484), startDate.Day, startDate.Month, startDate.Year);
        string endText = string.Format(StringTable.LookupString(130639484), endDate.Day, endDate.Month, endDate.Year);

        // Longer symbols are cut to seven characters. Shorter ones get the looked-up padding
        // appended until they reach at least seven, and the padding is then replaced by another
        // looked-up string. With one-character padding, a four-character symbol gets three
        // appends.
        if (querySymbol.Length > 7)
        {
            querySymbol = querySymbol.Substring(0, 7);
        }
        while (querySymbol.Length < 7)
        {
            querySymbol += StringTable.LookupString(130638743);
        }
        querySymbol = querySymbol.Replace(StringTable.LookupString(130638743), StringTable.LookupString(130639377));
        url = url.Replace(StringTable.LookupString(130639387), startText);
        url = url.Replace(StringTable.LookupString(130639370), endText);
        url = url.Replace(StringTable.LookupString(130639419), querySymbol);
        try
        {
            string response = WebDownloader.DownloadString(url);
            // Splitting on both CR and LF with empty entries removed accepts either line ending
            // and drops blank lines.
            string[] lines = response.Split(new char[] { '\r', '\n' },
                StringSplitOptions.RemoveEmptyEntries);
            for (int lineIndex = 1; lineIndex < lines.Length; lineIndex++)
            {
                string[] fields = lines[lineIndex].Split(new char[] { ',' });
                // Fields 0 to 4 are the date, low, open, high and close; any further fields are
                // ignored.
                string dateText = fields[0], lowText = fields[1], openText = fields[2],
                    highText = fields[3], closeText = fields[4];
                int day, month, year = 0;
                float low = 0, open = 0, high = 0, close = 0;
                int volume = 0;
                // The date is lowercased and its dashes turned into spaces, so TryParseFullDate
                // receives the day, month and year separated by spaces.
                dateText = dateText.ToLower();
                dateText = dateText.Replace('-', ' ');
                if (!TryParseFullDate(dateText, out year, out month, out day))
                {
                    Logger.WriteMessage(LogLevel.Warning, "Error in Data Format. String Value {0}", dateText);
                    continue;
                }
                if (!float.TryParse(lowText, out low))
                {
                    Logger.WriteMessage(LogLevel.Warning,
                        StringTable.LookupString(130637870), lowText);
                    continue;
                }
                if (!float.TryParse(openText, out open))
                {
                    Logger.WriteMessage(LogLevel.Warning,
                        StringTable.LookupString(130638325), openText);
                    continue;
                }
                if (!float.TryParse(highText, out high))
                {
                    Logger.WriteMessage(LogLevel.Warning,
                        StringTable.LookupString(130638224), highText);
                    continue;
                }
                if (!float.TryParse(closeText, out close))
                {
                    Logger.WriteMessage(LogLevel.Warning,
                        StringTable.LookupString(130637824), closeText);
                    continue;
                }
                // This DateTime is inside the outer try, so an impossible date ends the whole
                // parse instead of skipping one line.
                DateTime recordDate = new DateTime(year, month, day);
                DataRecord record = new DataRecord();
                record.SetSymbol(symbol);
                record.SetName(symbol);
                record.SetClose(close);
                record.SetOpen(open);
                record.SetHigh(high);
                record.SetLow(low);
                record.SetVolume(volume);
                record.SetTimestamp(recordDate);
                records.Add(record);
            }
        }
        catch (Exception exception)
        {
            // Download and parse failures are only logged, and the caller receives the list built
            // so far, which is never null.
            Logger.LogException(exception);
        }
        return records;
    }
}
