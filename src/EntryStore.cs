/*
 * Reads and writes one attribute of one element in one ConfigStore2 section, using fixed lookup
 * names. ReadFirstValue returns the first value read, or null when the read yields null or an
 * empty array.
 */
using System;

internal sealed class EntryStore : ConfigStore2
{
	public EntryStore() : base()
	{
	}
	internal static String ReadFirstValue()
	{
		String entry = null;
		String section = StringTable.LookupString(130613366);
		String element = StringTable.LookupString(130626900);
		String[] values;
		String[] names = new String[]{ StringTable.LookupString(130629184) };
		values = ConfigStore2.ReadAttributes(section, element, names);
		if (values != null && values.Length != 0)
		{
			entry = values[0];
		}
		return entry;
	}
	/// <summary>
	/// Uses the same section, element and attribute names as ReadFirstValue, so the two must change
	/// together.
	/// </summary>
	internal static void WriteValue(String entry)
	{
		String value = entry;
		String section = StringTable.LookupString(130613366);
		String element = StringTable.LookupString(130626900);
		String[] names = new String[]{ StringTable.LookupString(130629184) };
		String[] values = new String[]{ value };
		ConfigStore2.WriteAttributes(section, element, names, values);
	}
}
