/*
 * Holds a symbol with arrays of dates, opening, high, low and closing prices, volumes and counts.
 */
using System;

internal sealed class SeriesData
{
	internal string symbol;

	internal DateTime[] dates;

	internal float[] opens;

	internal float[] highs;

	internal float[] lows;

	internal float[] closes;

	internal int[] volumes;

	internal int[] counts;

	public SeriesData()
	{
	}
}
