/*
 * Holds three strings. The third defaults to the same lookup string DateCodeResolver uses for its
 * date kind, unless the three-argument constructor sets it. ToString writes a lookup prefix and
 * the three values with one separator between each, and null values appear as empty text.
 */
using System;

internal sealed class ValueTriple
{
	private String first;
	private String second;
	private String third = StringTable.LookupString(130629612);
	internal ValueTriple() : base()
	{
	}
	internal ValueTriple(String firstValue, String secondValue)
	{
		first = firstValue;
		second = secondValue;
	}
	internal ValueTriple(String firstValue, String secondValue, String thirdValue)
	{
		first = firstValue;
		second = secondValue;
		third = thirdValue;
	}
	internal String GetFirstValue()
	{
		return first;
	}
	internal void SetFirstValue(String value)
	{
		first = value;
	}
	internal String GetSecondValue()
	{
		return second;
	}
	internal void SetSecondValue(String value)
	{
		second = value;
	}
	internal String GetThirdValue()
	{
		return third;
	}
	internal void SetThirdValue(String value)
	{
		third = value;
	}
	public override String ToString()
	{
		return StringTable.LookupString(130613338) + first + StringTable.LookupString(130615524) + second + StringTable.LookupString(130615524) + third;
	}
}
