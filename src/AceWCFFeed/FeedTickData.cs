using System;
using System.Runtime.Serialization;

namespace AceWCFFeed
{
    /// <summary>
    /// One ticker's latest tick or one bar: its name (Alias), its exchange, time, prices, volume
    /// and open interest.
    /// </summary>
    [DataContract]
    public sealed class FeedTickData
    {
        public FeedTickData(string alias, string exchange, DateTime tickDate, float open, float high, float low, float close, float volume, float oi)
        {
            this.Alias = alias;
            this.Exchange = exchange;
            this.TickDate = tickDate;
            this.Open = open;
            this.High = high;
            this.Low = low;
            this.Close = close;
            this.Volume = volume;
            this.OI = oi;
        }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public string Exchange { get; set; }

        [DataMember]
        public DateTime TickDate { get; set; }

        [DataMember]
        public float Open { get; set; }

        [DataMember]
        public float High { get; set; }

        [DataMember]
        public float Low { get; set; }

        [DataMember]
        public float Close { get; set; }

        [DataMember]
        public float Volume { get; set; }

        [DataMember]
        public float OI { get; set; }

        /// <summary>
        /// The host's update count when this tick last changed; the host keeps it for itself and
        /// does not send it.
        /// </summary>
        public long UpdateCounter { get; set; }
    }
}
