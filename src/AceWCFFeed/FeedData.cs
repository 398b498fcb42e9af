using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AceWCFFeed
{
    /// <summary>
    /// One answer to GetFeedData: a list of ticks or bars with what they are (Command), whether
    /// the call worked (Status) and the data folder they belong to. DataList starts empty.
    /// </summary>
    [DataContract]
    public sealed class FeedData
    {
        public FeedData()
        {
            this.DataList = new List<FeedTickData>();
        }

        [DataMember]
        public List<FeedTickData> DataList { get; set; }

        [DataMember]
        public FeedCommandType Command { get; set; }

        /// <summary>
        /// Bar length in seconds.
        /// </summary>
        [DataMember]
        public uint Periodicity { get; set; }

        [DataMember]
        public OpStatusType Status { get; set; }

        /// <summary>
        /// The data folder the host serves.
        /// </summary>
        [DataMember]
        public string Database { get; set; }

        /// <summary>
        /// True when a backfill was split and more chunks of it wait for the next call.
        /// </summary>
        [DataMember]
        public bool MoreBackfillDataAvailable { get; set; }
    }
}
