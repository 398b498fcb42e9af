/*
 * Loads an XmlDocument from a file in the user's Personal folder on first request and caches it
 * for later calls. SetDocument can replace the cached document.
 */
using System;
using System.IO;
using System.Xml;

internal sealed partial class RegistryReader
{
	private static string emptyText = string.Empty;

	private static XmlDocument document;

	public RegistryReader()
	{
	}

	/// <summary>
	/// Runs under a lock on the type. The document is created before loading, so a missing file or
	/// a failed load leaves an empty document cached. Later calls return that cached document even
	/// if the file appears afterwards.
	/// </summary>
	public static XmlDocument LoadDocument()
	{
		lock (typeof(RegistryReader))
		{
			if (document != null)
			{
				return document;
			}
			document = new XmlDocument();
			XmlTextReader xmlTextReader = null;
			try
			{
				if (File.Exists(GetDataFolder() + StringTable.LookupString(130557849)))
				{
					xmlTextReader = new XmlTextReader(GetDataFolder() + StringTable.LookupString(130557849));
					// A null XmlResolver stops the reader from fetching external resources while
					// it parses.
					xmlTextReader.XmlResolver = null;
					document.Load(xmlTextReader);
					xmlTextReader.Close();
				}
			}
			catch
			{
				if (xmlTextReader != null)
				{
					xmlTextReader.Close();
				}
			}
		}
		return document;
	}

	public static void SetDocument(XmlDocument value)
	{
		document = value;
	}

	public static string GetDocumentName()
	{
		return StringTable.LookupString(130621585);
	}

	public static string GetDataFolder()
	{
		return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + StringTable.LookupString(130562157);
	}
}
