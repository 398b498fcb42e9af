/*
 * Builds daily price records from downloaded per-day archives and exports a date range of them.
 * DownloadFile performs every HTTP fetch and keeps a cookie collection shared across calls.
 * EnsureSession seeds that collection once per instance, before DownloadDayArchive fetches a day's
 * page and then its archive into a temp file. LoadDayRecords and LoadDayRecordsBinary extract that
 * archive into a temp folder and read comma-separated text files or fixed-layout binary tables.
 * They keep rows whose symbol starts with one of two prefixes and whose prices and volume are
 * positive, then remove the temporary files. ExportRange calls LoadDayRecords for each day, writes
 * the records as text lines to a temp file and hands that file to one of three writers chosen by
 * the configuration's scope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Xsl;

using System.IO;
using System.Net;
using System.Net.Mail;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

using System.Runtime.InteropServices;

/// <summary>
/// Cookies gathered by any download are sent on every later download made by the same instance, so
/// one instance carries a single session across all the days it loads.
/// </summary>
internal sealed class FeedImporter
{
    /// <summary>
    /// Fixed 32-byte header at the start of each binary table, read with single-byte packing.
    /// RecordCount sits at byte 4, DataOffset at byte 8 and RecordLength at byte 10; the other
    /// members only keep those offsets in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct BinaryHeader
    {
        public byte Reserved1;
        public byte Reserved2;
        public byte Reserved3;
        public byte Reserved4;
        /// <summary>
        /// Upper bound for the record loop; fewer records are read if the file ends early.
        /// </summary>
        public int RecordCount;
        /// <summary>
        /// Byte position where records begin; the reader seeks here once the field descriptors are
        /// read.
        /// </summary>
        public short DataOffset;
        /// <summary>
        /// Size of each record in bytes, including the leading flag byte that is read before the
        /// fields.
        /// </summary>
        public short RecordLength;
        public short Reserved5;
        public byte Reserved6;
        public byte Reserved7;
        public int Reserved8;
        public long Reserved9;
        public byte Reserved10;
        public byte Reserved11;
        public short Reserved12;
    }

    /// <summary>
    /// One 32-byte field descriptor: 11 name bytes, a one-byte type (char marshals as one byte
    /// under the default ANSI character set), then address, length, decimals and reserved bytes.
    /// Descriptors follow the header back to back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct BinaryField
    {
        /// <summary>
        /// Marshalled as an ANSI string of up to 11 bytes that ends at the first zero byte, so zero
        /// padding does not appear in the name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string FieldName;
        public char FieldType;

        public int FieldAddress;
        /// <summary>
        /// Number of bytes this field takes in each record; the record loop reads exactly this many
        /// per field, in descriptor order.
        /// </summary>
        public byte FieldLength;
        public byte FieldDecimals;

        public short FieldWorkArea;
        public byte FieldIndexFlag;
        public short FieldReserved1;
        public byte FieldReserved2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] FieldReserved3;
        public byte FieldReserved4;
    }


    /// <summary>
    /// Receives console-log events for progress and errors from every method here.
    /// </summary>
    private IWatchlistHost _host;
    /// <summary>
    /// Shared by all requests from this instance; DownloadFile adds cookies with new names and
    /// sends the whole set each time.
    /// </summary>
    private System.Net.CookieCollection _cookies = new System.Net.CookieCollection();
    /// <summary>
    /// Set by EnsureSession so its warm-up requests run only once per instance.
    /// </summary>
    private bool _sessionStarted = false;
    internal FeedImporter(IWatchlistHost host)
    {
        _host = host;
    }


    /// <summary>
    /// Exports every day from startDate up to but not including endDate. Each day's records from
    /// LoadDayRecords become one formatted line in a temp file, which then goes to the writer
    /// matching config's scope. Days without records are skipped, not retried.
    /// </summary>
    internal void ExportRange(DateTime startDate, DateTime endDate, string target, ConfigEntry2 config)
    {
        string tempFile = Path.GetTempFileName();
        ProcessLauncher launcher = new ProcessLauncher();
        // Looked up at the start but only used by the third export branch.
        string formatKey = StringTable.LookupString(130619053);



        if (config == null)
            return;

        _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643432));

        // Lines for the whole range go into this one file, which is closed before any writer reads
        // it below.
        StreamWriter writer = new StreamWriter(tempFile);

        while (startDate < endDate)
        {

            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130641915) + startDate.ToShortDateString());

            List<DataRecord> records = LoadDayRecords(startDate);

            // A day with no records only advances the date. The weekday test runs on the advanced
            // date, so a gap on a Friday moves to Saturday and logs nothing, while a gap on a
            // Sunday logs a warning naming Monday.
            if (records == null || records.Count == 0)
            {
                startDate = startDate.AddDays(1);

                if (startDate.DayOfWeek != DayOfWeek.Saturday && startDate.DayOfWeek != DayOfWeek.Sunday)
                {
                    _host.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130643342) + startDate.ToShortDateString());

                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130641581), startDate.ToString());
                }

                continue;
            }

            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130643369) + records.Count.ToString());

            Logger.WriteMessage(LogLevel.Success, StringTable.LookupString(130643313), records.Count);

            // Both branches move forward exactly one calendar day, so weekend days are still
            // fetched and simply give empty lists when nothing is found.
            startDate = startDate.AddDays(1);

            foreach (DataRecord record in records)
            {
                // Nine values fill the looked-up format. The date is built as month, separator,
                // day, separator, year without zero padding, so month 3 and day 7 give 3,
                // separator, 7, separator, then the year. The timestamp is the loaded day at
                // midnight.
                string line = string.Format(StringTable.LookupString(130643226),
                                record.GetSymbol(),
                                record.GetName(),
                                record.GetTimestamp().Month.ToString() + StringTable.LookupString(130615946) + record.GetTimestamp().Day.ToString() + StringTable.LookupString(130615946) + record.GetTimestamp().Year.ToString(), // MM/DD/YYYY //
                                record.GetLow(),
                                record.GetOpen(),
                                record.GetHigh(),
                                record.GetClose(),
                                record.GetVolume(),
                                record.GetDayCount());
                writer.WriteLine(line);
            }
        }

        // Releasing the writer lets the writers below open the temp file.
        writer.Flush();
        writer.Dispose();

        // Scope is compared case-insensitively with three looked-up names. A scope matching none
        // of them exports nothing, and only the temp file is removed.
        if (String.Compare(config.GetScope(), StringTable.LookupString(130624841), true) == 0)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643244));
            ProcessLauncher.RunScriptFile(target, tempFile, ExportMode.datefmt_mdy);

        }
        else if (String.Compare(config.GetScope(), StringTable.LookupString(130621623), true) == 0)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641763));

            // The writer imports the whole temp file into target and is disposed straight after.
            ZenranixWriter2 accessWriter = new ZenranixWriter2(target);
            accessWriter.ImportCsvFile(tempFile);
            accessWriter.Dispose();
        }
        else if (String.Compare(config.GetScope(), StringTable.LookupString(130621863), true) == 0)
        {
            // Passes formatKey from the start of the method together with the temp file.
            ExportWriter.ConvertCsvFile(target, formatKey, tempFile);
        }

        // Removed after every branch, since all writers are done with it by here.
        if (File.Exists(tempFile))
        {
            File.Delete(tempFile);
        }

    }

    /// <summary>
    /// Downloads and parses one day's archive of comma-separated files into records stamped with
    /// that day. Every failure path (download, extraction, missing or empty folder) logs and
    /// returns the list built so far, which may be empty but is never null, and deletes the
    /// temporary files first.
    /// </summary>
    internal List<DataRecord> LoadDayRecords(DateTime date)
    {
        List<DataRecord> records = new List<DataRecord>();

        // GetTempFileName creates a real empty file for each name. The second name only provides a
        // unique path for the extraction folder.
        string zipFile = Path.GetTempFileName();
        string extractDir = Path.GetTempFileName();

        // Drops the time of day so the record timestamps and the download URL use the calendar
        // date alone.
        date = date.Date;

        if (!DownloadDayArchive(date, zipFile))
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130643648), date.ToString());

            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        // unzip into folder //
        try
        {
            // The placeholder file has to go before extraction can reuse its path as a folder.
            if (File.Exists(extractDir)) File.Delete(extractDir);

            ZipExtractor.ExtractArchive(zipFile, extractDir, null, false);
        }
        catch (System.Exception ex)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637976) + date.ToShortDateString());

            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130637976), date);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), ex);

            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        // If extraction finishes without creating the folder, the day counts as failed.
        if (!Directory.Exists(extractDir))
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637891));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637891));
            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        string[] files = Directory.GetFiles(extractDir);

        if (files == null || files.Length == 0)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637928));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637928));

            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        // Each extracted file is parsed on its own, and records from all files go into one list,
        // so a symbol found in two files gives two records.
        foreach (string file in files)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643693) + Path.GetFileName(file));

            int symbolIndex = -1;
            int lowIndex = -1;
            int openIndex = -1;
            int highIndex = -1;
            int closeIndex = -1;
            int volumeIndex = -1;
            int dayCountIndex = -1;

            // The first line names the columns, so column order may differ between files.
            string[] lines = File.ReadAllLines(file);

            if (lines != null && lines.Length > 0)
            {
                string header = lines[0];
                string[] fields = header.Split(new char[] { ',' });

                if (fields != null)
                {
                    for (int column = 0; column < fields.Length; column++)
                    {
                        string columnName = fields[column];

                        if (columnName != null)
                        {
                            // Names are matched exactly against the looked-up names after trimming
                            // and upper-casing; if a name appears twice, the later column wins.
                            columnName = columnName.Trim().ToUpper();

                            if (columnName == StringTable.LookupString(130643615))
                            {
                                symbolIndex = column;
                            }
                            else if (columnName == StringTable.LookupString(130643598))
                            {
                                lowIndex = column;
                            }
                            else if (columnName == StringTable.LookupString(130643641))
                            {
                                openIndex = column;
                            }
                            else if (columnName == StringTable.LookupString(130643624))
                            {
                                highIndex = column;
                            }
                            else if (columnName == StringTable.LookupString(130643544))
                            {
                                closeIndex = column;
                            }
                            else if (columnName == StringTable.LookupString(130643531))
                            {
                                volumeIndex = column;
                            }
                            else if (columnName == StringTable.LookupString(130643578))
                            {
                                dayCountIndex = column;
                            }
                        }
                    }

                    // All seven columns are required; a file missing any of them adds no records
                    // and raises no message.
                    if (symbolIndex >= 0 && lowIndex >= 0 && openIndex >= 0 && highIndex >= 0 && closeIndex >= 0 && volumeIndex >= 0 && dayCountIndex >= 0)
                    {
                        // Any exception while reading rows ends this file's rows but keeps the
                        // records already added, and the loop moves on to the next file.
                        try
                        {

                            // Row 0 is the header. Each later row is split on plain commas with no
                            // quote handling, so every comma starts a new field.
                            for (int row = 1; row < lines.Length; row++)
                            {
                                string line = lines[row];
                                fields = line.Split(new char[] { ',' });

                                if (fields != null)
                                {
                                    // Rows with too few fields for the highest required column,
                                    // such as blank lines, are skipped silently. For example, with
                                    // the day-count column at index 6, a row needs at least 7
                                    // fields.
                                    if (fields.Length < symbolIndex + 1 || fields.Length < lowIndex + 1 || fields.Length < openIndex + 1 || fields.Length < highIndex + 1 || fields.Length < closeIndex + 1 || fields.Length < volumeIndex + 1 || fields.Length < dayCountIndex + 1)
                                    {
                                        continue;
                                    }

                                    string symbolText = fields[symbolIndex];
                                    string lowText = fields[lowIndex];
                                    string openText = fields[openIndex];
                                    string highText = fields[highIndex];
                                    string closeText = fields[closeIndex];
                                    string volumeText = fields[volumeIndex];
                                    string dayCountText = fields[dayCountIndex];

                                    if (symbolText == null || lowText == null || openText == null || highText == null || closeText == null || volumeText == null || dayCountText == null)
                                    {
                                        _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643562));
                                        continue;
                                    }

                                    symbolText = symbolText.Trim();
                                    lowText = lowText.Trim();
                                    openText = openText.Trim();
                                    highText = highText.Trim();
                                    closeText = closeText.Trim();
                                    volumeText = volumeText.Trim();
                                    dayCountText = dayCountText.Trim();

                                    // Only the symbol is upper-cased, before the prefix test; the
                                    // numbers are just trimmed.
                                    symbolText = symbolText.ToUpper();

                                    // Only symbols beginning with one of two looked-up prefixes
                                    // are kept; all others are dropped without a message.
                                    if (symbolText.StartsWith(StringTable.LookupString(130643471)) || symbolText.StartsWith(StringTable.LookupString(130643506)))
                                    {
                                        // The first six characters are removed, and
                                        // ExpiryDateHelper turns the rest into a code using the
                                        // day's date. A null or empty result drops the row.
                                        string code = symbolText.Substring(6);

                                        code = ExpiryDateHelper.FormatExpiryCode(code, date);

                                        if (!String.IsNullOrEmpty(code))
                                        {
                                            float lowValue = 0.0F;
                                            float openValue = 0.0F;
                                            float highValue = 0.0F;
                                            float closeValue = 0.0F;

                                            int volumeValue = 0;
                                            int dayCountValue = 0;

                                            // All six numbers must parse under the current
                                            // culture's number format; any failure drops the row
                                            // silently.
                                            if (float.TryParse(lowText, out lowValue) && float.TryParse(openText, out openValue) && float.TryParse(highText, out highValue) && float.TryParse(closeText, out closeValue)
                                                && int.TryParse(volumeText, out volumeValue) && int.TryParse(dayCountText, out dayCountValue))
                                            {
                                                // A zero or negative close, low, open, high or
                                                // volume logs a warning with the code and drops the
                                                // row. The day count is not checked, so 0 is
                                                // accepted.
                                                if (closeValue <= 0 || lowValue <= 0 || openValue <= 0 || highValue <= 0 || volumeValue <= 0)
                                                {
                                                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130643489), code);
                                                }
                                                else
                                                {
                                                    // The record stores the derived code rather than the
                                                    // raw symbol, and the day's date rather than any
                                                    // value from the row.
                                                    DataRecord record = new DataRecord();

                                                    record.SetSymbol(code);
                                                    record.SetClose(closeValue);	// close //
                                                    record.SetOpen(openValue);
                                                    record.SetHigh(highValue);
                                                    record.SetLow(lowValue);
                                                    record.SetVolume(volumeValue);
                                                    record.SetDayCount(dayCountValue);
                                                    record.SetTimestamp(date);	// date //

                                                    records.Add(record);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }

        // Cleanup runs once all files are read; its own failures are only logged.
        DeleteDayFiles(zipFile, extractDir);
        return records;




    }

    /// <summary>
    /// Same download, extraction, filtering and cleanup as LoadDayRecords, but reads fixed-layout
    /// binary tables: a header, a run of field descriptors, then fixed-length records whose fields
    /// are ASCII text.
    /// </summary>
    internal List<DataRecord> LoadDayRecordsBinary(DateTime date)
    {
        List<DataRecord> records = new List<DataRecord>();

        string zipFile = Path.GetTempFileName();
        string extractDir = Path.GetTempFileName();

        date = date.Date;

        if (!DownloadDayArchive(date, zipFile))
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130643648), date.ToString());

            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        // unzip into folder //
        try
        {
            if (File.Exists(extractDir)) File.Delete(extractDir);

            ZipExtractor.ExtractArchive(zipFile, extractDir, null, false);
        }
        catch (System.Exception ex)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637976) + date.ToShortDateString());

            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130637976), date);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), ex);

            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        if (!Directory.Exists(extractDir))
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637891));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637891));
            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        string[] files = Directory.GetFiles(extractDir);
        if (files == null || files.Length == 0)
        {
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637928));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637928));

            DeleteDayFiles(zipFile, extractDir);
            return records;
        }

        foreach (string file in files)
        {
            BinaryReader reader = null;

            string extension = Path.GetExtension(file);
            // The extension, dot included, is compared case-insensitively with one looked-up
            // value; other files are skipped with a console message.
            if (String.Compare(extension, StringTable.LookupString(130643906), true) != 0)
            {
                _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643959));
                continue;
            }
            reader = new BinaryReader(File.OpenRead(file));

            // Header size comes from the struct layout, 32 bytes; a shorter file is closed and
            // skipped.
            int headerSize = Marshal.SizeOf(typeof(BinaryHeader));
            byte[] buffer = reader.ReadBytes(headerSize);
            if (buffer.Length < headerSize)
            {
                reader.Close();
                continue;
            }
            // Pinning keeps the array's address fixed while PtrToStructure copies the bytes into
            // the struct; the handle is freed at once.
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            BinaryHeader header = (BinaryHeader)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(BinaryHeader));
            handle.Free();

            ArrayList fieldList = new ArrayList();
            int fieldSize = Marshal.SizeOf(typeof(BinaryField));
            bool fieldsComplete = true;
            // Descriptors are read until the next character is 13. At end of stream PeekChar
            // returns -1, so the loop tries one more read, gets a short buffer and marks the list
            // incomplete, and the whole file is skipped.
            while (13 != reader.PeekChar())
            {
                buffer = reader.ReadBytes(fieldSize);
                if (buffer.Length < fieldSize)
                {
                    fieldsComplete = false;
                    break;
                }

                handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                fieldList.Add((BinaryField)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(BinaryField)));
                handle.Free();
            }

            if (!fieldsComplete)
            {
                reader.Close();
                continue;
            }

            try
            {

                // Records start at DataOffset, wherever descriptor reading stopped.
                reader.BaseStream.Seek(header.DataOffset, SeekOrigin.Begin);
                // At most RecordCount records are read; a short read, as in a truncated file, ends
                // the loop early.
                for (int recordIndex = 0; recordIndex < header.RecordCount; recordIndex++)
                {
                    buffer = reader.ReadBytes(header.RecordLength);
                    if (buffer.Length == 0 || buffer.Length < header.RecordLength)
                    {
                        break;
                    }
                    // Parsing from a copy of one record means that reading past its end returns
                    // fewer bytes instead of taking bytes from the next record.
                    BinaryReader recordReader = new BinaryReader(new MemoryStream(buffer));
                    // The first byte is a flag. A record whose first character is 42 ('*') is
                    // skipped; otherwise the fields start at the second byte.
                    if (recordReader.ReadChar() != (char)42)
                    {
                        {
                            string symbolText = null, lowText = null, openText = null, highText = null, closeText = null, volumeText = null, dayCountText = null;
                            for (int fieldIndex = 0; fieldIndex < fieldList.Count; fieldIndex++)
                            {

                                BinaryField field = (BinaryField)fieldList[fieldIndex];
                                // Each field takes exactly FieldLength bytes, in descriptor order;
                                // non-ASCII bytes decode as '?'.
                                string value = System.Text.Encoding.ASCII.GetString(recordReader.ReadBytes(field.FieldLength));

                                // Field names are upper-cased and matched against the same seven
                                // looked-up names as the text columns. Unmatched fields are read
                                // and ignored, and a repeated name keeps the later value.
                                string fieldName = field.FieldName.ToUpper();

                                if (fieldName == StringTable.LookupString(130643615))
                                {
                                    symbolText = value;
                                }
                                else if (fieldName == StringTable.LookupString(130643598))
                                {
                                    lowText = value;
                                }
                                else if (fieldName == StringTable.LookupString(130643641))
                                {
                                    openText = value;
                                }
                                else if (fieldName == StringTable.LookupString(130643624))
                                {
                                    highText = value;
                                }
                                else if (fieldName == StringTable.LookupString(130643544))
                                {
                                    closeText = value;
                                }
                                else if (fieldName == StringTable.LookupString(130643531))
                                {
                                    volumeText = value;
                                }
                                else if (fieldName == StringTable.LookupString(130643578))
                                {
                                    dayCountText = value;
                                }
                            }

                            // A record missing any of the seven fields is reported on the console,
                            // and continue moves on to the next record.
                            if (symbolText == null || lowText == null || openText == null || highText == null || closeText == null || volumeText == null || dayCountText == null)
                            {
                                _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643562));
                                continue;
                            }

                            // From here the checks match the text loader: trim, prefix test, code
                            // derivation, number parsing and the positive-value check.
                            symbolText = symbolText.Trim();
                            lowText = lowText.Trim();
                            openText = openText.Trim();
                            highText = highText.Trim();
                            closeText = closeText.Trim();
                            volumeText = volumeText.Trim();
                            dayCountText = dayCountText.Trim();

                            symbolText = symbolText.ToUpper();

                            if (symbolText.StartsWith(StringTable.LookupString(130643471)) || symbolText.StartsWith(StringTable.LookupString(130643506)))
                            {
                                string code = symbolText.Substring(6);

                                code = ExpiryDateHelper.FormatExpiryCode(code, date);
                                if (!String.IsNullOrEmpty(code))
                                {

                                    float lowValue = 0.0F;
                                    float openValue = 0.0F;
                                    float highValue = 0.0F;
                                    float closeValue = 0.0F;
                                    int volumeValue = 0;
                                    int dayCountValue = 0;

                                    if (float.TryParse(lowText, out lowValue) && float.TryParse(openText, out openValue) && float.TryParse(highText, out highValue) && float.TryParse(closeText, out closeValue)
                                        && int.TryParse(volumeText, out volumeValue) && int.TryParse(dayCountText, out dayCountValue))
                                    {
                                        // Non-positive prices or volume log a warning and drop the
                                        // record; the day count is not checked.
                                        if (closeValue <= 0 || lowValue <= 0 || openValue <= 0 || highValue <= 0 || volumeValue <= 0)
                                        {
                                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130643489), code);
                                        }
                                        else
                                        {
                                            DataRecord record = new DataRecord();

                                            record.SetSymbol(code);
                                            record.SetClose(closeValue);	// close //
                                            record.SetOpen(openValue);
                                            record.SetHigh(highValue);
                                            record.SetLow(lowValue);
                                            record.SetVolume(volumeValue);
                                            record.SetDayCount(dayCountValue);
                                            record.SetTimestamp(date);	// date //

                                            records.Add(record);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }


            }
            catch (Exception)
            {

            }
            // Closed after each file, whether the record loop finished or an exception ended it.
            reader.Close();
        }

        DeleteDayFiles(zipFile, extractDir);
        return records;
    }

    /// <summary>
    /// Deletes a day's downloaded archive and its extraction folder, or the reserved file that
    /// stands at the folder's path when nothing was extracted. Failures are only logged, so the
    /// day's records are still returned.
    /// </summary>
    private static void DeleteDayFiles(string zipFile, string extractDir)
    {
        // File.Delete raises no error for a missing file. If it throws for another reason, the
        // folder step below is skipped and only the log entry remains.
        try
        {
            File.Delete(zipFile);
            // Recursive delete also removes the extracted files.
            if (Directory.Exists(extractDir))
            {
                Directory.Delete(extractDir, true);
            }
            else
            {
                File.Delete(extractDir);
            }
        }
        catch (Exception exception)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), exception);
        }
    }

    /// <summary>
    /// Builds the day's page and archive URLs, fetches the page and then the archive into
    /// targetFile, and reports success from the archive fetch alone.
    /// </summary>
    private bool DownloadDayArchive(DateTime date, string targetFile)
    {
        string pageUrl = StringTable.LookupString(130643949);
        string archiveUrl = StringTable.LookupString(130643822);

        // Year minus 2000, so years 2000 to 2099 give two digits and earlier years give negative
        // values. Day, month and this value fill placeholders 0, 1 and 2 of both templates.
        int shortYear = date.Year - 2000;

        pageUrl = string.Format(pageUrl, date.Day, date.Month, shortYear);
        archiveUrl = string.Format(archiveUrl, date.Day, date.Month, shortYear);

        // The warm-up requests run before the first day, so their cookies are sent with the
        // requests below.
        EnsureSession();

        // Page first, archive second, both with the same referer, so any cookies the page sets are
        // stored before the archive is requested.
        bool pageLoaded = DownloadFile(pageUrl, null, StringTable.LookupString(130631901));
        bool archiveLoaded = DownloadFile(archiveUrl, targetFile, StringTable.LookupString(130631901));

        return archiveLoaded;
    }
    /// <summary>
    /// Runs two warm-up requests once per instance, the second naming the first's URL as referer.
    /// The flag is set before either request, so a failed warm-up is not retried.
    /// </summary>
    private void EnsureSession()
    {
        if (_sessionStarted == true) return;
        _sessionStarted = true;

        DownloadFile(StringTable.LookupString(130631821), null, StringTable.LookupString(130631754));
        DownloadFile(StringTable.LookupString(130631901), null, StringTable.LookupString(130631821));
    }
    /// <summary>
    /// Fetches url into targetFile with a fixed looked-up referer and returns DownloadFile's
    /// result.
    /// </summary>
    internal bool Download(string url, string targetFile)
    {
        return DownloadFile(url, targetFile, StringTable.LookupString(130631791));
    }
    /// <summary>
    /// Fetches url with the shared cookies, merges new cookies back, and writes the body to
    /// targetFile when the target is not null and the body fits the buffer. Returns false only when
    /// an exception is thrown; an oversized body or a null target still returns true.
    /// </summary>
    internal bool DownloadFile(string url, string targetFile, string referer)
    {
        bool success = false;

        HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

        request.Accept = StringTable.LookupString(130632148);
        request.Referer = StringTable.LookupString(130631966);
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.UserAgent = StringTable.LookupString(130632413);
        request.KeepAlive = true;
        // NoCacheNoStore sends every call to the server rather than answering from a local cache.
        request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        request.AllowAutoRedirect = true;
        request.Expect = string.Empty;
        request.MaximumAutomaticRedirections = 10;
        // Replaces the Referer set above, so the caller's referer is the one sent.
        request.Referer = referer;
        request.Method = StringTable.LookupString(130632258);
        request.ContentType = StringTable.LookupString(130632308);
        // A fresh container for each request, seeded with the shared cookies, collects whatever
        // the response sets.
        request.CookieContainer = new CookieContainer();

        if (_cookies != null && _cookies.Count > 0)
        {
            request.CookieContainer.Add(_cookies);
        }

        try
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            // Takes the container's cookies for this URL, covering both the ones sent and the ones
            // newly set, for the merge below.
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);

            if (response.Cookies.Count > 0)
            {
                foreach (Cookie responseCookie in response.Cookies)
                {
                    // gather all cookies //
                    bool known = false;

                    // Names are compared case-insensitively. A name already stored keeps its
                    // stored cookie, and the response's cookie of that name is not added.
                    foreach (Cookie storedCookie in _cookies)
                    {
                        if (String.Compare(responseCookie.Name, storedCookie.Name, true) == 0)
                        {
                            known = true;
                            break;
                        }
                    }

                    if (known == false)
                    {
                        _cookies.Add(responseCookie);
                    }
                }
            }

            // The limit is one byte over 1 MiB, 1048577 bytes; the loop fills the buffer until the
            // stream ends or the buffer is full.
            int bufferSize = 1024 * 1024 + 1;
            byte[] buffer = new byte[bufferSize];
            int totalRead = 0, bytesRead;
            while (true)
            {
                bytesRead = response.GetResponseStream().Read(buffer, totalRead, bufferSize - totalRead);

                // Once the buffer is full, the next Read asks for 0 bytes and returns 0, so the
                // loop ends with totalRead equal to bufferSize.
                if (bytesRead == 0 || totalRead >= bufferSize) break;

                totalRead += bytesRead;
            }

            // A body of 1048577 bytes or more is treated as too large: a warning is logged and
            // nothing is written. A body of up to 1048576 bytes is written.
            if (totalRead >= bufferSize)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130632220), totalRead);
            }
            else
            {
                if (targetFile != null)
                {
                    // OpenOrCreate writes from the start of the file without truncating it; the
                    // day loaders pass a freshly created, empty temp file.
                    FileStream output = new FileStream(targetFile, FileMode.OpenOrCreate);
                    output.Write(buffer, 0, totalRead);
                    output.Flush();
                    output.Close();
                }
            }
            response.Close();

            // Reached even when the body was too large or no target was given.
            success = true;
        }
        catch (Exception ex)
        {
            // Any failure, including error status codes that GetResponse throws as WebException,
            // is reported on the console and in the log and turns into false.
            _host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130632242) + ex.Message);

            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130632661));
            Logger.LogExceptionWithMessage(StringTable.LookupString(130632653), ex);

            success = false;
        }

        return success;
    }
}
