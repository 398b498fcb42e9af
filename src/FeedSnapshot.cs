/*
 * Holds one feed snapshot's source, payload, timestamp, sequence number and FeedData items behind
 * plain getters and setters, with no checks or copying.
 */
using System;
using System.Collections.Generic;
using AceWCFFeed;

sealed internal class FeedSnapshot
{
    private string source;

    private DateTime timestamp;
    private Int64 sequence;

    private string payload;

    /// <summary>
    /// Starts empty, so GetItems returns a list rather than null unless SetItems is passed null.
    /// </summary>
    private List<FeedData> items = new List<FeedData>();

    internal FeedSnapshot()
    {
    }

    internal string GetSource()
    {
        return source;
    }
    internal void SetSource(string value)
    {
        source = value;
    }
    internal string GetPayload()
    {
        return payload;
    }
    internal void SetPayload(string value)
    {
        payload = value;
    }
    internal DateTime GetTimestamp()
    {
        return timestamp;
    }
    internal void SetTimestamp(DateTime value)
    {
        timestamp = value;
    }
    internal Int64 GetSequence()
    {
        return sequence;
    }
    internal void SetSequence(Int64 value)
    {
        sequence = value;
    }
    /// <summary>
    /// Returns the stored list itself, so a caller's changes show up in this snapshot.
    /// </summary>
    internal List<FeedData> GetItems()
    {
        return items;
    }
    internal void SetItems(List<FeedData> value)
    {
        items = value;
    }
}
