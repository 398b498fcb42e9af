/*
 * Lazily loaded lookup between symbol keys and display names, built from NameStore records keyed
 * by their first value. A later record with the same key replaces an earlier one.
 */
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

internal sealed class SymbolMap
{
	static Hashtable symbols = null;
	internal static void LoadSymbols()
	{
		symbols = new Hashtable();
		List<ValueTriple> records = NameStore.LoadRecords();

		foreach (ValueTriple record in records)
		{
			if (symbols.ContainsKey(record.GetFirstValue()))
				symbols.Remove(record.GetFirstValue());
			symbols.Add(record.GetFirstValue(), record);
		}
	}

	/// <summary>
	/// A key with no record returns the key itself.
	/// </summary>
	internal static string GetDisplayName(string key)
	{
		if (symbols == null)
			LoadSymbols();

		string result = key;
		ValueTriple record = symbols[key] as ValueTriple;
		if (record != null)
			result = record.GetSecondValue();
		return result;
	}

	/// <summary>
	/// Linear, case-insensitive search over the records. An unmatched name comes back unchanged.
	/// </summary>
	internal static string FindKey(string displayName)
	{
		if (symbols == null)
			LoadSymbols();

		string result = displayName;
		foreach (ValueTriple record in symbols.Values)
		{
			if (string.Compare(record.GetSecondValue(), displayName, true) == 0)
			{
				result = record.GetFirstValue();
				break;
			}
		}

		return result;
	}
}
