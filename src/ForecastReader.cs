/*
 * Downloads a trace file for one symbol and server into a temporary file and parses it into a list
 * of HistoryRecord values. The arguments are checked and normalized first, and a request URL is
 * built from them. SessionManager then writes the response to disk, which is read line by line:
 * the first seven non-empty lines are header fields, and each later line is treated as a data row.
 * A row's time comes from a base date, the header's start minute, and the row's step. Invalid
 * arguments throw before any download; later errors are logged and the list built so far is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal sealed class ForecastReader
{
    /// <summary>
    /// The code treats period as seconds: it must be at least 60 and a multiple of 60, and step *
    /// period / 60 later gives minutes.
    /// </summary>
    public static List<HistoryRecord> FetchForecasts(string symbolId, string server, uint period, int hours)
    {
        Logger.WriteMessage(LogLevel.Info, "Requesting MapFile Data from Server", new object[0]);
        string isid = symbolId;
        // Read up front; the two bounds of its settings decide which records are kept.
        MarketSessionFilter platInfo = SettingsCache.GetExchangeFilter(symbolId);
        // Current time in milliseconds, sent with the request.
        long currentUnixTime = TimeHelper.UnixTimeMilliseconds();
        // Only null or empty values are rejected. Both argument checks throw before the temporary
        // file exists, so the caller gets the exception rather than an empty list.
        if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(isid))
        {
            throw new Exception("Server Name or Invalid32PlusID value are null or invalid");
        }
        // Example: 90 fails the multiple-of-60 test and 30 fails the minimum, while 300 passes.
        if ((period < 60) || ((period % 60) != 0))
        {
            throw new Exception("Update period value doesn't equal a readable number of minutes" + period.ToString());
        }
        // Zero, negative values and values above 15 all become 15; for example, 24 becomes 15.
        if ((hours <= 0) || (hours > 15))
        {
            hours = 15;
        }
        string serverName = server;
        // Known aliases are matched ignoring case and rewritten to fixed names before the
        // exclusion check.
        if (string.Compare(serverName, "uk_gun", true) == 0)
        {
            serverName = "uk_arb_gun";
        }
        if ((string.Compare(serverName, "us_west", true) == 0) || (string.Compare(serverName, "us_wst", true) == 0))
        {
            serverName = "us_west_main";
        }
        // Replace is case-sensitive, so only this exact uppercase marker is swapped.
        serverName = serverName.Replace("_PRE_V_", "_PRIV_");
        // Both the name as passed and the rewritten name are checked, and a hit on either adds the
        // prefix. Example: an excluded us_wst gives 0_PRIVATE_us_west_main.
        if (ExclusionFilter.IsExcluded(symbolId, server) || ExclusionFilter.IsExcluded(symbolId, serverName))
        {
            serverName = "0_PRIVATE_" + serverName;
        }
        // On a table match, only the id sent in the request changes; records still store symbolId.
        string upperId = symbolId.ToUpper();
        if (upperId != null && upperId == StringTable.LookupString(130620606))
        {
            isid = StringTable.LookupString(130654492);
        }
        string url =
            "http://data.example/trace/edit_trace_parms.php?it=limits2&server=NAME&island=ISID&RESULTfile=UPDATEPERIOD&LASTTIME=UPDATEHOURS&datetime_flag=UNIXTIME".Replace
                ("NAME", serverName);
        // Each Replace rewrites every occurrence of its token, and the tokens are replaced in the
        // order shown.
        url = url.Replace("ISID", isid);
        url = url.Replace("UPDATEPERIOD", period.ToString());
        url = url.Replace("UPDATEHOURS", hours.ToString());
        url = url.Replace("UNIXTIME", currentUnixTime.ToString());
        SessionManager session = SessionManager.GetInstance();
        // GetTempFileName creates an empty file on disk. The finally block tries to remove it
        // whatever happens during download or parsing.
        string filePath = Path.GetTempFileName();
        var list = new List<HistoryRecord>();
        try
        {
            // The response body is written to filePath. An exception here skips parsing entirely
            // and returns an empty list.
            session.DownloadPage(url, "", filePath);
            FileStream stream = null;
            StreamReader reader = null;
            // Base date for row timestamps, starting at 1 January 2000, until an epoch row
            // replaces it. Only its date part is used.
            var minimumTimestampDate = new DateTime(0x7d0, 1, 1);
            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            reader = new StreamReader(stream);
            string line = null;
            string[] parts = null;
            // These header values are 0 until their lines are read. A line whose value fails to
            // parse also stores 0, because TryParse writes 0 on failure.
            int traceStart = 0;
            int traceEnd = 0;
            int traceCount = 0;
            string[] headers = null;
            // Added to each epoch base. It keeps 330 only if no header line reaches position 6; a
            // line there that fails to parse sets it to 0.
            int offsetMinutes = 330;
            // Count of non-empty lines seen so far. Values 0 to 6 select header handling, and
            // anything higher selects data handling.
            int position = 0;
            // Becomes true the first time a step is clamped and never resets. From then on, rows
            // with equal timestamps are merged.
            bool adjusted = false;
            // Row counter within the current epoch block. An epoch row sets it to -1, so that
            // row's ISLAND column brings it back to 0.
            int rowIndex = 0;
            while ((line = reader.ReadLine()) != null)
            {
                // Lines are uppercased before any match, so the header names in the file compare
                // against the uppercase keys regardless of their case.
                line = line.Trim();
                line = line.ToUpper();
                if (line.Length != 0)
                {
                    int currentPosition = position;
                    switch (currentPosition)
                    {
                        case 0:
                        {
                            // The result of Substring is unused. A first line shorter than 11
                            // characters throws, which ends parsing through the catch.
                            line.Substring(11);
                            break;
                        }
                        case 1:
                        {
                            parts = line.Split(new[] {'='});
                            if (int.TryParse(parts[1], out traceStart))
                                break;
                            break;
                        }
                        case 2:
                        {
                            parts = line.Split(new[] {'='});
                            if (int.TryParse(parts[1], out traceEnd))
                                break;
                            break;
                        }
                        case 3:
                        {
                            parts = line.Split(new[] {'='});
                            if (int.TryParse(parts[1], out traceCount))
                                break;
                            break;
                        }
                        case 4:
                        {
                            parts = line.Split(new[] {'='});
                            // Column names for data rows, in file order; the data loop reads row
                            // field i under name i.
                            headers = parts[1].Split(new[] {','});
                            break;
                        }
                        case 6:
                        {
                            parts = line.Split(new[] {'='});
                            if (int.TryParse(parts[1], out offsetMinutes))
                                break;
                            break;
                        }
                        case 5:

                            // The header line at position 5 is skipped.
                            break;

                        default:
                            // Data rows must have exactly six comma-separated fields. Other rows
                            // are logged and produce no record.
                            parts = line.Split(new[] {','});
                            if (parts.Length != 6)
                            {
                                Logger.WriteMessage(LogLevel.Warning, "The line {0} was less than 6 parameters in length", new object[] {line});
                            }
                            else
                            {
                                // A leading '-' marks an epoch row: the rest of the first field is
                                // Unix seconds, and the base becomes 1970-01-01 plus those seconds
                                // plus offsetMinutes. Example: 86400 with offset 330 gives 2
                                // January 1970 05:30, of which only the date is used later. The
                                // row is then processed as data too.
                                if (parts[0].StartsWith("-"))
                                {
                                    string epochText = parts[0].Substring(1);
                                    epochText = epochText.Trim();
                                    long epochSeconds = 0L;
                                    if (!long.TryParse(epochText, out epochSeconds))
                                    {
                                        Logger.WriteMessage(LogLevel.Warning, "Failed to convert {0} into an integer", new object[] {epochText});
                                        // An unparsable epoch abandons this row without a record.
                                        // The line still counts toward position.
                                        break;
                                    }
                                    minimumTimestampDate = new DateTime(0x7b2, 1, 1);
                                    minimumTimestampDate = minimumTimestampDate.AddSeconds(epochSeconds);
                                    minimumTimestampDate = minimumTimestampDate.AddMinutes(offsetMinutes);
                                    rowIndex = -1;
                                }
                                // Values reset for each row, so a column missing from the header
                                // leaves its value at 0.
                                int stepIndex = 0;
                                float angValue = 0f;
                                float zenithValue = 0f;
                                float timeValue = 0f;
                                float canValue = 0f;
                                float presValue = 0f;
                                // Each header position decides which variable receives parts[i],
                                // and unknown names are skipped. This throws if no position-4 line
                                // was read, since headers is then null. It also throws if the
                                // header lists more than six names, because parts has exactly six.
                                for (int i = 0; i < headers.Length; i++)
                                {
                                    string header;
                                    if ((header = headers[i]) != null)
                                    {
                                        // The name-to-column table lives in SymbolCodeTables and
                                        // is built only when it is null; later calls reuse
                                        // whatever it holds.
                                        if (SymbolCodeTables.MetalCodes == null)
                                        {
                                            var dictionary1 = new Dictionary<string, int>(6)
                                            {
                                                {"ISLAND", 0},
                                                {"ANG", 1},
                                                {"CAN", 2},
                                                {"TIME", 3},
                                                {"ZENITH", 4},
                                                {"PRES", 5}
                                            };
                                            SymbolCodeTables.MetalCodes = dictionary1;
                                        }
                                        int column;
                                        if (!SymbolCodeTables.MetalCodes.TryGetValue(header, out column))
                                        {
                                            continue;
                                        }
                                        switch (column)
                                        {
                                            // The ISLAND field is parsed only as a check; the step
                                            // actually used is the incremented rowIndex. For
                                            // example, the epoch row gets step 0 and the next row
                                            // step 1. A failed parse is logged and parsing carries
                                            // on.
                                            case 0:
                                                if (!int.TryParse(parts[i], out stepIndex))
                                                {
                                                    Logger.WriteMessage(LogLevel.Error,
                                                        "Unexpected value within line cannot be interpreted. Will Exit.",
                                                        new object[0]);
                                                }
                                                rowIndex++;
                                                stepIndex = rowIndex;
                                                continue;

                                            case 1:
                                                // Floats use the invariant culture, so '.' is the
                                                // decimal separator whatever the machine locale. A
                                                // failed parse is logged and leaves the value at 0.
                                                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out angValue))
                                                {
                                                    Logger.WriteMessage(LogLevel.Error,
                                                        "Unexpected value within line cannot be interpreted. Will Exit.",
                                                        new object[0]);
                                                }
                                                continue;

                                            case 2:
                                                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out canValue))
                                                {
                                                    Logger.WriteMessage(LogLevel.Error,
                                                        "Unexpected value within line cannot be interpreted. Will Exit.",
                                                        new object[0]);
                                                }
                                                continue;

                                            case 3:
                                                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out timeValue))
                                                {
                                                    Logger.WriteMessage(LogLevel.Error,
                                                        "Unexpected value within line cannot be interpreted. Will Exit.",
                                                        new object[0]);
                                                }
                                                continue;

                                            case 4:
                                                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out zenithValue))
                                                {
                                                    Logger.WriteMessage(LogLevel.Error,
                                                        "Unexpected value within line cannot be interpreted. Will Exit.",
                                                        new object[0]);
                                                }
                                                continue;

                                            case 5:

                                                // PRES breaks out of the switch to be parsed below;
                                                // every other case moves straight to the next
                                                // column.
                                                break;

                                            default:
                                                continue;
                                        }
                                        if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out presValue))
                                        {
                                            Logger.WriteMessage(LogLevel.Error,
                                                "Unexpected value within line cannot be interpreted. Will Exit.",
                                                new object[0]);
                                        }
                                    }
                                }
                                // If step * period / 60 minutes passes the trace span, that offset
                                // is pinned to the span. Example: period 300, start 0, end 60: step
                                // 13 gives 65 > 60, so it becomes 60. Once set, adjusted stays
                                // true for the rest of the file.
                                long stepMinutes = (stepIndex * period) / 0x3cL;
                                if (stepMinutes > (traceEnd - traceStart))
                                {
                                    Logger.WriteMessage(LogLevel.Warning,
                                        "Adjusting update time to not exceed last trace time during processing",
                                        new object[0]);
                                    stepMinutes = traceEnd - traceStart;
                                    adjusted = true;
                                }
                                // Only the date of minimumTimestampDate is kept; the time of day
                                // is traceStart + stepMinutes minutes after midnight. Example: start
                                // 360, step 0 gives 06:00.
                                var timestamp = new DateTime(minimumTimestampDate.Year, minimumTimestampDate.Month,
                                    minimumTimestampDate.Day, 0, 0, 0);
                                timestamp = timestamp.AddSeconds((traceStart + stepMinutes) * 60);
                                var mapData = new HistoryRecord();
                                bool isNew = true;
                                // Merging happens only once adjusted is set: if the new timestamp
                                // equals the last stored record to the second, that record is
                                // reused. Example: two rows both clamped to the end of the span
                                // share one record whose volume is the sum of their PRES values.
                                if ((adjusted && (list[list.Count - 1].GetYear() == timestamp.Year)) &&
                                    ((list[list.Count - 1].GetMonth() == timestamp.Month) &&
                                     ((list[list.Count - 1].GetDay() == timestamp.Day) &&
                                      ((list[list.Count - 1].GetHour() == timestamp.Hour) &&
                                       ((list[list.Count - 1].GetMinute() == timestamp.Minute) &&
                                        (list[list.Count - 1].GetSecond() == timestamp.Second))))))
                                {
                                    // The reused record is updated in place: its other fields take
                                    // this row's values, and only volume accumulates. Because
                                    // isNew is false, it is not added again.
                                    mapData = list[list.Count - 1];
                                    presValue += mapData.GetVolume();
                                    isNew = false;
                                }
                                else
                                {
                                    mapData = new HistoryRecord();
                                    isNew = true;
                                }
                                // Columns map onto record fields as ANG to close, CAN to high,
                                // TIME to low, ZENITH to open and PRES to volume. Average,
                                // sequence and millisecond are zero, and the token holds period.
                                mapData.SetName(server);
                                mapData.SetSymbol(symbolId);
                                mapData.SetClose(angValue);
                                mapData.SetDay((byte) timestamp.Day);
                                mapData.SetHigh(canValue);
                                mapData.SetHour((byte) timestamp.Hour);
                                mapData.SetLow(timeValue);
                                mapData.SetSequence((ushort) 0);
                                mapData.SetMillisecond((ushort) 0);
                                mapData.SetMinute((byte) timestamp.Minute);
                                mapData.SetMonth((byte) timestamp.Month);
                                mapData.SetAverage(0f);
                                mapData.SetOpen(zenithValue);
                                mapData.SetSecond((byte) timestamp.Second);
                                mapData.SetVolume(presValue);
                                mapData.SetYear((ushort) timestamp.Year);
                                mapData.SetToken(period);
                                // A record is kept only if it is new and its minute of day lies
                                // within the inclusive window of the filter's two bounds. Example:
                                // a window of 360 to 1080 keeps 06:00 (360) and drops 18:01
                                // (1081).
                                int minuteOfDay = timestamp.Minute + (timestamp.Hour * 60);
                                if (isNew && ((minuteOfDay >= platInfo.GetSettings().FirstValue()) && (minuteOfDay <= platInfo.GetSettings().SecondValue())))
                                {
                                    list.Add(mapData);
                                }
                                else
                                {
                                    // Merged rows also reach this log line, even though they have
                                    // already updated the last record.
                                    Logger.WriteMessage(LogLevel.Error,
                                        "Trace data contains values outside of the platforms collection time window or duplicate time entries. Image generation will be effected.",
                                        new object[0]);
                                }
                            }
                            break;
                    }
                    // Only non-empty lines are counted, so blank lines do not shift header
                    // positions.
                    position++;
                }
            }
            // Closing here releases the file before the finally block deletes it.
            reader.Close();
            stream.Dispose();
            reader = null;
            stream = null;
        }
        catch (Exception exception)
        {
            // Download and parse exceptions are logged as warnings, and the records collected up
            // to that point are returned.
            Logger.WriteMessage(LogLevel.Warning, "Exception within getMapFileDataFromServer() - {0}- {1}",
                new object[] {exception.Message, exception.StackTrace});
        }
        finally
        {
            try
            {
                // Runs whether or not parsing succeeded. A failed delete is logged rather than
                // thrown.
                File.Delete(filePath);
            }
            catch (Exception exception2)
            {
                Logger.LogExceptionWithMessage("Exception while trying to remove temporary welcome html file", exception2);
            }
        }
        return list;
    }
}
