/*
 * Stores one ticker's bars for one year as fixed-size records after a 148-byte header. A
 * SymbolSeries constructor opens or creates the file and writes a header into an empty one.
 * EvalPosition then keeps the start offset and time of the last readable record in lastWritePos
 * and lastWriteTime. AppendRecord and ReplaceTail use and update that pair under a lock on the
 * instance, so a bar with the same time as the last one overwrites it. ReadRecords reads the
 * header and whole records back, and FileHeader converts the header to and from bytes.
 */
using System;
using System.Collections.Generic; 
using System.Text; 
using System.IO; 

internal sealed class SymbolSeries : IDisposable
{
    FileStream fs;
    DateTime lastWriteTime;
    /// <summary>
    /// Each constructor that completes calls EvalPosition last, so -1 is only seen before that.
    /// </summary>
    long lastWritePos = -1;

    /// <summary>
    /// Opens an existing file by exact name, sharing read and write with other handles. A missing
    /// file throws rather than being created, and no header is written here.
    /// </summary>
    public SymbolSeries(string path, string fileNameToUse)
    {
        string filePath = Path.Combine(path, fileNameToUse);
        if (File.Exists(filePath))
        {
            fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        }
        else
        {
            throw new Exception("File does not exists " + filePath);
        }
        EvalPosition();
    }

    /// <summary>
    /// useFilePrefix is passed on as clearFile, so true empties an existing file before a fresh
    /// header is written.
    /// </summary>
    public SymbolSeries(string path, string ticker, int year, bool useFilePrefix) : this(path, ticker, null, year, useFilePrefix)
    {
    }

    public SymbolSeries(string path, string ticker, string type, int year)
        : this(path, ticker, type, year, false)
    {
    }

