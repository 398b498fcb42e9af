// Stand-in for METALIBLib, the COM library that writes and reads MetaStock price data, an outside
// library that no package registry serves. It offers only the members this program calls and keeps
// the data in plain text files (format in MetaFolder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace METALIBLib
{
    /// <summary>
    /// One security of a price-data folder.
    /// </summary>
    internal sealed class Security
    {
        internal int Number;
        internal string Symbol;
        internal string Name;
        internal char Periodicity;
        /// <summary>
        /// Minutes per bar for an intraday security, 0 for a daily one.
        /// </summary>
        internal int Interval;
        internal int StartTime;
        internal int EndTime;
    }

    /// <summary>
    /// One price bar. Date is yyyymmdd and time hhmm as integers, e.g. 20240105 and 930.
    /// </summary>
    internal sealed class PriceRecord
    {
        internal int Date;
        internal int Time;
        internal float[] Values;
    }

    /// <summary>
    /// The files of a price-data folder, all plain text with tab-separated values in the invariant
    /// culture. MASTER.TXT lists the securities, one a line: number, symbol, name, periodicity
    /// letter ('D' daily, 'I' intraday), minutes per bar (0 for daily), session start and end (hhmm).
    /// F&lt;number&gt;.TXT holds a security's bars, one a line: date (yyyymmdd), time (hhmm), open,
    /// high, low, close, volume and open interest. Every change is written before the call returns.
    /// </summary>
    internal static class MetaFolder
    {
        internal static string MasterPath(string folder)
        {
            return Path.Combine(folder, "MASTER.TXT");
        }

        /// <summary>
        /// Throws unless the folder holds a master file.
        /// </summary>
        internal static void Check(string folder)
        {
            if (folder == null || !File.Exists(MasterPath(folder)))
            {
                throw new DirectoryNotFoundException("No price-data folder at " + folder + ".");
            }
        }

        internal static List<Security> ReadMaster(string folder)
        {
            List<Security> securities = new List<Security>();
            foreach (string line in File.ReadAllLines(MasterPath(folder)))
            {
                if (line.Length == 0)
                {
                    continue;
                }

                string[] parts = line.Split('\t');
                Security security = new Security();
                security.Number = int.Parse(parts[0], CultureInfo.InvariantCulture);
                security.Symbol = parts[1];
                security.Name = parts[2];
                security.Periodicity = parts[3][0];
                security.Interval = int.Parse(parts[4], CultureInfo.InvariantCulture);
                security.StartTime = int.Parse(parts[5], CultureInfo.InvariantCulture);
                security.EndTime = int.Parse(parts[6], CultureInfo.InvariantCulture);
                securities.Add(security);
            }

            return securities;
        }

        /// <summary>
        /// Gives the security the next number, adds it to the master and creates its empty data file.
        /// </summary>
        internal static void AddSecurity(string folder, Security security)
        {
            List<Security> securities = ReadMaster(folder);
            security.Number = securities.Count == 0 ? 1 : securities.Max(s => s.Number) + 1;
            File.WriteAllText(DataPath(folder, security), string.Empty);
            File.AppendAllText(MasterPath(folder), string.Join("\t", new string[]
            {
                security.Number.ToString(CultureInfo.InvariantCulture), security.Symbol, security.Name,
                security.Periodicity.ToString(), security.Interval.ToString(CultureInfo.InvariantCulture),
                security.StartTime.ToString(CultureInfo.InvariantCulture), security.EndTime.ToString(CultureInfo.InvariantCulture)
            }) + Environment.NewLine);
        }

        internal static List<PriceRecord> ReadRecords(string folder, Security security)
        {
            List<PriceRecord> records = new List<PriceRecord>();
            foreach (string line in File.ReadAllLines(DataPath(folder, security)))
            {
                if (line.Length == 0)
                {
                    continue;
                }

                string[] parts = line.Split('\t');
                PriceRecord record = new PriceRecord();
                record.Date = int.Parse(parts[0], CultureInfo.InvariantCulture);
                record.Time = int.Parse(parts[1], CultureInfo.InvariantCulture);
                record.Values = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    record.Values[i] = float.Parse(parts[i + 2], CultureInfo.InvariantCulture);
                }

                records.Add(record);
            }

            return records;
        }

        internal static void WriteRecords(string folder, Security security, List<PriceRecord> records)
        {
            File.WriteAllLines(DataPath(folder, security), records.Select(Line));
        }

        internal static void AppendRecords(string folder, Security security, IEnumerable<PriceRecord> records)
        {
            File.AppendAllLines(DataPath(folder, security), records.Select(Line));
        }

        private static string DataPath(string folder, Security security)
        {
            return Path.Combine(folder, "F" + security.Number.ToString(CultureInfo.InvariantCulture) + ".TXT");
        }

        private static string Line(PriceRecord record)
        {
            return record.Date.ToString(CultureInfo.InvariantCulture) + "\t" + record.Time.ToString(CultureInfo.InvariantCulture) + "\t"
                + string.Join("\t", record.Values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }
    }
}
