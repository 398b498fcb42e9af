/*
 * Holds one market record (symbol, segment, timestamp, six float values, source id and sequence
 * number) and converts it to and from two wire forms. The text form is a comma-separated line
 * whose time is whole seconds after 1 January 2010. The binary form is a length-prefixed record
 * that stores the full DateTime ticks. ParseQuote reads the text form and ToString writes it.
 * Serialize and SerializeAll write the binary form, and DeserializeAt and DeserializeAll read it
 * back, the latter walking a buffer of records laid back to back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public sealed class Quote
{
    private string segment;
    private string symbol;
    private DateTime timestamp;
    /// <summary>
    /// Price fields start at -1, which ToString and the watchlist feed treat as unusable because
    /// both require open, high, low and close above zero; openInterest starts at 0.
    /// </summary>
    private float open = -1f;
    private float high = -1f;
    private float low = -1f;
    private float close = -1f;
    private float volume = -1f;
    private float openInterest;
    /// <summary>
    /// Shared by all instances and filled by the first constructor call: ticksPerSecond becomes
    /// 10,000,000 and baseSeconds the whole seconds from 0001-01-01 to 2010-01-01, which is
    /// 63,397,900,800.
    /// </summary>
    private static long baseSeconds;
    private static long ticksPerSecond;
    private long sourceId = -1L;
    private long sequenceNumber;

    public Quote()
    {
        // Every other constructor chains here, so any existing Quote guarantees ticksPerSecond is
        // nonzero before ToString divides by it.
        if (baseSeconds <= 0L || ticksPerSecond <= 0L)
        {
            Quote.baseSeconds = 0L;
            System.DateTime dt1 = new System.DateTime(2010, 1, 1, 0, 0, 0);
            System.DateTime dt2 = new System.DateTime(2010, 1, 1, 0, 0, 1);
            Quote.ticksPerSecond = dt2.Ticks - dt1.Ticks;
            Quote.baseSeconds = dt1.Ticks / Quote.ticksPerSecond;
        }
    }

    /// <summary>
    /// secs counts seconds after 2010-01-01 00:00:00, matching the text form, so 3600 gives
    /// 01:00:00 that day. The values land in the fields by position: bidp to open, bidq to high,
    /// askp to low, askq to close, ltp to volume and ltq to openInterest.
    /// </summary>
    public Quote(string comboRT, long secs, float bidp, float bidq, float askp, float askq, float ltp, float ltq) : this()
    {
        symbol = comboRT.ToString();
        open = bidp;
        high = bidq;
        low = askp;
        close = askq;
        volume = ltp;
        openInterest = ltq;

        System.DateTime baseData = new System.DateTime(2010, 1, 1, 0, 0, 0);
        timestamp = baseData.AddSeconds(secs);
    }

    /// <summary>
    /// Uses the same positional mapping as the seconds constructor but takes the DateTime as given;
    /// DeserializeAt uses this form because the binary record holds raw ticks.
    /// </summary>
    public Quote(string comboRT, System.DateTime timestamp, float bidp, float bidq, float askp, float askq, float ltp, float ltq) : this()
    {
        symbol = comboRT.ToString();
        open = bidp;
        high = bidq;
        low = askp;
        close = askq;
        volume = ltp;
        openInterest = ltq;
        this.timestamp = timestamp;
    }

    public long GetSourceId()
    {
        return sourceId;
    }

    public void SetSourceId(long sequence)
    {
        sourceId = sequence;
    }

    public string GetSegment()
    {
        return segment;
    }

    public void SetSegment(string segmnet)
    {
        segment = segmnet;
    }

    public string GetSymbol()
    {
        return symbol;
    }

    public void SetSymbol(string symbol)
    {
        this.symbol = symbol;
    }

    public DateTime GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(System.DateTime timestamp)
    {
        this.timestamp = timestamp;
    }

    public float GetOpen()
    {
        return open;
    }

    public void SetOpen(float bidp)
    {
        open = bidp;
    }

    public float GetHigh()
    {
        return high;
    }

    public void SetHigh(float bidq)
    {
        high = bidq;
    }

    public float GetLow()
    {
        return low;
    }

    public void SetLow(float askp)
    {
        low = askp;
    }

    public float GetClose()
    {
        return close;
    }

    public void SetClose(float askq)
    {
        close = askq;
    }

    public float GetVolume()
    {
        return volume;
    }

    public void SetVolume(float ltp)
    {
        volume = ltp;
    }

    public float GetOpenInterest()
    {
        return openInterest;
    }

    public void SetOpenInterest(float ltq)
    {
        openInterest = ltq;
    }

    public long GetSequenceNumber()
    {
        return sequenceNumber;
    }

    public void SetSequenceNumber(long sequenceNumber)
    {
        this.sequenceNumber = sequenceNumber;
    }

    /// <summary>
    /// Copies only the six numeric values; symbol, segment, timestamp, source id and sequence
    /// number stay as they were on target, and a null target is ignored.
    /// </summary>
    public void CopyPricesTo(Quote target)
    {
        if (target == null)
        {
            return;
        }
        target.close = close;
        target.high = high;
        target.low = low;
        target.openInterest = openInterest;
        target.open = open;
        target.volume = volume;
    }

    /// <summary>
    /// Never returns normally; every call throws an Exception whose message comes from StringTable.
    /// </summary>
    public static System.DateTime ThrowUnsupportedTimestamp(int v)
    {
        throw new Exception(StringTable.LookupString(130618706));
    }

    /// <summary>
    /// Needs at least seven comma-separated fields: the symbol, seconds after 2010-01-01, five
    /// floats read with the invariant culture, and an optional eighth float. Empty input, too few
    /// fields or a bad field among the second to seventh is logged and yields null. For
    /// "ABC,1000,1,2,3,4,5" the result has timestamp 2010-01-01 00:16:40 and openInterest 0.
    /// </summary>
    public static Quote ParseQuote(string strData)
    {
        Quote rtData = null;
        if (!string.IsNullOrEmpty(strData))
        {
            string[] dataArray = strData.Split(new char[] { ',' });
            if (dataArray.Length < 7)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618696), new object[] { strData });
            }
            else
            {
                float lastBidPrice = -1f;
                float lastBidQty = -1f;

                float lastAskPrice = -1f;
                float lastAskQty = -1f;
                float lastTradedPrice = -1f;
                float lastTradedQty = 0f;

                long utcTicks = 0L;
                if (!long.TryParse(dataArray[1], out utcTicks))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618731), new object[] { strData });
                }
                else if (!float.TryParse(dataArray[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lastBidPrice))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618731), new object[] { strData });
                }
                else if (!float.TryParse(dataArray[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lastBidQty))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618632), new object[] { strData });
                }
                else if (!float.TryParse(dataArray[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lastAskPrice))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618665), new object[] { strData });
                }
                else if (!float.TryParse(dataArray[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lastAskQty))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130619087), new object[] { strData });
                }
                else if (!float.TryParse(dataArray[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lastTradedPrice))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130619119), new object[] { strData });
                }
                else
                {
                    if (dataArray.Length > 7)
                    {
                        // A bad eighth field is only logged; TryParse leaves lastTradedQty at 0
                        // and the quote is still returned.
                        if (!float.TryParse(dataArray[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lastTradedQty))
                        {
                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130619022), new object[] { strData });
                        }
                    }
                    
                    DateTime dtTimeStamp = new DateTime(2010, 1, 1, 0, 0, 0);
                    dtTimeStamp = dtTimeStamp.AddSeconds(utcTicks);

                    rtData = new Quote();
                    rtData.symbol = dataArray[0];
                    rtData.timestamp = dtTimeStamp;
                    rtData.open = lastBidPrice;
                    rtData.high = lastBidQty;
                    rtData.low = lastAskPrice;
                    rtData.close = lastAskQty;
                    rtData.volume = lastTradedPrice;
                    rtData.openInterest = lastTradedQty;
                }
            }
        }
        return rtData;
    }

    /// <summary>
    /// Writes the form ParseQuote reads: the symbol, seconds after 2010-01-01, the six values in
    /// field order and a trailing comma, so ParseQuote sees an empty ninth field and ignores it.
    /// Returns null when open, high, low or close is not above zero, which includes the -1
    /// defaults.
    /// </summary>
    public override string ToString()
    {
        if (this.close <= 0f || this.high <= 0f || this.open <= 0f || this.low <= 0f)
        {
            return null;
        }
        StringBuilder sb = new StringBuilder();
        // Whole seconds since 0001-01-01 minus baseSeconds gives seconds since 2010-01-01;
        // 2010-01-01 00:16:40 yields 1000, and any sub-second part is truncated.
        long secs = this.timestamp.Ticks / ticksPerSecond;
        secs -= Quote.baseSeconds;
        // Compares segment against two StringTable values, ignoring case. On a match, that value
        // is prefixed to the symbol, so the written symbol no longer equals the plain one.
        if (string.Compare(segment, StringTable.LookupString(130621495), true) == 0)
        {
            sb.Append(StringTable.LookupString(130621495) + this.symbol);
        }
        else if (string.Compare(segment, StringTable.LookupString(130619053), true) == 0)
        {
            sb.Append(StringTable.LookupString(130619053) + this.symbol);
        }
        else
        {
            sb.Append(this.symbol);
        }
        sb.Append(',');
        sb.Append(secs.ToString());
        sb.Append(',');
        sb.Append(this.open.ToString(CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(this.high.ToString(CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(this.low.ToString(CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(this.close.ToString(CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(this.volume.ToString(CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(this.openInterest.ToString(CultureInfo.InvariantCulture));
        sb.Append(',');
        return sb.ToString();
    }

    /// <summary>
    /// Byte 0 holds the record length, followed by the ASCII symbol, 8 bytes of timestamp ticks,
    /// and then open, high, low, close, volume and openInterest as 4-byte floats in the machine's
    /// byte order. For symbol "ABC" the record is 36 bytes, with ticks at offset 4 and floats at
    /// 12, 16, 20, 24, 28 and 32.
    /// </summary>
    public static byte[] Serialize(Quote data)
    {
        byte[] bSymbol = System.Text.Encoding.ASCII.GetBytes(data.symbol);
        int symbolBytes = bSymbol.Length;

        byte numberBytes = (byte)(1 + symbolBytes + 8 + 24);
        byte[] result = new byte[numberBytes];

        byte[] bTime = BitConverter.GetBytes(data.timestamp.Ticks);
        byte[] bbidp = BitConverter.GetBytes(data.open);
        byte[] bbidq = BitConverter.GetBytes(data.high);
        byte[] baskp = BitConverter.GetBytes(data.low);
        byte[] baskq = BitConverter.GetBytes(data.close);
        byte[] bltp = BitConverter.GetBytes(data.volume);
        byte[] bltq = BitConverter.GetBytes(data.openInterest);

        result[0] = numberBytes;
        bSymbol.CopyTo(result, 1);
        bTime.CopyTo(result, 1 + symbolBytes);
        bbidp.CopyTo(result, 1 + symbolBytes + 8);
        bbidq.CopyTo(result, 1 + symbolBytes + 8 + 4);
        baskp.CopyTo(result, 1 + symbolBytes + 8 + 8);
        baskq.CopyTo(result, 1 + symbolBytes + 8 + 12);
        bltp.CopyTo(result, 1 + symbolBytes + 8 + 16);
        bltq.CopyTo(result, 1 + symbolBytes + 8 + 20);
        return result;
    }

    /// <summary>
    /// Concatenates the serialized records with no separator; each record's own length byte is what
    /// lets DeserializeAll split them again.
    /// </summary>
    public static byte[] SerializeAll(List<Quote> list)
    {
        List<byte[]> lstArray = new List<byte[]>();
        int totalBytes = 0;

        for (int i = 0; i < list.Count; i++)
        {
            byte[] x = Quote.Serialize(list[i]);
            if (x != null)
            {
                lstArray.Add(x);
                totalBytes += x.Length;
            }
        }

        byte[] result = new byte[totalBytes];
        int index = 0;
        for (int i = 0; i < lstArray.Count; i++)
        {
            lstArray[i].CopyTo(result, index);
            index += lstArray[i].Length;
        }

        return result;
    }

    /// <summary>
    /// Reads one record whose length byte sits at index; the symbol length is that byte minus 33,
    /// so a length byte of 36 gives a three-character symbol. Returns null unless the record is at
    /// least 33 bytes, fits within maxLength and the array, and the array holds at least 34 bytes.
    /// </summary>
    public static Quote DeserializeAt(byte[] data, int index, int maxLength)
    {
        Quote newData = null;

        byte num = data[index];
        if (data.Length >= index + maxLength && maxLength >= num && num >= 1 + 8 + 24 && data.Length >= 34)
        {
            int symLength = num - (1 + 8 + 24);

            string symbol = Encoding.ASCII.GetString(data, 1 + index, symLength);
            long utcDtTick = BitConverter.ToInt64(data, 1 + index + symLength);
            float fPrice = BitConverter.ToSingle(data, 1 + index + symLength + 8);
            float fUnits = BitConverter.ToSingle(data, 1 + index + symLength + 8 + 4);
            float fAskPrice = BitConverter.ToSingle(data, 1 + index + symLength + 8 + 8);
            float fAskUnits = BitConverter.ToSingle(data, 1 + index + symLength + 8 + 12);
            float fLtp = BitConverter.ToSingle(data, 1 + index + symLength + 8 + 16);
            float fLtq = BitConverter.ToSingle(data, 1 + index + symLength + 8 + 20);

            DateTime dt = new DateTime(utcDtTick);
            newData = new Quote(symbol, dt, fPrice, fUnits, fAskPrice, fAskUnits, fLtp, fLtq);
        }
        return newData;
    }

    /// <summary>
    /// maxLength is a byte budget shared across records and reduced by each length byte. The walk
    /// stops at a zero length byte or at one larger than the remaining budget. With two 36-byte
    /// records and maxLength 50, the first is decoded, the budget drops to 14, and the second is
    /// left unread. A record that DeserializeAt rejects is skipped, but its bytes are still stepped
    /// over.
    /// </summary>
    public static List<Quote> DeserializeAll(byte[] data, int maxLength)
    {
        List<Quote> list = new List<Quote>();

        int index = 0;
        while (index < data.Length)
        {
            int lenPacket = data[index];
            if (lenPacket <= 0 || lenPacket > maxLength || maxLength <= 0)
            {
                break;
            }
            Quote d = Quote.DeserializeAt(data, index, maxLength);
            index += lenPacket;
            maxLength -= lenPacket;
            if (d != null)
            {
                list.Add(d);
            }
        }

        return list;
    }

    /// <summary>
    /// Round-trips one quote through Serialize and DeserializeAt, then four through SerializeAll
    /// and DeserializeAll; the results are neither compared nor returned.
    /// </summary>
    public static void RunRoundTripTest()
    {
        Quote d2 = new Quote(StringTable.LookupString(130618960), DateTime.Now, 10.1f, 10.5F, 10F, 10.3F, 1000, 2000);
        byte[] x = Quote.Serialize(d2);
        Quote d = Quote.DeserializeAt(x, 0, x.Length);

        List<Quote> _data = new List<Quote>();
        _data.Add(d2);
        _data.Add(d);
        _data.Add(new Quote(StringTable.LookupString(130618960), DateTime.Now.AddMinutes(1), 11.1f, 11.5F, 11F, 11.3F, 3000, 4000));
        _data.Add(new Quote(StringTable.LookupString(130618960), DateTime.Now.AddMinutes(8), 12.1f, 12.5F, 12F, 12.3F, 2000, 5000));

        x = Quote.SerializeAll(_data);
        Quote.DeserializeAll(x, x.Length);
    }
}
