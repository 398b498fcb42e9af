// Stand-in for METALIBLib, the COM library that writes and reads MetaStock price data, an outside
// library that no package registry serves. It offers only the members this program calls and keeps
// the data in plain text files (format in MetaFolder).
using System;
using System.Collections.Generic;
using System.Linq;

namespace METALIBLib
{
    /// <summary>
    /// Reads the securities and bars of a price-data folder written by MLWriterClass.
    /// </summary>
    public class MLReaderClass
    {
        private string folder;
        private List<Security> master;
        private int masterIndex;
        private Security security;
        private int recordsLeft;
        private string symbol;
        private int startIndex;
        private Array dates;

        /// <summary>
        /// Opens a folder made by MLWriterClass.CreateDirectory; any other folder throws. The
        /// master is read from its first entry.
        /// </summary>
        public void OpenDirectory(string path)
        {
            MetaFolder.Check(path);
            this.folder = path;
            this.master = MetaFolder.ReadMaster(path);
            this.masterIndex = 0;
            this.security = null;
        }

        public void CloseDirectory()
        {
            this.folder = null;
            this.master = null;
            this.security = null;
        }

        /// <summary>
        /// Reads the next master entry into sMaSecSymbol and sets iMaRecordsLeft to the number of
        /// entries from that one to the end. Past the last entry iMaRecordsLeft is 0. With three
        /// entries, four calls give 3, 2, 1 and 0.
        /// </summary>
        public void ReadMaster()
        {
            if (this.masterIndex < this.master.Count)
            {
                this.symbol = this.master[this.masterIndex].Symbol;
                this.recordsLeft = this.master.Count - this.masterIndex;
                this.masterIndex++;
            }
            else
            {
                this.recordsLeft = 0;
            }
        }

        public int iMaRecordsLeft
        {
            get { return this.recordsLeft; }
        }

        /// <summary>
        /// The symbol of the master entry last read.
        /// </summary>
        public string sMaSecSymbol
        {
            get { return this.symbol; }
        }

        /// <summary>
        /// True when the folder has a security with this symbol.
        /// </summary>
        public bool get_bSymbolExists(string symbol)
        {
            return Find(symbol) != null;
        }

        /// <summary>
        /// Opens the first security in the master with this symbol; a missing one throws.
        /// </summary>
        public void OpenSecurityBySymbol(string symbol)
        {
            this.security = Find(symbol);
            if (this.security == null)
            {
                throw new ArgumentException("The folder has no security " + symbol + ".");
            }
        }

        /// <summary>
        /// The index of the first bar that ReadDayArray reads.
        /// </summary>
        public int iStartIndex
        {
            get { return this.startIndex; }
            set { this.startIndex = value; }
        }

        /// <summary>
        /// Reads the bars of the open security from iStartIndex on; their dates go into iSeADate.
        /// </summary>
        public void ReadDayArray()
        {
            if (this.security == null)
            {
                throw new InvalidOperationException("No security is open.");
            }

            this.dates = MetaFolder.ReadRecords(this.folder, this.security).Skip(this.startIndex).Select(r => r.Date).ToArray();
        }

        /// <summary>
        /// The dates (yyyymmdd, as int) of the bars ReadDayArray read.
        /// </summary>
        public Array iSeADate
        {
            get { return this.dates; }
        }

        private Security Find(string symbol)
        {
            MetaFolder.Check(this.folder);
            return this.master.FirstOrDefault(s => string.Equals(s.Symbol, symbol, StringComparison.OrdinalIgnoreCase));
        }
    }
}
