/*
 * Holds a name, a start and an end number, and an index that begins one below start. A range can
 * be built from a colon-separated string or from an XML node's attributes. Both builders set index
 * to start minus one, so code that increments before use begins at start. A failed number parse is
 * logged but still returns a range, with that field left at 0 by TryParse; a bad start therefore
 * gives index -1.
 */
using System;
using System.Xml;

internal sealed class IndexRange
{
	public IndexRange() : base()
	{
	}
	private String name;
	private int start;
	private int index;
	private int end;
	public String GetName()
	{
		return name;
	}
	public void SetName(String value)
	{
		name = value;
	}
	public int GetStart()
	{
		return start;
	}
	public void SetStart(int value)
	{
		start = value;
	}
	public int GetIndex()
	{
		return index;
	}
	public void SetIndex(int value)
	{
		index = value;
	}
	public int GetEnd()
	{
		return end;
	}
	public void SetEnd(int value)
	{
		end = value;
	}
	/// <summary>
	/// Null or empty text gives null. Fields are taken by position: part 0 is the name, part 1 the
	/// start and part 3 the end; part 2 is not read. Example: " a:5:x:9 " trims to name a, start 5,
	/// index 4 and end 9.
	/// </summary>
	public static IndexRange Parse(String text)
	{
		IndexRange range = null;
		if (string.IsNullOrEmpty(text) == false)
		{
			text = text.Trim();
			String[] parts = text.Split(':');
			range = new IndexRange();
			range.SetName(parts[0]);
			if (Int32.TryParse(parts[1], out range.start) == false)
			{
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617137), new Object[]{ });
			}
			range.index = range.start - 1;
			if (Int32.TryParse(parts[3], out range.end) == false)
			{
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130613463), new Object[]{ });
			}
		}
		return range;
	}
	/// <summary>
	/// A null node gives null. So does a node lacking the name, start or end attribute, after all
	/// four attributes are logged. The third attribute is only logged, never stored.
	/// </summary>
	public static IndexRange FromXmlNode(System.Xml.XmlNode node)
	{
		IndexRange range = null;
		if (node != null)
		{
			System.Xml.XmlAttribute nameAttribute = node.Attributes[StringTable.LookupString(130615822)];
			System.Xml.XmlAttribute startAttribute = node.Attributes[StringTable.LookupString(130613494)];
			System.Xml.XmlAttribute extraAttribute = node.Attributes[StringTable.LookupString(130613479)];
			System.Xml.XmlAttribute endAttribute = node.Attributes[StringTable.LookupString(130613398)];
			if (nameAttribute == null || startAttribute == null || endAttribute == null)
			{
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130613376), new Object[]{ nameAttribute, startAttribute, extraAttribute, endAttribute });
			}
			else
			{
				range = new IndexRange();
				range.SetName(nameAttribute.Value);
				if (Int32.TryParse(startAttribute.Value, out range.start) == false)
				{
					Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617137), new Object[]{ });
				}
				range.index = range.start - 1;
				if (Int32.TryParse(endAttribute.Value, out range.end) == false)
				{
					Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130613463), new Object[]{ });
				}
			}
		}
		return range;
	}
}
