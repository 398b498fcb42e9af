/*
 * Reads named sections of an XML document that is downloaded from a configured address and kept as
 * text in a static field. Each public reader passes one lookup tag name to ReadSection, which
 * copies two attributes of the first matching element into a PageInfo. LoadDocument reuses the
 * cached text and parses it afresh on every call. An empty download is fetched again on the next
 * call.
 */
using System;

internal sealed class ResourceLookup
{
	static ResourceLookup()
	{
	}
	private static String cachedXml;
	private static String sourceUrl;
	public ResourceLookup() : base()
	{
	}
	/// <summary>
	/// The address comes from AppPaths2 only on first use. Unparseable text is ignored, so the
	/// caller gets an empty document and every section reads as not found. That text stays cached
	/// and is not downloaded again.
	/// </summary>
	private static System.Xml.XmlDocument LoadDocument()
	{
		if (string.IsNullOrEmpty(cachedXml))
		{
			if (string.IsNullOrEmpty(sourceUrl))
			{
				sourceUrl = AppPaths2.GetConfigUrl();
			}
			cachedXml = WebDownloader.DownloadString(sourceUrl);
		}
		System.Xml.XmlDocument document = new System.Xml.XmlDocument();
		if (string.IsNullOrEmpty(cachedXml) == false)
		{
			try
			{
				document.LoadXml(cachedXml);
			}
			catch
			{
			}
		}
		return document;
	}
	internal static PageInfo ReadSectionOne()
	{
		return ReadSection(StringTable.LookupString(130617341));
	}
	internal static PageInfo ReadSectionTwo()
	{
		return ReadSection(StringTable.LookupString(130617318));
	}
	internal static PageInfo ReadSectionThree()
	{
		return ReadSection(StringTable.LookupString(130617322));
	}
	internal static PageInfo ReadSectionFour()
	{
		return ReadSection(StringTable.LookupString(130617241));
	}
	public static PageInfo ReadSectionFive()
	{
		return ReadSection(StringTable.LookupString(130617224));
	}
	public static PageInfo ReadSectionSix()
	{
		return ReadSection(StringTable.LookupString(130617276));
	}
	public static PageInfo ReadSectionSeven()
	{
		return ReadSection(StringTable.LookupString(130617262));
	}
	public static PageInfo ReadSectionEight()
	{
		return ReadSection(StringTable.LookupString(130617179));
	}
	public static PageInfo ReadSectionNine()
	{
		return ReadSection(StringTable.LookupString(130617167));
	}
	public static PageInfo ReadSectionTen()
	{
		return ReadSection(StringTable.LookupString(130617203));
	}
	public static PageInfo ReadSectionEleven()
	{
		return ReadSection(StringTable.LookupString(130617191));
	}
	public static PageInfo ReadSectionTwelve()
	{
		return ReadSection(StringTable.LookupString(130617195));
	}
	/// <summary>
	/// Only the first element with the tag is used; any others are ignored. A missing attribute
	/// leaves its field null. When no element matches, Url and FallbackUrl keep whatever PageInfo's
	/// constructor gives them.
	/// </summary>
	private static PageInfo ReadSection(String tagName)
	{
		PageInfo info = new PageInfo();
		String label = null;
		String value = null;
		System.Xml.XmlDocument document = LoadDocument();
		if (document != null)
		{
			System.Xml.XmlNodeList nodes = document.GetElementsByTagName(tagName);
			if (nodes != null && nodes.Count != 0)
			{
				System.Xml.XmlNode node = nodes[0];
				System.Xml.XmlAttribute labelAttribute = node.Attributes[StringTable.LookupString(130617093)];
				System.Xml.XmlAttribute valueAttribute = node.Attributes[StringTable.LookupString(130617103)];
				if (labelAttribute != null)
				{
					label = labelAttribute.Value;
				}
				if (valueAttribute != null)
				{
					value = valueAttribute.Value;
				}
				// The first attribute goes to FallbackUrl and the second to Url, and both are
				// assigned together. An element with neither attribute therefore sets both to
				// null.
				info.FallbackUrl = label;
				info.Url = value;
			}
		}
		return info;
	}
}
