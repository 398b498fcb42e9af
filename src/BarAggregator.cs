/*
 * Folds streaming price records into one open/high/low/close bar per instrument key and interval,
 * and turns history records or finished bars into Bar rows. AddRecords updates the entries in
 * pendingBars and marks them dirty. GetPendingRecords hands out the dirty ticks, and
 * ClearPendingFlags resets the flags, so a caller runs these three in that order on each cycle.
 * ResampleRecords merges runs of history records into coarser buckets. Both ToSummaryRows
 * overloads drop rows whose high and low do not bound open and close.
 */
using System;
using System.Collections.Generic;

internal sealed class BarAggregator
{
	/// <summary>
	/// Accumulator for one key; only the nested tick is handed out. bucketIndex starts at -1, so
	/// the first record opens a bucket. baseOffset keeps that bucket's starting PreviousValue for
	/// the volume difference.
	/// </summary>
	private sealed class PendingBar : Tick
	{
		internal float baseOffset;

		internal bool isDirty;

		internal long bucketIndex = -1L;

		internal Tick tick = new Tick();
	}

	/// <summary>
	/// Bucket boundaries are counted in whole intervals from this instant, so a 300-second interval
	/// aligns bars to :00, :05 and :10 past each hour.
	/// </summary>
	private static DateTime Epoch = new DateTime(1970, 1, 1);

	private bool includeUnchanged;

	private object context;

	private int baseIntervalSeconds = 60;

	private int intervalSeconds = -1;

	private Dictionary<string, PendingBar> pendingBars = new Dictionary<string, PendingBar>();

	internal BarAggregator(int seconds)
	{
		intervalSeconds = seconds;
		includeUnchanged = AccountProvider.GetFlagB();
		// Requires whole minutes: 300 passes, 90 throws.
		if (intervalSeconds % baseIntervalSeconds != 0L)
		{
			throw new Exception(StringTable.LookupString(130594925));
		}
	}

	internal int GetIntervalSeconds()
	{
		return intervalSeconds;
	}

	/// <summary>
	/// The multiple-of-60 check from the constructor is not applied here.
	/// </summary>
	internal void SetIntervalSeconds(int seconds)
	{
		intervalSeconds = seconds;
	}

	internal int GetIntervalMinutes()
	{
		return intervalSeconds / 60;
	}

	internal object GetContext()
	{
		return context;
	}

	internal void SetContext(object value)
	{
		context = value;
	}

	internal void RefreshEnabled()
	{
		includeUnchanged = AccountProvider.GetFlagB();
	}

