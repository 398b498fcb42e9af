/*
 * Turns incoming records into TradeSignal lists. Live position records are filtered by price and
 * change, and history records are copied one to one with a rebuilt timestamp. Null or empty input
 * gives an empty list rather than null.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

internal sealed class RecordConverter
{
	internal static List<TradeSignal> BuildPositionItems(TickMessage message, bool includeAll)
	{
		List<TradeSignal> signals = new List<TradeSignal>();
		if (message.GetItems() != null && message.GetItems().Count > 0)
		{
			foreach (TrackRecord record in message.GetItems())
			{
				if (record.CurrentPrice() <= 0f)
					continue;

				// Keeps a priced record if its price moved, its delta is positive or it is locked.
				// Example: price 10, prior 10, delta 0 and unlocked is skipped; delta 2 keeps it.
				if ((record.CurrentPrice() != record.PriorPrice()) || !(record.Delta() <= 0f) || (record.IsLocked() == true))
				{
					TradeSignal signal = new TradeSignal();
					signal.SetValue(record.Title().ToString());
					signal.SetValue(record.CurrentPrice());
					signal.SetAmount(record.Delta());

					signals.Add(signal);
				}
			}
		}

		return signals;
	}

	internal static List<TradeSignal> BuildRecordItems(List<HistoryRecord> records)
	{
		List<TradeSignal> signals = new List<TradeSignal>();
		if (records != null && records.Count > 0)
		{
			foreach (HistoryRecord o in records)
			{
				TradeSignal signal = new TradeSignal();
				// Out-of-range parts, such as month 13, make the DateTime constructor throw, which
				// ends the whole conversion.
				DateTime dtm = new DateTime((int)o.GetYear(), (int)o.GetMonth(), (int)o.GetDay(), (int)o.GetHour(), (int)o.GetMinute(), (int)o.GetSecond(), (int)o.GetMillisecond());
				signal.SetValue(o.GetName());
				signal.SetValue(o.GetClose());
				signal.SetAmount(o.GetVolume());
				signal.SetValue(dtm);

				signals.Add(signal);
			}
		}

		return signals;	
	} 
}