    /// <summary>
    /// The path is built from path, a looked-up folder and the exchange folder, which is a
    /// looked-up name or IntegrityChecker's folder name when ClientTag.IsOfflineAllowed; folders
    /// are created if missing. The ticker is cut to Bar.MaxSymbolLength characters and joined with
    /// the year and a looked-up suffix. Truncating with clearFile makes the header block below run
    /// again.
    /// </summary>
    public SymbolSeries(string path, string ticker, string type, int year, bool clearFile)
    {

        string directory = null;
        string exchange = StringTable.LookupString(130558792);
        if (ClientTag.IsOfflineAllowed)
        {
            exchange = IntegrityChecker.GetFolderName();
        }
        path = Path.Combine(path, StringTable.LookupString(130558841));
        path = Path.Combine(path, exchange);
        if( !Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        if (ticker.Length > Bar.MaxSymbolLength())
        {
            ticker = ticker.Substring(0, Bar.MaxSymbolLength()); 
        }

        directory = Path.Combine(path, ticker + year.ToString() + StringTable.LookupString(130558831)); 
        if (File.Exists(directory)) 
        { 
            fs = new FileStream(directory, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (clearFile)
            {
                fs.SetLength(0);
            }
        } 
        else 
        {	
            fs = new FileStream(directory, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        // type is compared case-insensitively with "O", which gives digits 4; anything else, null
        // included, gives 2.
        int dataType = 2;
        if( string.Compare( type, "O", true) == 0)
        {
            dataType = 4;
        }
	
        if( fs.Length == 0 ) 
        { 				
            // The upper-cased ticker goes into the period field and the year into the version
            // field, while the symbol stays empty and reserved holds the creation time in UTC Unix
            // seconds.
            FileHeader header = new FileHeader(); 	
            header.SetPeriod(ticker.ToUpper()); 
            header.SetSymbol(string.Empty); 
            header.SetDigits(dataType); 
            header.SetReserved(Bar.ToUnixSeconds(DateTime.UtcNow)); 				
            header.SetVersion(year); 
            header.SetFlags(0);           
            header.SetRecordSize(400);
            byte [] arr = header.ToBytes(); 
            fs.Write( arr, 0, arr.Length); 
            fs.Flush(); 
        } 

        EvalPosition(); 
    }

    public SymbolSeries(string path, string ticker, int year) : this(path, ticker, year, false)
    {
    }

    /// <summary>
    /// The last Bar.RecordSize bytes are read as a bar; if they parse, their offset and time become
    /// the overwrite target for AppendRecord. If they don't, or the file holds no more than the
    /// header, lastWritePos is the end of the file and lastWriteTime keeps its earlier value.
    /// </summary>
    private void EvalPosition()
    {
        // User should try seek and read the last record linked to the last byte
        if (fs.Length > FileHeader.HeaderSize())
        {
            long pos = 0;
            fs.Seek(-1 * Bar.RecordSize(), SeekOrigin.End);
            pos = fs.Position;
            byte[] buffer = new byte[Bar.RecordSize()];
            fs.Read(buffer, 0, Bar.RecordSize());
            Bar message = Bar.Deserialize(0, buffer);
            if (message != null)
            {
                lastWriteTime = message.Time();
                lastWritePos = pos;
            }
            else
            {
                fs.Seek(0, SeekOrigin.End);
                lastWritePos = fs.Position;
            }
        }
        else
        {
            fs.Seek(0, SeekOrigin.End);
            lastWritePos = fs.Position;
        }
    }

    /// <summary>
    /// A bar whose time equals lastWriteTime is written over the record at lastWritePos; any other
    /// time is appended and becomes the new last record. For example, if the last record holds
    /// 10:00 at offset 148, another 10:00 bar replaces it there, while a 10:01 bar goes to the end.
    /// Nothing is written once Dispose has cleared fs.
    /// </summary>
    public void AppendRecord(Bar message)
    {
        if (fs == null) 
        { 
            return; 
        } 

        lock(this) 
        { 
            byte [] buffer = message.Serialize(); 
            long pos = 0;

            if (message.Time() == lastWriteTime)
            {
                pos = lastWritePos;
            }
            else
            {
                fs.Seek(0, SeekOrigin.End);
                lastWritePos = fs.Position;
                pos = lastWritePos;
                lastWriteTime = message.Time();
            }
       
            if( fs.Position != pos) 
            { 
                fs.Seek( pos, SeekOrigin.Begin); 
            } 
            fs.Write(buffer, 0, buffer.Length); 
            fs.Flush(); 
        }
    }

    /// <summary>
    /// messages must be non-empty and in time order, since its first and last items bound the
    /// replaced range; the list is changed in place. The backward scan gathers file records newer
    /// than the last new bar, stopping at one that is not newer or does not parse, and appends them
    /// after the new bars in file order. Example: file 09:00 to 09:03, new bars 09:01 and 09:02;
    /// 09:03 is gathered, the cut falls after 09:00, and 09:01, 09:02 and 09:03 are written.
    /// </summary>
    public void ReplaceTail(List<Bar> messages)
    {
        if (fs == null) 
        { 
            return; 
        } 

        lock(this) 
        { 
            DateTime dt = messages[messages.Count - 1].Time();
            long pos = 0;
            fs.Seek(0, SeekOrigin.End);
            pos = fs.Position;

            List<Bar> additionays = new List<Bar>();
            while (true)
            {
                pos = pos - Bar.RecordSize();
                if (pos < FileHeader.HeaderSize())
                {
                    break; // We reach the end
                }

                fs.Seek(pos, SeekOrigin.Begin);
                byte[] buffer = new byte[Bar.RecordSize()];
                fs.Read(buffer, 0, Bar.RecordSize());
                Bar message = Bar.Deserialize(0, buffer);
                if (message == null || message.Time() <= dt)
                { 
                    break; 
                }

                if (message != null)
                {
                    additionays.Insert(0, message);
                }
            }

            for (int i = 0; i < additionays.Count; i++)
            {
                messages.Add(additionays[i]);
            }
            additionays.Clear(); 

            // Continues from where that scan stopped until a record older than the first new bar,
            // or an unreadable one. The file is cut just after it, or at the header.
            for (; pos >= FileHeader.HeaderSize(); pos = pos - Bar.RecordSize())
            {
                fs.Seek(pos, SeekOrigin.Begin);
                byte[] buffer = new byte[Bar.RecordSize()];
                fs.Read(buffer, 0, Bar.RecordSize());
                Bar message = Bar.Deserialize(0, buffer);
                if (message == null || message.Time() < messages[0].Time())
                {
                    break; // It is kept
                }
            }
            if (pos < 0) pos = 0;
            fs.SetLength(pos + Bar.RecordSize());
            fs.Seek(0, SeekOrigin.End);

            MemoryStream stream = new MemoryStream();
            for (int i = 0; i < messages.Count; i++)
            {
                Bar message = messages[i];
                byte[] buffer = message.Serialize();
                stream.Write(buffer, 0, buffer.Length);
            }
            stream.WriteTo(fs);
            fs.Flush();
            // Points at the start of the last written record, so an AppendRecord with the same
            // time overwrites it.
            lastWritePos = fs.Position - Bar.RecordSize();  
            lastWriteTime = messages[messages.Count - 1].Time();
        }
    }

    /// <summary>
    /// ticker is the full file name inside path, and the file must already exist because the first
    /// constructor throws otherwise. A short header read returns an empty list. After the header,
    /// each whole record is read in order, bars that fail to deserialize are dropped, and a
    /// trailing partial record is ignored. fileHeader stays null when the file is shorter than the
    /// header.
    /// </summary>
    public static List<Bar> ReadRecords(string path, string ticker, out FileHeader fileHeader)
    {
        List<Bar> messages = new List<Bar>();
        SymbolSeries file = new SymbolSeries(path, ticker);
        fileHeader = null;
        byte[] buffer = null;
        int readSize = 0;
        
        if (file.fs.Length >= FileHeader.HeaderSize())
        {
            file.fs.Seek(0, SeekOrigin.Begin);
            buffer = new byte[FileHeader.HeaderSize()];
            readSize = file.fs.Read(buffer, 0, FileHeader.HeaderSize());
            if (readSize != FileHeader.HeaderSize())
            {
                Logger.WriteMessage(LogLevel.Error, "Unsupported media format", new object[0]);
                return messages;
            }

            fileHeader = FileHeader.ParseHeader(0, buffer);
           
            while (file.fs.Position + Bar.RecordSize() <= file.fs.Length)
            {
                buffer = new byte[Bar.RecordSize()];
                readSize = file.fs.Read(buffer, 0, Bar.RecordSize());

                if (readSize != Bar.RecordSize())
                {
                    Logger.WriteMessage(LogLevel.Error, "Unsupported media format", new object[0]);
                }
                else
                {
                    Bar message = Bar.Deserialize(0, buffer);
                    if (message != null)
                    {
                        messages.Add(message);
                    }
                }
            }
        }
        return messages;
    }

    /// <summary>
    /// Forms the same ticker, year and suffix name as the year-based constructor, but uses path and
    /// ticker as given, with no folders added and no length cut.
    /// </summary>
    public static List<Bar> ReadRecordsForSuffix(string path, string ticker, int year, out FileHeader fileHeader)
    {
        string fileName = ticker + year.ToString() + StringTable.LookupString(130558831);
        return ReadRecords(path, fileName, out fileHeader);
    }

    /// <summary>
    /// Writes a header if the file is new or empty, leaves a non-empty file as it is, and closes it
    /// at once.
    /// </summary>
    public static void CreateEmptyFile(string path, string ticker, int year)
    {
        SymbolSeries file = new SymbolSeries(path, ticker, year);
        file.Dispose();
    }

    public void Dispose()
    {
        if (fs != null)
        {
            fs.Dispose();
            fs = null; 
        }
    }

    ~SymbolSeries()
    {
        if (fs != null)
        {
            Dispose(); 
        }
    }
}

internal sealed class FileHeader
{
    string _symbol;
    string _period;
    int _digits;
    int _flags;
    int _reserved;
    int _recordSize = 400;
    int _version = 1;

    public FileHeader()
    {
    }

    /// <summary>
    /// The fields fill 96 bytes: record size at 0, a 64-byte symbol at 4, a 12-byte period at 68,
    /// then version, digits, flags and reserved as 4-byte integers at 80, 84, 88 and 92. The
    /// remaining bytes stay zero.
    /// </summary>
    public static int HeaderSize()
    {
        return 148;
    }

    public int GetRecordSize()
    {
        return _recordSize;
    }

    public void SetRecordSize(int value)
    {
        _recordSize = value;
    }
    

    public string GetSymbol()
    {
        return _symbol;
    }

    public void SetSymbol(string value)
    {
        _symbol = value; 
    }

    public string GetPeriod()
    {
        return _period;
    }

    public void SetPeriod(string value)
    {
        _period = value;
    }

    public int GetVersion()
    {
        return _version;
    }

    public void SetVersion(int value)
    {
        _version = value;
    }

    public int GetDigits()
    {
        return _digits;
    }

    public void SetDigits(int value)
    {
        _digits = value;
    }

    public int GetFlags()
    {
        return _flags;
    }

    public void SetFlags(int value)
    {
        _flags = value;
    }

    public int GetReserved()
    {
        return _reserved;
    }

    public void SetReserved(int value)
    {
        _reserved = value;
    }

    /// <summary>
    /// Returns null when buffer is null, holds fewer than 148 bytes from pos, or a read throws.
    /// Each text field is read byte by byte up to its first zero byte or its full width, so "ABC"
    /// followed by zeros gives "ABC".
    /// </summary>
    public static FileHeader ParseHeader(int pos, byte[] buffer)
    {
        FileHeader header = null;
        if (buffer != null && buffer.Length - pos >= HeaderSize())
        {
            try
            {
                BitConverter.ToInt32(buffer, pos);
                pos += 4;
                char[] arr = new char[64];
                int iPos = 0;
                for (; iPos < arr.Length; iPos++)
                {
                    arr[iPos] = (char)buffer[pos + iPos];
                    if (arr[iPos] == 0)
                    {
                        break;
                    }
                }
                string symbol = new string(arr, 0, iPos);

                pos += 64;
                arr = new char[12];
                iPos = 0;
                for (; iPos < arr.Length; iPos++)
                {
                    arr[iPos] = (char)buffer[pos + iPos];
                    if (arr[iPos] == 0)
                    {
                        break;
                    }
                }
                string period = new string(arr, 0, iPos);


                pos += 12;

                int version = BitConverter.ToInt32(buffer, pos);
                pos += 4;
                int digits = BitConverter.ToInt32(buffer, pos);
                pos += 4;
                int flags = BitConverter.ToInt32(buffer, pos);
                pos += 4;

                int reserved = BitConverter.ToInt32(buffer, pos);

                header = new FileHeader();
                header._symbol = symbol;
                header.SetPeriod(period);
                header.SetVersion(version);
                header.SetDigits(digits);
                header.SetFlags(flags);
                header.SetReserved(reserved);
            }
            catch
            {
            }
        }
        return header;
    }

    /// <summary>
    /// Both text fields must be non-null, since Encoding.GetBytes throws on null, and a new
    /// FileHeader leaves them null until set. Text is ASCII-encoded and cut to 64 or 12 bytes;
    /// shorter text is followed by zeros from the fresh buffer, which ParseHeader treats as the
    /// end.
    /// </summary>
    public byte[] ToBytes()
    {
        byte[] buffer = new byte[HeaderSize()];
        int pos = 0;

        byte[] bytes = BitConverter.GetBytes(_recordSize);
        bytes.CopyTo(buffer, pos);
        pos += bytes.Length;

        bytes = System.Text.Encoding.ASCII.GetBytes(_symbol);
        if (bytes.Length > 64)
        {
            byte[] temp = new byte[64];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = bytes[i];
            }
            bytes = temp;
        }
        bytes.CopyTo(buffer, pos);
        pos += 64;
        
        bytes = System.Text.Encoding.ASCII.GetBytes(_period);
        if (bytes.Length > 12)
        {
            byte[] temp = new byte[12];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = bytes[i];
            }
            bytes = temp;
        }
        bytes.CopyTo(buffer, pos);
        pos += 12;

        bytes = BitConverter.GetBytes(_version);
        bytes.CopyTo(buffer, pos);
        pos += bytes.Length;

        bytes = BitConverter.GetBytes(_digits);
        bytes.CopyTo(buffer, pos);
        pos += bytes.Length;

        bytes = BitConverter.GetBytes(_flags);
        bytes.CopyTo(buffer, pos);
        pos += bytes.Length;

        bytes = BitConverter.GetBytes(_reserved);
        bytes.CopyTo(buffer, pos);
        pos += bytes.Length;

        return buffer;
    }
}
