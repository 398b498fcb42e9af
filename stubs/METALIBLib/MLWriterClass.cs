// Stand-in for METALIBLib, the COM library that writes and reads MetaStock price data, an outside
// library that no package registry serves. It offers only the members this program calls and keeps
// the data in plain text files (format in MetaFolder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace METALIBLib
{
    /// <summary>
    /// Writes securities and their bars into a price-data folder. A folder is opened (or created),
    /// then one security at a time is opened (or appended, which opens it), and the bar calls work
    /// on that security. Dates are yyyymmdd and times hhmm as integers. Prices are given as open,
    /// high, low, close, volume and open interest.
    /// </summary>
    public class MLWriterClass
    {
        private string folder;
        private Security security;
        private List<PriceRecord> records;

        /// <summary>
        /// Opens a folder made by CreateDirectory; any other folder throws.
        /// </summary>
        public void OpenDirectory(string path)
        {
            MetaFolder.Check(path);
            this.folder = path;
            this.security = null;
        }

        /// <summary>
        /// Creates the folder and its empty master file where they are missing, and opens it.
        /// </summary>
        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
            if (!File.Exists(MetaFolder.MasterPath(path)))
            {
                File.WriteAllText(MetaFolder.MasterPath(path), string.Empty);
            }

            OpenDirectory(path);
        }

        public void CloseDirectory()
        {
            this.folder = null;
            this.security = null;
        }

        /// <summary>
        /// True when the folder has a security with this symbol and periodicity.
        /// </summary>
        public bool get_bSymbolExistsEx(string symbol, PERIODICITY periodicity)
        {
            return Find(s => Same(s.Symbol, symbol) && s.Periodicity == (char)periodicity) != null;
        }

        /// <summary>
        /// True when the folder has an intraday security with this symbol and interval.
        /// </summary>
        public bool get_bSymbolExistsEx2(string symbol, INTERVAL interval)
        {
            return Find(s => Same(s.Symbol, symbol) && s.Interval == (int)interval) != null;
        }

        /// <summary>
        /// Opens the daily security with this name; a missing one throws.
        /// </summary>
        public void OpenSecurityByName(string name)
        {
            Open(Find(s => Same(s.Name, name) && s.Interval == 0), name);
        }

        /// <summary>
        /// Opens the intraday security with this name and interval; a missing one throws. The
        /// periodicity is not matched: the interval picks the security.
        /// </summary>
        public void OpenSecurityByNameEx(string name, PERIODICITY periodicity, INTERVAL interval)
        {
            Open(Find(s => Same(s.Name, name) && s.Interval == (int)interval), name);
        }

        /// <summary>
        /// Adds a security of bars of this periodicity and opens it.
        /// </summary>
        public void AppendSecurity(string symbol, string name, PERIODICITY periodicity)
        {
            Add(symbol, name, (char)periodicity, 0, 0, 0);
        }

        /// <summary>
        /// Adds an intraday security whose session runs from startTime to endTime (hhmm), and opens it.
        /// </summary>
        public void AppendIntradaySecurity(string symbol, string name, INTERVAL interval, int startTime, int endTime)
        {
            Add(symbol, name, 'I', (int)interval, startTime, endTime);
        }

        public void CloseSecurity()
        {
            this.security = null;
        }

        /// <summary>
        /// True when the open security has a bar on this date.
        /// </summary>
        public bool get_bDateExists(int date)
        {
            return Records().Any(r => r.Date == date);
        }

        /// <summary>
        /// True when the open security has a bar at this date and time.
        /// </summary>
        public bool get_bTimeExists(int date, int time)
        {
            return Records().Any(r => r.Date == date && r.Time == time);
        }

        /// <summary>
        /// Adds a bar at the end of the open security.
        /// </summary>
        public void AppendDataRec(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            Append(new PriceRecord[] { Record(date, time, open, high, low, close, volume, openInterest) });
        }

        /// <summary>
        /// Adds a bar at the end of the open intraday security.
        /// </summary>
        public void AppendIntradayDataRec(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            AppendDataRec(date, time, open, high, low, close, volume, openInterest);
        }

        /// <summary>
        /// Adds one bar per index of the arrays, which must be of equal length: dates and times as
        /// integers, the six prices as floats.
        /// </summary>
        public void AppendDataRecArrayEx(ref Array dates, ref Array times, ref Array opens, ref Array highs, ref Array lows, ref Array closes, ref Array volumes, ref Array openInterests)
        {
            PriceRecord[] added = new PriceRecord[dates.Length];
            for (int i = 0; i < added.Length; i++)
            {
                added[i] = Record(Convert.ToInt32(dates.GetValue(i)), Convert.ToInt32(times.GetValue(i)), Convert.ToSingle(opens.GetValue(i)), Convert.ToSingle(highs.GetValue(i)),
                    Convert.ToSingle(lows.GetValue(i)), Convert.ToSingle(closes.GetValue(i)), Convert.ToSingle(volumes.GetValue(i)), Convert.ToSingle(openInterests.GetValue(i)));
            }

            Append(added);
        }

        /// <summary>
        /// Replaces the last bar of the open security; with no bar it throws.
        /// </summary>
        public void ChangeLastPriceRecord(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            List<PriceRecord> list = Records();
            if (list.Count == 0)
            {
                throw new InvalidOperationException("The security " + this.security.Symbol + " has no bar to change.");
            }

            list[list.Count - 1] = Record(date, time, open, high, low, close, volume, openInterest);
            MetaFolder.WriteRecords(this.folder, this.security, list);
        }

        /// <summary>
        /// Sets the prices of the bars at time on every date from fromDate to toDate.
        /// </summary>
        public void ChangePriceFields(int fromDate, int toDate, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            ChangePriceFieldsIntraday(fromDate, toDate, time, time, open, high, low, close, volume, openInterest);
        }

        /// <summary>
        /// Sets the prices of the bars from fromDate at fromTime to toDate at toTime, both included.
        /// </summary>
        public void ChangePriceFieldsIntraday(int fromDate, int toDate, int fromTime, int toTime, float open, float high, float low, float close, float volume, float openInterest)
        {
            long from = (long)fromDate * 10000 + fromTime;
            long to = (long)toDate * 10000 + toTime;
            List<PriceRecord> list = Records();
            for (int i = 0; i < list.Count; i++)
            {
                long at = (long)list[i].Date * 10000 + list[i].Time;
                if (at >= from && at <= to)
                {
                    list[i] = Record(list[i].Date, list[i].Time, open, high, low, close, volume, openInterest);
                }
            }

            MetaFolder.WriteRecords(this.folder, this.security, list);
        }

        /// <summary>
        /// Removes the bars of the open security at this date and time.
        /// </summary>
        public void DeleteIntradaySecRecord(int date, int time)
        {
            DeleteIntradaySecRecordEx(date, time, time);
        }

        /// <summary>
        /// Removes the bars of the open security on this date from fromTime to toTime, both included.
        /// </summary>
        public void DeleteIntradaySecRecordEx(int date, int fromTime, int toTime)
        {
            List<PriceRecord> list = Records();
            list.RemoveAll(r => r.Date == date && r.Time >= fromTime && r.Time <= toTime);
            MetaFolder.WriteRecords(this.folder, this.security, list);
        }

        /// <summary>
        /// Puts the bars of the open security in date and time order; bars at the same moment keep
        /// their order.
        /// </summary>
        public void Sort()
        {
            this.records = Records().OrderBy(r => r.Date).ThenBy(r => r.Time).ToList();
            MetaFolder.WriteRecords(this.folder, this.security, this.records);
        }

        /// <summary>
        /// Asks a running charting program to redraw from the files. The charting program is not
        /// part of this stand-in, so there is nothing to notify; the bars are already written.
        /// </summary>
        public void UpdateChart()
        {
        }

        private static bool Same(string left, string right)
        {
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
        }

        private Security Find(Func<Security, bool> match)
        {
            MetaFolder.Check(this.folder);
            return MetaFolder.ReadMaster(this.folder).FirstOrDefault(match);
        }

        private void Open(Security found, string name)
        {
            if (found == null)
            {
                throw new ArgumentException("The folder has no such security " + name + ".");
            }

            this.security = found;
            this.records = MetaFolder.ReadRecords(this.folder, found);
        }

        private void Add(string symbol, string name, char periodicity, int interval, int startTime, int endTime)
        {
            MetaFolder.Check(this.folder);
            Security added = new Security();
            added.Symbol = symbol;
            added.Name = name;
            added.Periodicity = periodicity;
            added.Interval = interval;
            added.StartTime = startTime;
            added.EndTime = endTime;
            MetaFolder.AddSecurity(this.folder, added);
            Open(added, name);
        }

        private List<PriceRecord> Records()
        {
            if (this.security == null)
            {
                throw new InvalidOperationException("No security is open.");
            }

            return this.records;
        }

        private void Append(PriceRecord[] added)
        {
            Records().AddRange(added);
            MetaFolder.AppendRecords(this.folder, this.security, added);
        }

        private static PriceRecord Record(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            PriceRecord record = new PriceRecord();
            record.Date = date;
            record.Time = time;
            record.Values = new float[] { open, high, low, close, volume, openInterest };
            return record;
        }
    }
}
