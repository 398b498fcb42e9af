using System;
using System.Windows.Forms;

//Locates the required columns in a tab separated header line
internal sealed class ColumnMap
{
	//flag indicating if a valid header has already been read
	private static bool headerValid = false;

	internal int KeyColumn = -1;

	internal int ValueColumn = -1;

	internal int TypeColumn = -1;

	internal int SizeColumn = -1;

	internal int OffsetColumn = -1;

	internal int FlagsColumn = -1;

	internal int StampColumn = -1;

	internal int LengthColumn = -1;

	internal int OrderColumn = -1;

	internal int CountColumn = -1;

	///<summary>
	///Returns true on success, false if the computed header doesn't match the constant header we expect.
	///</summary>
	///<returns>True/False on success/fail of successfully reading in the header</returns>
	internal bool ParseHeader()
	{
		bool result = false;
		string header = StringTable.LookupString(130579213);
		header = header.Replace(StringTable.LookupString(130579435), string.Empty);

		string text = header;
		string[] lines;
		// Only the first line is parsed.
		lines = text.Split('\n');
		if (lines != null && lines.Length >= 1)
			result = ParseHeaderLine(lines[0]);
		return result;
	}
	internal void ResetValid()
	{
		headerValid = false;
	}
	/// <summary>
	/// Stores the zero-based index of each required column, comparing names without regard to case;
	/// if a name repeats, the last occurrence wins. For a line whose third tab-separated field is
	/// the key name, KeyColumn becomes 2.
	/// </summary>
	internal bool ParseHeaderLine(string line)
	{
		bool result = false;

		// A null or empty line changes nothing and returns the static flag, which is true only if
		// an earlier parse by any instance succeeded.
		if (headerValid)
			result = true;
		if (!string.IsNullOrEmpty(line))
		{
			string text = line;
			string[] columns;
			int index;
			string column;
			columns = text.Split('\t');
			for (index = 0; index < columns.Length; index++)
			{
				column = columns[index];
				if (string.Compare(column, StringTable.LookupString(130615770), true) == 0)
					KeyColumn = index;

				if (string.Compare(column, StringTable.LookupString(130576481), true) == 0)
					ValueColumn = index;

				if (string.Compare(column, StringTable.LookupString(130629304), true) == 0)
					TypeColumn = index;

				if (string.Compare(column, StringTable.LookupString(130576415), true) == 0)
					SizeColumn = index;

				if (string.Compare(column, StringTable.LookupString(130615326), true) == 0)
					LengthColumn = index;

				if (string.Compare(column, StringTable.LookupString(130615307), true) == 0)
					OrderColumn = index;

				if (string.Compare(column, StringTable.LookupString(130654019), true) == 0)
					CountColumn = index;
			}
			if (KeyColumn >= 0 && ValueColumn >= 0 && TypeColumn >= 0 && SizeColumn >= 0 && LengthColumn >= 0 && OrderColumn >= 0 && CountColumn >= 0)
				result = true;

			// The flag is static, so this result is seen by every instance.
			headerValid = result;
		}
		return result;
	}
}
