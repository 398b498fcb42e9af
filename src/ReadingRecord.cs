/*
 * Holds one named reading: code, timestamp, open, high, low, close, volume and spread, with plain
 * getters and setters.
 */
using System;

internal sealed class ReadingRecord
{
	private string name;

	private string code;

	private DateTime timestamp;

	private float open;

	private float high;

	private float low;

	private float close;

	private float volume;

	private float spread;

	internal string GetName()
	{
		return name;
	}

	internal void SetName(string value)
	{
		name = value;
	}

	internal string GetCode()
	{
		return code;
	}

	internal void SetCode(string value)
	{
		code = value;
	}

	internal float GetOpen()
	{
		return open;
	}

	internal void SetOpen(float value)
	{
		open = value;
	}

	internal float GetHigh()
	{
		return high;
	}

	internal void SetHigh(float value)
	{
		high = value;
	}

	internal float GetLow()
	{
		return low;
	}

	internal void SetLow(float value)
	{
		low = value;
	}

	internal float GetClose()
	{
		return close;
	}

	internal void SetClose(float value)
	{
		close = value;
	}

	internal float GetVolume()
	{
		return volume;
	}

	internal void SetVolume(float value)
	{
		volume = value;
	}

	internal float GetSpread()
	{
		return spread;
	}

	internal void SetSpread(float value)
	{
		spread = value;
	}

	internal DateTime GetTimestamp()
	{
		return timestamp;
	}

	internal void SetTimestamp(DateTime value)
	{
		timestamp = value;
	}

	/// <summary>
	/// Formats name, date, hour and minute, then open, high, low, close and volume with
	/// string-table formats. Code, spread and the timestamp's seconds are not passed to the format.
	/// </summary>
	public override string ToString()
	{
		string datePart = string.Format(StringTable.LookupString(130642860), timestamp.Year, timestamp.Month, timestamp.Day);
		string timePart = string.Format(StringTable.LookupString(130667470), timestamp.Hour, timestamp.Minute);
		string format = StringTable.LookupString(130667514);
		object[] args = new object[8]
		{
			name,
			datePart,
			timePart,
			open,
			high,
			low,
			close,
			volume
		};
		string result = string.Format(format, args);
		return result;
	}
}
