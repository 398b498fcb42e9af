/*
 * Holds a list of TrackRecord items, a name, a timestamp, two byte counters and a TickDataKind
 * source, each behind a get/set pair. Until a setter is called, the list and the name are null and
 * the counters are 0.
 */
using System;
using System.Collections.Generic;

internal sealed class TickMessage
{
	private List<TrackRecord> items;

	private string name;

	private DateTime timestamp;

	/// <summary>
	/// Nothing in this class ties this value to totalBytes, so callers must keep the two consistent
	/// themselves.
	/// </summary>
	private long byteCount;

	private long totalBytes;

	private TickDataKind source;

	internal TickMessage()
	{
	}

	public List<TrackRecord> GetItems()
	{
		return items;
	}

	public void SetItems(List<TrackRecord> value)
	{
		items = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public DateTime GetTimestamp()
	{
		return timestamp;
	}

	public void SetTimestamp(DateTime value)
	{
		timestamp = value;
	}

	public long GetByteCount()
	{
		return byteCount;
	}

	public void SetByteCount(long value)
	{
		byteCount = value;
	}

	public long GetTotalBytes()
	{
		return totalBytes;
	}

	public void SetTotalBytes(long value)
	{
		totalBytes = value;
	}

	public TickDataKind GetSource()
	{
		return source;
	}

	public void SetSource(TickDataKind value)
	{
		source = value;
	}
}
