/*
 * Clock helpers: whole seconds or milliseconds since the Unix epoch taken from the UTC clock,
 * truncated by the cast, and the local time of day formatted with a table-supplied pattern.
 */
using System;

internal sealed class TimeHelper
{
	internal static long UnixTimeSeconds()
	{
		long l = 0;
		DateTime d1 = new DateTime(1970, 1, 1);
		DateTime d2 = DateTime.UtcNow;
		TimeSpan ts = d2 - d1;
		l = (long)(ts.TotalSeconds);
		return l;
	}

	internal static long UnixTimeMilliseconds()
	{
		long l = 0;
		DateTime d1 = new DateTime(1970, 1, 1);
		DateTime d2 = DateTime.UtcNow;
		TimeSpan ts = d2 - d1;
		l = (long)(ts.TotalMilliseconds);
		return l;
	}

	internal static string FormatCurrentTime()
	{
		DateTime ltm = DateTime.Now;
		string strRet = string.Format(StringTable.LookupString(130583330), ltm.Hour, ltm.Minute, ltm.Second);
		return strRet;

	}

}
