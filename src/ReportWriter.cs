/*
 * Builds a feed file for a named list and hands it to ProcessLauncher.RunScriptFile. The list's
 * symbols are sent to a download request in batches of up to 50, and each returned line is split
 * into fields, matched back to a list symbol and rewritten into a temp file. Rows scraped from a
 * second downloaded page by LoadExtraLines are appended after them. FindSymbol maps a returned
 * name back to the symbol as spelled in the list. WriteReport and LoadExtraLines fill the same
 * seven-slot format string, so every line in the file has one layout. Progress and rejected input
 * go to Logger and, for some messages, to the host's console log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class ReportWriter
{
    /// <summary>
    /// Receives console-log messages through HandleFeedCommand, including raw lines that could not
    /// be used and the final counts.
    /// </summary>
    private IWatchlistHost host;

    internal ReportWriter(IWatchlistHost host)
    {
        this.host = host;
    }

    /// <summary>
    /// The temp file opened here is deleted at the end on both paths. When the list is empty, the
    /// writer is only disposed and nothing is handed on.
    /// </summary>
    internal void WriteReport(string listName, DateTime reportDate)
    {
        List<string> symbols = ProcessLauncher.GetStringItems(listName);
        string tempFileName = Path.GetTempFileName();
        StreamWriter writer = new StreamWriter(tempFileName);
        int writtenCount = 0;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641317), new object[0]);
        // Drops the time of day so that LoadExtraLines formats the calendar date alone.
        reportDate = new DateTime(reportDate.Year, reportDate.Month, reportDate.Day);
        if (symbols == null || symbols.Count == 0)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641078), new object[0]);
        }
        else
        {
            // batchCount counts symbols in the current request, index counts all symbols consumed
            // so far, and symbolQuery accumulates the request text for the current batch.
            int batchCount = 0;
            int index = 0;
            string symbolQuery = null;
            while (index < symbols.Count)
            {
                string symbol = symbols[index];
                // Each symbol is cut to at most 9 characters and has one substring replaced before
                // it joins the query. The list itself keeps the full symbol, which FindSymbol
                // later returns.
                if (symbol.Length > 9)
                {
                    symbol = symbol.Substring(0, 9);
                }
                symbol = symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
                // The first symbol in a batch gets only the trailing suffix; later ones also get a
                // separator in front, so the separator appears only between entries.
                if (symbolQuery == null)
                {
                    symbolQuery = symbol + StringTable.LookupString(130631069);
                }
                else
                {
                    symbolQuery = symbolQuery + StringTable.LookupString(130640332) + symbol + StringTable.LookupString(130631069);
                }
                batchCount++;
                index++;
                // A request is sent after every 50th symbol and after the last one. With 120
                // symbols, requests go out when index reaches 50, 100 and 120, and the last batch
                // holds 20.
                if (batchCount >= 50 || index >= symbols.Count)
                {
                    batchCount = 0;
                    string requestUrl = StringTable.LookupString(130640984);
                    string downloadFile = Path.GetTempFileName();
                    LoginService session = LoginService.AcquireSession(false);
                    // The batch text is placed into the URL template, then symbolQuery is reset to
                    // null so the next batch starts fresh at the first-symbol branch.
                    requestUrl = requestUrl.Replace(StringTable.LookupString(130640948), symbolQuery);
                    symbolQuery = null;
                    // Each batch downloads into its own temp file, which is read line by line
                    // below and deleted once the reader is disposed.
                    session.DownloadPage(requestUrl, StringTable.LookupString(130640935), downloadFile);
                    StreamReader reader = null;
                    try
                    {
                        reader = new StreamReader(downloadFile);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // This try is per line, so one malformed line is logged and skipped
                            // while the rest of the download is still read.
                            try
                            {
                                line = line.Trim();
                                Logger.WriteMessage(LogLevel.Info, line, new object[0]);
                                string[] fields = line.Split(StringTable.LookupString(130629322).ToCharArray());
                                // Lines with fewer than 6 fields are not parsed; the raw line goes
                                // to the host's console log with a prefix.
                                if (fields == null || fields.Length < 6)
                                {
                                    this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130631047) + line);
                                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641348), new object[0]);
                                }
                                else
                                {
                                    string name = fields[0].Trim();
                                    string column1 = fields[1].Trim();
                                    string dateText = fields[2].Trim();
                                    string column3 = fields[3].Trim();
                                    string rangeText = fields[4].Trim();
                                    string column5 = fields[5].Trim();
                                    name = DateHelper.TrimQuotes(name);
                                    dateText = DateHelper.TrimQuotes(dateText);
                                    rangeText = DateHelper.TrimQuotes(rangeText);
                                    // The fifth field is expected to hold two parts joined by '-'.
                                    // If it has no '-', reading rangeParts[1] throws and the line
                                    // ends in the per-line catch.
                                    string[] rangeParts = rangeText.Split(new char[]
                                    {
                                        '-'
                                    });
                                    string rangeStart = rangeParts[0].Trim();
                                    string rangeEnd = rangeParts[1].Trim();
                                    // The last three characters of the returned name are dropped
                                    // before it is matched as a prefix against the list.
                                    name = name.Substring(0, name.Length - 3);
                                    // The search starts 50 places before the current index, which
                                    // is at or before the first symbol of the batch just sent. For
                                    // the final batch of 20 in a 120-symbol list it starts at 70,
                                    // not 100, so earlier symbols can also match.
                                    name = this.FindSymbol(symbols, name, Math.Max(0, index - 50));
                                    if (name == null)
                                    {
                                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130631078), new object[0]);
                                    }
                                    else
                                    {
                                        // The date field is read as month/day/year split on '/'. A
                                        // non-numeric part is rejected with its own log message.
                                        string[] dateParts = dateText.Split(new char[]
                                        {
                                            '/'
                                        });
                                        string monthText = dateParts[0];
                                        string dayText = dateParts[1];
                                        string yearText = dateParts[2];
                                        int month = 0;
                                        int day = 0;
                                        int year = 0;
                                        if (!int.TryParse(monthText, out month))
                                        {
                                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130631005), new object[0]);
                                        }
                                        else if (!int.TryParse(dayText, out day))
                                        {
                                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130631031), new object[0]);
                                        }
                                        else if (!int.TryParse(yearText, out year))
                                        {
                                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130631023), new object[0]);
                                        }
                                        else
                                        {
                                            // The DateTime constructor throws for out-of-range
                                            // values such as month 13 or day 31 in a 30-day month.
                                            // The per-line catch then drops the line, so only real
                                            // calendar dates get written.
                                            DateTime validatedDate = new DateTime(year, month, day);
                                            string format = StringTable.LookupString(130641380);
                                            // rangeEnd fills slot 3 and rangeStart fills slot 4,
                                            // so the two range parts are written in reverse order
                                            // of how they appear in the field.
                                            object[] args = new object[]
                                            {
                                                name,
                                                dateText,
                                                column3,
                                                rangeEnd,
                                                rangeStart,
                                                column1,
                                                column5
                                            };
                                            string outputLine = string.Format(format, args);
                                            writer.WriteLine(outputLine);
                                            writtenCount++;
                                            Logger.WriteMessage(LogLevel.Info, outputLine, new object[0]);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630918) + line);
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641286), new object[0]);
                                Logger.LogExceptionWithMessage(StringTable.LookupString(130641317), ex);
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630918));
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641286), new object[0]);
                        Logger.LogExceptionWithMessage(StringTable.LookupString(130641317), ex2);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Dispose();
                            reader = null;
                        }
                    }
                    if (File.Exists(downloadFile))
                    {
                        File.Delete(downloadFile);
                    }
                }
            }
            // The appended rows come after every batch line and are not counted in writtenCount.
            List<string> extraLines = this.LoadExtraLines(reportDate);
            foreach (string extraLine in extraLines)
            {
                writer.WriteLine(extraLine);
            }
            // Reports the number of batch lines written and the number of appended rows separately
            // through the host.
            this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630948) + writtenCount.ToString() + StringTable.LookupString(130631373) + extraLines.Count.ToString());
            writer.Flush();
            // The writer is closed and nulled before RunScriptFile so the file is complete when
            // handed over, and so the check below does not dispose it twice.
            writer.Dispose();
            writer = null;
            ProcessLauncher.RunScriptFile(listName, tempFileName, ExportMode.Feed);
        }
        if (writer != null)
        {
            writer.Dispose();
        }
        if (File.Exists(tempFileName))
        {
            File.Delete(tempFileName);
        }
    }

    /// <summary>
    /// Downloads a page, isolates one region of it and turns its table rows into feed lines for
    /// profiles known to ExchangeRegistry. Returns an empty list when the download does not
    /// succeed.
    /// </summary>
    private List<string> LoadExtraLines(DateTime date)
    {
        string dateText = DateHelper.FormatDate(date);
        string sourceUrl = StringTable.LookupString(130631392);
        List<string> result = new List<string>();
        List<ProfileNames> profiles = ExchangeRegistry.LoadFeedItems(StringTable.LookupString(130629612));
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130631332), new object[0]);
        string tempFileName = Path.GetTempFileName();
        if (WebDownloader.DownloadFile(sourceUrl, tempFileName, 3))
        {
            StreamReader reader = File.OpenText(tempFileName);
            try
            {
                string section = null;
                string content = reader.ReadToEnd();
                int position = 0;
                section = content;
                // Narrows the content four times by cutting it at the position FindTag returns for
                // the same tag, then cuts off everything from the next position found. The
                // remaining text is the region whose rows are read below.
                for (int i = 0; i < 4; i++)
                {
                    position = TextScanner.FindTag(StringTable.LookupString(130641161), section);
                    section = section.Substring(position, section.Length - position);
                }
                position = TextScanner.FindTag(StringTable.LookupString(130641161), section, 0);
                section = section.Substring(0, position);
                content = section;
                int rowCount = 0;
                // Each pass finds the next row tag, cuts the row up to the position FindTagEnd
                // returns, and continues with the text after it. The loop ends when FindTag
                // returns -1.
                while (true)
                {
                    string row = null;
                    position = TextScanner.FindTag(StringTable.LookupString(130641213), content);
                    if (position == -1)
                    {
                        break;
                    }
                    section = content;
                    section = section.Substring(position, section.Length - position);
                    content = section;
                    position = TextScanner.FindTagEnd(StringTable.LookupString(130641213), content);
                    row = content.Substring(0, position);
                    content = content.Substring(position, content.Length - position);
                    rowCount++;
                    // The first row found is skipped; every later row is parsed into cells.
                    if (rowCount != 1)
                    {
                        try
                        {
                            int cellCount = 0;
                            string name = null;
                            string value1 = null;
                            string value2 = null;
                            string value3 = null;
                            string value4 = null;
                            string suffix = StringTable.LookupString(130641188);
                            while (true)
                            {
                                position = TextScanner.FindTag(StringTable.LookupString(130641196), row);
                                if (position == -1)
                                {
                                    break;
                                }
                                string remaining = row;
                                remaining = remaining.Substring(position, remaining.Length - position);
                                row = remaining;
                                position = TextScanner.FindTagEnd(StringTable.LookupString(130641196), row);
                                string cell = row.Substring(0, position);
                                cell = TextScanner.StripTags(cell);
                                row = row.Substring(position, row.Length - position);
                                cellCount++;
                                int cellIndex = cellCount;
                                // Only cell 1 (the name) and cells 4 to 7 are kept; cells 2, 3 and
                                // any beyond 7 are ignored. A row with fewer than 7 cells leaves a
                                // value null and is dropped by the check below.
                                switch (cellIndex)
                                {
                                    case 1:
                                        name = cell.Trim();
                                        break;
                                    case 4:
                                        value1 = cell.Trim();
                                        break;
                                    case 5:
                                        value2 = cell.Trim();
                                        break;
                                    case 6:
                                        value3 = cell.Trim();
                                        break;
                                    case 7:
                                        value4 = cell.Trim();
                                        break;
                                }
                            }
                            if (value1 != null && value2 != null && value3 != null && value4 != null)
                            {
                                // The name is compared to each profile's primary name ignoring
                                // case. The first match supplies the written spelling, and a row
                                // with no matching profile adds nothing.
                                foreach (ProfileNames profile in profiles)
                                {
                                    if (string.Compare(profile.GetPrimaryName(), name, true) == 0)
                                    {
                                        name = profile.GetPrimaryName();
                                        string format = StringTable.LookupString(130641380);
                                        object[] args = new object[]
                                        {
                                            name,
                                            dateText,
                                            value1,
                                            value2,
                                            value3,
                                            value4,
                                            suffix
                                        };
                                        string line = string.Format(format, args);
                                        result.Add(line);
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130631259), new object[]
                            {
                                ex.Message,
                                ex.StackTrace
                            });
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130631259), new object[]
                {
                    ex2.Message,
                    ex2.StackTrace
                });
            }
            finally
            {
                // Runs on both the success and the failure path, so the downloaded temp file is
                // always deleted once it has been opened.
                reader.Close();
                reader.Dispose();
                File.Delete(tempFileName);
            }
        }
        return result;
    }

    /// <summary>
    /// Compares in upper case and returns the list entry in its original casing, giving the first
    /// entry at or after startIndex that starts with the prefix, or null. For example, prefix "ab"
    /// with entries ["XY", "Abc"] returns "Abc".
    /// </summary>
    private string FindSymbol(List<string> symbols, string prefix, int startIndex)
    {
        string result = null;
        prefix = prefix.ToUpper();
        for (int i = startIndex; i < symbols.Count; i++)
        {
            string candidate = symbols[i];
            string upperCandidate = candidate.ToUpper();
            if (upperCandidate.StartsWith(prefix))
            {
                result = candidate;
                break;
            }
        }
        return result;
    }
}
