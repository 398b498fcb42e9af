using System;
using System.ServiceModel;

namespace AceWCFFeed
{
    /// <summary>
    /// The feed service that client programs call over net.tcp. A client connects with its
    /// handshake, polls GetFeedData with the id it got back, may ask for a backfill, and
    /// disconnects with the same id.
    /// </summary>
    [ServiceContract]
    public interface IFeedMain
    {
        /// <summary>
        /// Takes "hash;dataFolder" and returns the client's id, or an empty string when the hash
        /// does not match.
        /// </summary>
        [OperationContract]
        string Connect(string clientAddress);

        /// <summary>
        /// Returns the next backfill chunk queued for the client, else the ticks changed since its
        /// last call; Status is Failure for an unknown id.
        /// </summary>
        [OperationContract]
        FeedData GetFeedData(string clientAddress);

        /// <summary>
        /// Asks the program to backfill a ticker of an exchange in bars of periodicity seconds,
        /// from the given day on; the result comes later through GetFeedData.
        /// </summary>
        [OperationContract]
        void InitiateBackfill(string clientAddress, string ticker, string exchange, uint periodicity, DateTime fromDate);

        /// <summary>
        /// Forgets the client's id and answers whether it was known.
        /// </summary>
        [OperationContract]
        bool Disconnect(string clientAddress);
    }
}
