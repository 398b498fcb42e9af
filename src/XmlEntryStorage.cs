using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The list of mapped names (short name and display name of each) kept in the shared settings file
/// under one element, one child per entry. Reads and writes lock typeof(ConfigStore2).
/// </summary>
internal static class XmlEntryStorage
{
    private const string ListElement = "XmlEntryStorage";

    private const string EntryElement = "Entry";

    private const string ShortAttribute = "short";

    private const string DisplayAttribute = "display";

    /// <summary>
    /// The stored entries in their saved order; empty when none are stored.
    /// </summary>
    internal static List<ProfileNames> LoadEntries()
    {
        List<ProfileNames> entries = new List<ProfileNames>();
        lock (typeof(ConfigStore2))
        {
            ConfigStore2.EnsureFilePath();
            XmlDocument document = new XmlDocument();
            document.Load(ConfigStore2.FilePath);
            XmlElement list = document.DocumentElement[ListElement];
            if (list != null)
            {
                foreach (XmlElement item in list.GetElementsByTagName(EntryElement))
                {
                    ProfileNames entry = new ProfileNames();
                    entry.SetShortName(item.GetAttribute(ShortAttribute));
                    entry.SetDisplayName(item.GetAttribute(DisplayAttribute));
                    entries.Add(entry);
                }
            }
        }
        return entries;
    }

    /// <summary>
    /// Replaces the stored entries with these.
    /// </summary>
    internal static void SaveEntries(List<ProfileNames> entries)
    {
        lock (typeof(ConfigStore2))
        {
            ConfigStore2.EnsureFilePath();
            XmlDocument document = new XmlDocument();
            document.Load(ConfigStore2.FilePath);
            XmlElement list = document.DocumentElement[ListElement];
            if (list != null)
            {
                document.DocumentElement.RemoveChild(list);
            }
            list = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement(ListElement));
            foreach (ProfileNames entry in entries)
            {
                XmlElement item = (XmlElement)list.AppendChild(document.CreateElement(EntryElement));
                item.SetAttribute(ShortAttribute, entry.GetShortName());
                item.SetAttribute(DisplayAttribute, entry.GetDisplayName());
            }
            document.Save(ConfigStore2.FilePath);
        }
    }
}
