/*
 * Holds one configuration record: title, key, two offsets, OHLC values with volume and range, a
 * numeric date and time key, and an active flag. Clone copies all thirteen fields into a new
 * instance. SetDateTime derives the two integer keys from a DateTime through string-table formats.
 * ToString renders title, keys and values.
 */
using System;

internal sealed class SensorConfig
{
	/// <summary>
	/// Read once per instance when startOffset is initialised, so changing it affects only
	/// instances created afterwards.
	/// </summary>
	internal static int DefaultOffset = -100;

	private string title;

	private string key;

	private long startOffset = DefaultOffset;

	private long endOffset = -1000L;

	private float open;

	private float high;

	private float low;

	private float close;

	private float volume;

	private float range;

	private int dateKey;

	private int timeKey;

	private bool isActive;

	/// <summary>
	/// Strings are shared by reference and value fields are copied, so editing the clone leaves the
	/// source unchanged.
	/// </summary>
	internal SensorConfig Clone()
	{
		SensorConfig result = new SensorConfig();
		result.title = title;
		result.key = key;
		result.startOffset = startOffset;
		result.endOffset = endOffset;
		result.open = open;
		result.high = high;
		result.low = low;
		result.close = close;
		result.volume = volume;
		result.range = range;
		result.dateKey = dateKey;
		result.timeKey = timeKey;
		result.isActive = isActive;
		return result;
	}

	internal bool IsActive()
	{
		return isActive;
	}

	internal void SetActive(bool value)
	{
		isActive = value;
	}

	internal string GetTitle()
	{
		return title;
	}

	internal void SetTitle(string value)
	{
		title = value;
	}

	internal string GetKey()
	{
		return key;
	}

	internal void SetKey(string value)
	{
		key = value;
	}

	internal int GetDateKey()
	{
		return dateKey;
	}

	internal void SetDateKey(int value)
	{
		dateKey = value;
	}

	internal int GetTimeKey()
	{
		return timeKey;
	}

	internal void SetTimeKey(int value)
	{
		timeKey = value;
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

	internal float GetRange()
	{
		return range;
	}

	internal void SetRange(float value)
	{
		range = value;
	}

	internal long GetStartOffset()
	{
		return startOffset;
	}

	internal void SetStartOffset(long value)
	{
		startOffset = value;
	}

	internal long GetEndOffset()
	{
		return endOffset;
	}

	internal void SetEndOffset(long value)
	{
		endOffset = value;
	}

	/// <summary>
	/// Only year, month, day, hour and minute are used. Both keys are reset to zero first, so if
	/// the formatted date or time text does not parse as an int, the error is logged and both stay
	/// zero. A date failure skips the time parse.
	/// </summary>
	internal void SetDateTime(DateTime value)
	{
		string dateText = string.Format(StringTable.LookupString(130642860), value.Year, value.Month, value.Day);
		string timeText = string.Format(StringTable.LookupString(130667129), value.Hour, value.Minute);
		int parsedDate = 0;
		int parsedTime = 0;
		dateKey = 0;
		timeKey = 0;
		if (!int.TryParse(dateText, out parsedDate))
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130667115) + dateText, new object[0]);
		}
		else if (!int.TryParse(timeText, out parsedTime))
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130667023) + timeText, new object[0]);
		}
		else
		{
			dateKey = parsedDate;
			timeKey = parsedTime;
		}
	}

	public override string ToString()
	{
		string result = string.Format(StringTable.LookupString(130667043), title, dateKey, timeKey, open, high, low, close, volume);
		return result;
	}
}
