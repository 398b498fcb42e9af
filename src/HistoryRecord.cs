/*
 * Holds one timestamped price bar (symbol, name, date and time parts, sequence,
 * open/high/low/close, volume and average) and converts it to and from an 84-byte fixed-width
 * binary layout. ParseAt reads that layout at any offset in a byte array and fills a new record
 * through its setters. Serialize writes the same fields in the same order, so an ASCII record that
 * Serialize accepts parses back to the same values. Multi-byte numbers go through BitConverter on
 * both sides, so they use the machine's byte order. Records order by name through IComparable, and
 * ToString gives a short date-and-price line.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class HistoryRecord: IComparable<HistoryRecord>
{
    /// <summary>
    /// Serialize accepts a symbol of at most 14 ASCII bytes and a name of at most 29, so the 15-
    /// and 30-byte slots keep a zero terminator for ParseAt.
    /// </summary>
    string symbol ;
    string name ;
    /// <summary>
    /// Read and written through GetToken and SetToken; RecordConverter2.FromQuote stores its ms
    /// argument here, apart from the millisecond field.
    /// </summary>
    uint timeStamp ;
    UInt16 year ;
    Byte month ;
    Byte day ;
    Byte hour ;
    Byte min;
    Byte sec ;
    UInt16 msec ;
    /// <summary>
    /// Read and written through GetSequence and SetSequence; it occupies the two bytes after msec
    /// in the layout.
    /// </summary>
    UInt16 interval ;
    float open ;
    float high ;
    float low ;
    float close;
    float volume ;
    float average ;

    internal HistoryRecord()
    {
    }
    internal string GetSymbol()
    {
        return symbol;
    }
    internal void SetSymbol(string sym)
    {
        symbol = sym;
    }

    internal string GetName()
    {
        return name;
    }
    internal void SetName(string sym)
    {
        name = sym;
    }

    internal uint GetToken()
    {
        return timeStamp;
    }
    internal void SetToken(uint sym)
    {
        timeStamp = sym;
    }

    internal UInt16 GetYear()
    {
        return year;
    }
    internal void SetYear(UInt16 sym)
    {
        year = sym;
    }
    internal Byte GetMonth()
    {
        return month;
    }
    internal void SetMonth(Byte sym)
    {
        month = sym;
    }
    internal Byte GetDay()
    {
        return day;
    }
    internal void SetDay(Byte sym)
    {
        day = sym;
    }
    internal Byte GetHour()
    {
        return hour;
    }
    internal void SetHour(Byte sym)
    {
        hour = sym;
    }
    internal Byte GetMinute()
    {
        return min;
    }
    internal void SetMinute(Byte sym)
    {
        min = sym;
    }
    internal Byte GetSecond()
    {
        return sec;
    }
    internal void SetSecond(Byte sym)
    {
        sec = sym;
    }
    internal UInt16 GetMillisecond()
    {
        return msec;
    }
    internal void SetMillisecond(UInt16 sym)
    {
        msec = sym;
    }
    internal UInt16 GetSequence()
    {
        return interval;
    }
    internal void SetSequence(UInt16 sym)
    {
        interval = sym;
    }
    internal float GetOpen()
    {
        return open;
    }
    internal void SetOpen(float sym)
    {
        open = sym;
    }
    internal float GetHigh()
    {
        return high;
    }
    internal void SetHigh(float sym)
    {
        high = sym;
    }
    internal float GetLow()
    {
        return low;
    }
    internal void SetLow(float sym)
    {
        low = sym;
    }
    internal float GetClose()
    {
        return close;
    }
    internal void SetClose(float sym)
    {
        close = sym;
    }
    internal float GetVolume()
    {
        return volume;
    }
    internal void SetVolume(float sym)
    {
        volume = sym;
    }
    internal float GetAverage()
    {
        return average;
    }
    internal void SetAverage(float sym)
    {
        average = sym;
    }
    /// <summary>
    /// Sums the slot widths of the binary layout: 15 + 30 + 4 + 2 + 5×1 + 2 + 2 + 6×4 = 84 bytes.
    /// Serialize produces exactly this many bytes, and ParseAt needs this many from its offset.
    /// </summary>
    internal static int RecordSize()
    {
        int sz = 0;
        sz += 15;//Symbol
        sz += 30;//Name
        sz += sizeof(UInt32); //Timestamp
        sz += sizeof(UInt16); //year
        sz += sizeof(Byte); //month
        sz += sizeof(Byte); //day
        sz += sizeof(Byte);//hr
        sz += sizeof(Byte);//min
        sz += sizeof(Byte);//sec
        sz += sizeof(UInt16);//msec
        sz += sizeof(UInt16);//interval
        sz += sizeof(float);//open
        sz += sizeof(float);//high
        sz += sizeof(float);//low
        sz += sizeof(float);//close
        sz += sizeof(float);//volume
        sz += sizeof(float);//average
        return sz;
    }
    internal static HistoryRecord Parse(byte[] rawdata)
    {
        return ParseAt(rawdata,0);
    }

    /// <summary>
    /// Reads rawdata[offset] through rawdata[offset + 83]; a shorter array makes an index or
    /// BitConverter read throw before any record is built. Offsets from the record start: symbol 0,
    /// name 15, timestamp 45, year 49, month 51 through second 55, msec 56, sequence 58, then open,
    /// high, low, close, volume and average at 60, 64, 68, 72, 76 and 80.
    /// </summary>
    internal static HistoryRecord ParseAt(byte[] rawdata, int offset)
    {
        int lastIndex = offset;

        // Counts bytes up to the first zero in the 15-byte symbol slot; with no zero, all 15 bytes
        // become the symbol. Example: bytes 'A','B','C',0 give lastIndex = offset + 3 and the
        // symbol ABC.
        for (int i = offset; i < 15 + offset ; i++)
        {
            if (rawdata[i] == 0)
                break;
            lastIndex++;
        }

        string sym = Encoding.ASCII.GetString(rawdata, offset, lastIndex - offset);

       
        // Jumps to the fixed start of the name slot whatever the symbol's length, so bytes after
        // the terminator are ignored.
        lastIndex = 15 + offset;

        offset = lastIndex;

        // Same zero-terminated scan over the 30-byte name slot; offset now marks the slot start,
        // so lastIndex - offset is the name length.
        for (int i = offset; i < 30 + offset; i++)
        {
            if (rawdata[i] == 0)
                break;
            lastIndex++;
        }

        string name = Encoding.ASCII.GetString(rawdata, offset, lastIndex - offset);

      
        offset = lastIndex = 30 + offset;


        // From here offsets advance by each field's width, 45 bytes past the record start being
        // the timestamp.
        uint timestamp = BitConverter.ToUInt32(rawdata, offset);
        offset += sizeof(UInt32);

        UInt16 year = BitConverter.ToUInt16(rawdata, offset);
        offset += sizeof(UInt16);

        Byte month = rawdata[offset];
        offset += sizeof(Byte);

        Byte day = rawdata[offset];
        offset += sizeof(Byte);

        Byte hour = rawdata[offset];
        offset += sizeof(Byte);

        Byte min = rawdata[offset];
        offset += sizeof(Byte);

        Byte sec = rawdata[offset];
        offset += sizeof(Byte);

        UInt16 msec = BitConverter.ToUInt16(rawdata, offset);
        offset += sizeof(UInt16);

        UInt16 interval = BitConverter.ToUInt16(rawdata, offset);
        offset += sizeof(UInt16);

        float open = BitConverter.ToSingle(rawdata, offset);
        offset += sizeof(float);

        float high = BitConverter.ToSingle(rawdata, offset);
        offset += sizeof(float);

        float low = BitConverter.ToSingle(rawdata, offset);
        offset += sizeof(float);

        float close = BitConverter.ToSingle(rawdata, offset);
        offset += sizeof(float);

        float volume = BitConverter.ToSingle(rawdata, offset);
        offset += sizeof(float);

        float average = BitConverter.ToSingle(rawdata, offset);
        offset += sizeof(float);

        HistoryRecord dt = new HistoryRecord();
        dt.SetSymbol(sym);
        dt.SetName(name);
        dt.SetToken(timestamp);
        dt.SetYear(year);
        dt.SetMonth(month);
        dt.SetDay(day);
        dt.SetHour(hour);
        dt.SetMinute(min);
        dt.SetSecond(sec);
        dt.SetMillisecond(msec);
        dt.SetSequence(interval);
        dt.SetOpen(open);
        dt.SetHigh(high);
        dt.SetLow(low);
        dt.SetClose(close);
        dt.SetVolume(volume);
        dt.SetAverage(average);
        return dt;
    }

    /// <summary>
    /// Writes dt in the layout ParseAt reads and returns the 84-byte buffer, or null when the
    /// symbol encodes to 15 or more bytes or the name to 30 or more. A null symbol or name is
    /// replaced by an empty string on dt itself, so the caller's record changes.
    /// </summary>
    internal static byte[] Serialize(HistoryRecord dt)
    {
        byte [] retbyt=null ;
        if (dt.GetSymbol() == null)
        {
            dt.SetSymbol(string.Empty);
        }
        if (dt.GetName() == null)
        {
            dt.SetName(string.Empty);
        }
        byte[] Symbol = null;
        byte[] SymbolTemp = new byte[15];
        for (int i = 0; i < SymbolTemp.Length; i++)
        {
            SymbolTemp[i] = 0;
        }
        // Encoding.ASCII yields one byte per character, with non-ASCII characters replaced, so
        // Symbol.Length equals the character count.
        Symbol = Encoding.ASCII.GetBytes(dt.GetSymbol());
        // Fewer than 15 bytes leaves at least one zero byte in the slot for ParseAt's scan; a
        // 14-character symbol fills bytes 0 to 13 and byte 14 stays zero.
        if (Symbol.Length < 15)
        {
            Symbol.CopyTo(SymbolTemp, 0);
            SymbolTemp[Symbol.Length] = 0;

            byte[] NameTemp = new byte[30];
            for (int i = 0; i < NameTemp.Length; i++)
            {
                NameTemp[i] = 0;
            }
            // The Symbol array is reused for the encoded name; the fewer-than-30 rule keeps a
            // terminator in the name slot.
            Symbol = Encoding.ASCII.GetBytes(dt.GetName());
            if (Symbol.Length < 30)
            {
                Symbol.CopyTo(NameTemp, 0);
                NameTemp[Symbol.Length] = 0;


            byte[] timestamp = BitConverter.GetBytes(dt.timeStamp);

            byte[] year = BitConverter.GetBytes(dt.year);

            byte[] month = new byte[1];
            month[0] = dt.month;

            byte[] day = new byte[1];
            day[0] = dt.day;

            byte[] hour = new byte[1];
            hour[0] = dt.hour;

            byte[] min = new byte[1];
            min[0] = dt.min;

            byte[] sec = new byte[1];
            sec[0] = dt.sec;

            byte[] msec = BitConverter.GetBytes(dt.msec);

            byte[] interval = BitConverter.GetBytes(dt.interval);

            byte[] open = BitConverter.GetBytes(dt.open);

            byte[] high = BitConverter.GetBytes(dt.high);

            byte[] low = BitConverter.GetBytes(dt.low);

            byte[] close = BitConverter.GetBytes(dt.close);

            byte[] volume = BitConverter.GetBytes(dt.volume);

            byte[] average = BitConverter.GetBytes(dt.average);

                // 15 + 30 + 4 + 2 + 5 + 2 + 2 + 24 = 84, matching RecordSize.
                int bufSize = SymbolTemp.Length + NameTemp.Length + timestamp.Length + year.Length + month.Length + day.Length + hour.Length + min.Length + sec.Length 
                    + msec.Length + interval.Length 
                    + open.Length + high.Length + low.Length + close.Length + volume.Length + average.Length;

                retbyt = new byte[bufSize];
                int iter = 0;

                // Pieces are copied in the order ParseAt reads them; changing the order on one
                // side alone breaks the round trip.
                SymbolTemp.CopyTo(retbyt, iter);
                iter += SymbolTemp.Length;

                NameTemp.CopyTo(retbyt, iter);
                iter += NameTemp.Length;

                timestamp.CopyTo(retbyt, iter);
                iter += timestamp.Length;

                year.CopyTo(retbyt, iter);
                iter += year.Length;


                month.CopyTo(retbyt, iter);
                iter += month.Length;

                day.CopyTo(retbyt, iter);
                iter += day.Length;


                hour.CopyTo(retbyt, iter);
                iter += hour.Length;

                min.CopyTo(retbyt, iter);
                iter += min.Length;


                sec.CopyTo(retbyt, iter);
                iter += sec.Length;

                msec.CopyTo(retbyt, iter);
                iter += msec.Length;

                interval.CopyTo(retbyt, iter);
                iter += interval.Length;


                open.CopyTo(retbyt, iter);
                iter += open.Length;
                
                high.CopyTo(retbyt, iter);
                iter += high.Length;

                low.CopyTo(retbyt, iter);
                iter += low.Length;

                close.CopyTo(retbyt, iter);
                iter += close.Length;

                volume.CopyTo(retbyt, iter);
                iter += volume.Length;

                average.CopyTo(retbyt, iter);
                iter += average.Length;
            }
        }
        return retbyt;

    }
    /// <summary>
    /// Implement IComparable CompareTo method
    /// </summary>
    public int CompareTo(HistoryRecord Data)
    {
        // Orders by name alone with culture-sensitive string comparison, so two bars of the same
        // name compare equal whatever their time or prices; this record's name must not be null.
        return this.name.CompareTo(Data.name);
    }

    /// <summary>
    /// Gives year, month, day, hour, minute and second, then open, high, low and close, joined by
    /// one looked-up separator except between second and open, where another looked-up string is
    /// used. Millisecond, volume, average, symbol and name are left out.
    /// </summary>
    public override string ToString()
    {
        string str;
        str = this.year.ToString() + StringTable.LookupString(130615524) + this.month + StringTable.LookupString(130615524) + this.day + StringTable.LookupString(130615524) + this.hour + StringTable.LookupString(130615524) + this.min + StringTable.LookupString(130615524) + this.sec + StringTable.LookupString(130615946) + this.open + StringTable.LookupString(130615524) + this.high + StringTable.LookupString(130615524) + this.low + StringTable.LookupString(130615524) + this.close;
        return str;
    }
}