	internal void AddRecords(TickMessage message)
	{
		string key;
		PendingBar pending;
		long bucket;
		DateTime bucketStart;
		foreach (TrackRecord record in message.GetItems())
		{
			// A record passes if its price moved, its delta is nonzero, unchanged records are
			// enabled, or it is locked. Prices of zero or below and timestamps before 1900 are
			// then dropped.
			if (record.CurrentPrice() != record.PriorPrice() || record.Delta() != 0f || includeUnchanged || record.IsLocked())
			{
				if (!(record.CurrentPrice() <= 0f))
				{
					DateTime timestamp = record.Timestamp();
					if (timestamp.Year < 1900)
					{
						Logger.Info(StringTable.LookupString(130666781), new object[] { record.Timestamp() });
						continue;
					}
					// The two titles are joined without a separator to form the key. The first
					// record for a key creates the entry and fixes its title and category.
					key = record.Title() + record.ShortTitle();
					pending = null;
					if (pendingBars.ContainsKey(key))
					{
						pending = pendingBars[key];
					}
					else
					{
						pending = new PendingBar();
						pending.tick.title = record.Title();
						pending.tick.category = record.ShortTitle();
						pendingBars.Add(key, pending);
					}
					// At the base interval each record replaces the whole bar and keeps its own
					// timestamp, not a bucket start.
					if (baseIntervalSeconds.Equals(intervalSeconds))
					{
						pending.tick.timestamp = record.Timestamp();
						pending.tick.left = record.OpenValue();
						pending.tick.top = record.HighValue();
						pending.tick.width = record.LowValue();
						pending.tick.height = record.CloseValue();
						pending.tick.minWidth = record.AverageValue();
						pending.tick.minHeight = record.Weight();
						pending.isDirty = true;
						continue;
					}
					// Seconds since the epoch divided by the interval and truncated give the
					// bucket: 00:12:30 on the epoch day is 750 s, 750/300 = 2.5, bucket 2, start
					// 00:10:00.
					bucket = (long)(record.Timestamp().Subtract(Epoch).TotalSeconds / (double)intervalSeconds);
					bucketStart = Epoch.AddSeconds(bucket * intervalSeconds);
					// Any change of bucket, earlier or later, restarts the bar from this record.
					if (pending.bucketIndex != bucket)
					{
						pending.tick.timestamp = bucketStart;
						pending.tick.left = record.OpenValue();
						pending.tick.top = record.HighValue();
						pending.tick.width = record.LowValue();
						pending.tick.height = record.CloseValue();
						pending.tick.minWidth = record.AverageValue();
						pending.tick.minHeight = record.Weight();
						pending.bucketIndex = bucket;
						pending.baseOffset = record.PreviousValue();
					}
					else
					{
						if (record.HighValue() > pending.tick.top)
						{
							pending.tick.top = record.HighValue();
						}
						if (record.LowValue() < pending.tick.width)
						{
							pending.tick.width = record.LowValue();
						}
						pending.tick.height = record.CloseValue();
						pending.tick.minHeight = record.Weight();
						// Within a bucket, open stays from the first record, high and low widen,
						// close and weight follow the latest record, and the volume slot becomes
						// LatestValue minus the starting PreviousValue: 1250 against 1000 gives
						// 250.
						pending.tick.minWidth = record.LatestValue() - pending.baseOffset;
					}
					pending.isDirty = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the live tick objects, not copies, so later AddRecords calls change them. On failure
	/// it logs and returns the ticks gathered so far.
	/// </summary>
	internal List<Tick> GetPendingRecords()
	{
		List<Tick> result = new List<Tick>();
		try
		{
			foreach (PendingBar pending in pendingBars.Values)
			{
				if (pending.isDirty)
				{
					result.Add(pending.tick);
				}
			}
		}
		catch (Exception ex)
		{
			Logger.WriteMessage(LogLevel.Error, ex, new object[0]);
		}
		return result;
	}

	internal void ClearPendingFlags()
	{
		try
		{
			foreach (PendingBar pending in pendingBars.Values)
			{
				pending.isDirty = false;
			}
		}
		catch (Exception ex)
		{
			Logger.WriteMessage(LogLevel.Error, ex, new object[0]);
		}
	}

	/// <summary>
	/// Walks records in list order, and only consecutive records in the same bucket merge, whatever
	/// their names. Each bucket takes open, name and symbol from its first record, high and low
	/// over all its records, close and average from its last, and the sum of volumes. Resampling 60
	/// to 300 seconds, records at 10:01, 10:02 and 10:06 give bars at 10:00 and 10:05.
	/// </summary>
	public static List<HistoryRecord> ResampleRecords(int sourceSeconds, int targetSeconds, List<HistoryRecord> records)
	{
		List<HistoryRecord> result = new List<HistoryRecord>();
		HistoryRecord current = null;
		long currentBucket = -1L;
		// targetSeconds must be a whole multiple of sourceSeconds; equal sizes return the input
		// list itself.
		if (targetSeconds % sourceSeconds != 0L)
		{
			throw new Exception(StringTable.LookupString(130594828));
		}
		if (targetSeconds.Equals(sourceSeconds))
		{
			return records;
		}
		try
		{
			for (int index = 0; index < records.Count; index++)
			{
				HistoryRecord record = records[index];
				DateTime recordTime = new DateTime(record.GetYear(), record.GetMonth(), record.GetDay(), record.GetHour(), record.GetMinute(), record.GetSecond());
				long bucket = (long)(recordTime.Subtract(Epoch).TotalSeconds / (double)targetSeconds);
				DateTime bucketStart;
				if (!currentBucket.Equals(bucket))
				{
					// Entering a new bucket stores the finished record first. Time fields come
					// from the bucket start, so milliseconds are zero.
					if (current != null)
					{
						result.Add(current);
					}
					currentBucket = bucket;
					bucketStart = Epoch.AddSeconds(bucket * targetSeconds);
					current = new HistoryRecord();
					current.SetToken((uint)targetSeconds);
					current.SetName(record.GetName());
					current.SetSymbol(record.GetSymbol());
					current.SetYear((ushort)bucketStart.Year);
					current.SetMonth((byte)bucketStart.Month);
					current.SetDay((byte)bucketStart.Day);
					current.SetHour((byte)bucketStart.Hour);
					current.SetMinute((byte)bucketStart.Minute);
					current.SetSecond((byte)bucketStart.Second);
					current.SetMillisecond((ushort)bucketStart.Millisecond);
					current.SetOpen(record.GetOpen());
					current.SetHigh(record.GetHigh());
					current.SetLow(record.GetLow());
					current.SetClose(record.GetClose());
					current.SetVolume(record.GetVolume());
					current.SetAverage(record.GetAverage());
					continue;
				}
				if (record.GetHigh() > current.GetHigh())
				{
					current.SetHigh(record.GetHigh());
				}
				if (record.GetLow() < current.GetLow())
				{
					current.SetLow(record.GetLow());
				}
				current.SetClose(record.GetClose());
				current.SetVolume(current.GetVolume() + record.GetVolume());
				current.SetAverage(record.GetAverage());
			}
		}
		catch (Exception ex)
		{
			Logger.WriteMessage(LogLevel.Error, ex, new object[0]);
		}
		// An exception ends the loop after logging, and the bucket in progress is still added, so
		// the result can be partial.
		if (current != null)
		{
			result.Add(current);
		}
		return result;
	}

	/// <summary>
	/// Keeps ticks whose high is at least open, low and close, whose low is at most all three, and
	/// whose four prices are all nonnegative. Null or empty input gives an empty list, and minWidth
	/// becomes the bar's volume.
	/// </summary>
	internal static List<Bar> ToSummaryRows(List<Tick> ticks)
	{
		List<Bar> bars = new List<Bar>();
		if (ticks != null && ticks.Count != 0)
		{
			for (int index = 0; index < ticks.Count; index++)
			{
				Tick tick = ticks[index];
				Bar bar = new Bar();
				if (!(tick.top < tick.left) && !(tick.top < tick.width) && !(tick.top < tick.height) && !(tick.width > tick.left) && !(tick.width > tick.top) && !(tick.width > tick.height) && !(tick.left < 0.0) && !(tick.top < 0.0) && !(tick.width < 0.0) && !(tick.height < 0.0))
				{
					bar.Symbol(tick.title);
					bar.Venue(tick.category);
					bar.High(tick.top);
					bar.Open(tick.left);
					bar.Low(tick.width);
					bar.Close(tick.height);
					bar.Volume(tick.minWidth);
					bar.Time(tick.timestamp);
					bars.Add(bar);
				}
			}
		}
		return bars;
	}

	/// <summary>
	/// Applies the same range check as the tick overload but not the nonnegative test. The name is
	/// uppercased, and the bar time drops seconds.
	/// </summary>
	internal static List<Bar> ToSummaryRows(List<HistoryRecord> records)
	{
		List<Bar> bars = new List<Bar>();
		if (records != null && records.Count != 0)
		{
			for (int index = 0; index < records.Count; index++)
			{
				HistoryRecord record = records[index];
				Bar bar = new Bar();
				if (!(record.GetHigh() < record.GetOpen()) && !(record.GetHigh() < record.GetLow()) && !(record.GetHigh() < record.GetClose()) && !(record.GetLow() > record.GetOpen()) && !(record.GetLow() > record.GetHigh()) && !(record.GetLow() > record.GetClose()))
				{
					bar.Symbol(record.GetName().ToUpper());
					bar.Venue(record.GetSymbol());
					bar.Open(record.GetOpen());
					bar.High(record.GetHigh());
					bar.Low(record.GetLow());
					bar.Close(record.GetClose());
					bar.Volume(record.GetVolume());
					bar.Time(new DateTime(record.GetYear(), record.GetMonth(), record.GetDay(), record.GetHour(), record.GetMinute(), 0));
					bars.Add(bar);
				}
			}
		}
		return bars;
	}
}
