using System;
using System.IO;
using System.Reflection;
using System.Xml;

/// <summary>
/// The one XML settings file that all stores share. Values sit in attributes of
/// root/store/section elements. Every read and write of the file locks typeof(ConfigStore2).
/// </summary>
internal class ConfigStore2
{
    /// <summary>
    /// Path of the settings file; EnsureFilePath sets it when it is null.
    /// </summary>
    internal static string FilePath;

    public ConfigStore2()
    {
    }

    /// <summary>
    /// The program's folder under the user's application data, created if missing.
    /// </summary>
    internal static string GetFolderPath()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Assembly.GetExecutingAssembly().GetName().Name);
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Sets FilePath to the configuration file in GetFolderPath when it is null, and creates the
    /// file with an empty root element when it does not exist.
    /// </summary>
    internal static void EnsureFilePath()
    {
        lock (typeof(ConfigStore2))
        {
            if (ConfigStore2.FilePath == null)
            {
                ConfigStore2.FilePath = Path.Combine(ConfigStore2.GetFolderPath(), StringTable.LookupString(130635567));
            }
            if (!File.Exists(ConfigStore2.FilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigStore2.FilePath)));
                XmlDocument document = new XmlDocument();
                document.AppendChild(document.CreateElement(StringTable.LookupString(130622573)));
                document.Save(ConfigStore2.FilePath);
            }
        }
    }

    /// <summary>
    /// Returns one slot per key, in key order; a key that is not stored gives null.
    /// </summary>
    internal static string[] ReadAttributes(string store, string section, string[] keys)
    {
        string[] values = new string[keys.Length];
        lock (typeof(ConfigStore2))
        {
            ConfigStore2.EnsureFilePath();
            XmlDocument document = new XmlDocument();
            document.Load(ConfigStore2.FilePath);
            XmlElement storeElement = document.DocumentElement[store];
            XmlElement sectionElement = storeElement == null ? null : storeElement[section];
            if (sectionElement != null)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    XmlAttribute attribute = sectionElement.Attributes[keys[i]];
                    values[i] = attribute == null ? null : attribute.Value;
                }
            }
        }
        return values;
    }

    /// <summary>
    /// Stores values[i] under keys[i], creating the store and section elements as needed, and
    /// saves the file. Returns false when the file cannot be read or written.
    /// </summary>
    internal static bool WriteAttributes(string store, string section, string[] keys, string[] values)
    {
        lock (typeof(ConfigStore2))
        {
            try
            {
                ConfigStore2.EnsureFilePath();
                XmlDocument document = new XmlDocument();
                document.Load(ConfigStore2.FilePath);
                XmlElement storeElement = document.DocumentElement[store] ?? (XmlElement)document.DocumentElement.AppendChild(document.CreateElement(store));
                XmlElement sectionElement = storeElement[section] ?? (XmlElement)storeElement.AppendChild(document.CreateElement(section));
                for (int i = 0; i < keys.Length; i++)
                {
                    sectionElement.SetAttribute(keys[i], values[i]);
                }
                document.Save(ConfigStore2.FilePath);
                return true;
            }
            catch (IOException ex)
            {
                Logger.LogException(ex);
                return false;
            }
            catch (XmlException ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }
    }
}
