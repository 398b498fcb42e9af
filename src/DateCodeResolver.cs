/*
 * Turns an input string into a label, chosen by a kind string that is compared case-insensitively
 * with three lookup strings. One kind parses a date from the input and names it by whether it is
 * the current, next or following monthly expiry from ScheduleParser. Another matches the input
 * against TimetableCache labels after removing two substrings from both sides. The third defers to
 * ExpiryCalendar.
 */
using System;

internal sealed class DateCodeResolver
{
	public DateCodeResolver() : base()
	{
	}
	/// <summary>
	/// The three tests are independent, so the last matching test's result stands. A kind that
	/// matches none gives null.
	/// </summary>
	internal static String ResolveByKind(String input, String kind)
	{
		String result = null;
		if (String.Compare(kind, StringTable.LookupString(130629612), true) == 0)
		{
			result = ResolveDate(input);
		}
		if (String.Compare(kind, StringTable.LookupString(130620576), true) == 0)
		{
			result = LookupMapped(input);
		}
		if (String.Compare(kind, StringTable.LookupString(130621495), true) == 0)
		{
			result = ExpiryCalendar.Lookup(input);
		}
		return result;
	}
	internal static String ResolveDate(String input)
	{
		String result = null;
		String label = null;
		// ParseCompactDate is tried as a second format only in demo mode; otherwise a failed first
		// parse returns null.
		String dateText = ScheduleParser.ParseDateToken(input, out label);
		if (String.IsNullOrEmpty(dateText))
		{
			if (ClientTag.IsDemoMode)
			{
				dateText = ScheduleParser.ParseCompactDate(input, out label);
			}
			if (String.IsNullOrEmpty(dateText))
			{
				return null;
			}
		}
		// The date text is read as day-month-year separated by hyphens; for example, 26-03-2026
		// gives day 26, month 3, year 2026.
		String[] parts = dateText.Split('-');
		if (parts.Length != 3)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130642716), new Object[]{ dateText });
			return null;
		}
		int day = 0;
		int month = 0;
		int year = 0;
		if (Int32.TryParse(parts[0], out day) == false)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130642748), new Object[]{ parts[0] });
			return null;
		}
		if (Int32.TryParse(parts[1], out month) == false)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130642748), new Object[]{ parts[1] });
			return null;
		}
		if (Int32.TryParse(parts[2], out year) == false)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130642748), new Object[]{ parts[2] });
			return null;
		}
		// The current time is UTC plus a fixed 330 minutes (five and a half hours), not the
		// machine's local time.
		DateTime now = DateTime.UtcNow.AddMinutes(330);
		// An impossible date, such as 31-02-2026, is logged like the other bad input and gives null.
		DateTime date;
		try
		{
			date = new DateTime(year, month, day);
		}
		catch (ArgumentOutOfRangeException)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130642716), new Object[]{ dateText });
			return null;
		}
		// expiries is indexed by month minus one, so index 0 holds January's expiry.
		DateTime[] expiries = ScheduleParser.FindMonthlyThursdays(now);
		ContractCode code = ContractCode.None;
		month = now.Month - 1;
		// If today is past this month's expiry day, the current contract is next month's, wrapping
		// from index 11 to 0. Example: on 28 March with March's expiry on the 26th, the index
		// moves from 2 to 3, so April is current, May next and June far.
		if (now.Day > expiries[now.Month - 1].Day)
		{
			month += 1;
			if (month >= 12)
			{
				month = 0;
			}
		}
		else
		{
			month = now.Month - 1;
		}
		// The date is compared part by part, so any time of day held in expiries does not affect
		// the match.
		if (date.Year == expiries[month].Year && date.Month == expiries[month].Month && date.Day == expiries[month].Day)
		{
			code = ContractCode.Current;
		}
		month += 1;
		if (month >= 12)
		{
			month = 0;
		}
		if (date.Year == expiries[month].Year && date.Month == expiries[month].Month && date.Day == expiries[month].Day)
		{
			code = ContractCode.Next;
		}
		month += 1;
		if (month >= 12)
		{
			month = 0;
		}
		if (date.Year == expiries[month].Year && date.Month == expiries[month].Month && date.Day == expiries[month].Day)
		{
			code = ContractCode.Far;
		}
		// A date that parses but matches none of the three expiries is logged and gives null.
		if (code == ContractCode.None)
		{
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130642968), new Object[]{ input });
			return null;
		}
		// The suffix for the matched code is appended to the label the parser returned.
		result = label;
		switch (code)
		{
		case ContractCode.Current:
			result += StringTable.LookupString(130642990);
			break;
		case ContractCode.Next:
			result += StringTable.LookupString(130643409);
			break;
		case ContractCode.Far:
			result += StringTable.LookupString(130643416);
			break;
		}
		return result;
	}
	/// <summary>
	/// Compares every key with the input, ignoring case, after removing the same two substrings
	/// from both. The first match in Hashtable order wins, and that order is not fixed. When the
	/// mapped value begins, in upper case, with this lookup's kind string, its first three
	/// characters are dropped.
	/// </summary>
	internal static String LookupMapped(String input)
	{
		String result = null;
		System.Collections.Hashtable labels = TimetableCache.GetLabels();
		foreach (String key in labels.Keys)
		{
			String cleanKey = key.Replace(StringTable.LookupString(130638743), string.Empty);
			String cleanInput = input.Replace(StringTable.LookupString(130638743), string.Empty);
			cleanKey = cleanKey.Replace(StringTable.LookupString(130639956), string.Empty);
			cleanInput = cleanInput.Replace(StringTable.LookupString(130639956), string.Empty);
			if (String.Compare(cleanKey, cleanInput, true) == 0)
			{
				result = labels[key] as String;
				break;
			}
		}
		if (String.IsNullOrEmpty(result) == false && result.ToUpper().StartsWith(StringTable.LookupString(130620576)) == true)
		{
			result = result.Substring(3);
		}
		return result;
	}
}
