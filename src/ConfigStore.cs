using System.Collections.Generic;
using System.IO;

using System.Xml;

/// <summary>
/// Saved document entries, each identified by a name attribute compared without regard to case.
/// </summary>
internal sealed class ConfigStore : ConfigStore2
{
    /// <summary>
    /// Returns null when no entry has the given name.
    /// </summary>
    internal static string GetValue(string strName)
    {
        string ret = null;

        ConfigEntry2 xd = FindEntry(strName);
        if (xd != null)
        {
            ret = xd.GetValue();
        }

        return ret;
    }
    /// <summary>
    /// Reloads the file on every call and returns the first entry whose name matches, ignoring
    /// case.
    /// </summary>
    internal static ConfigEntry2 FindEntry(string strName)
    {
        ConfigEntry2 ret = null;
        List<ConfigEntry2> entries = LoadEntries();

        if (entries != null && entries.Count != 0)
        {
            foreach (ConfigEntry2 xd in entries)
            {
                if (string.Compare(xd.GetKey(), strName, true) == 0)
                {
                    ret = xd;
                    break;
                }
            }
        }

        return ret;
    }

    internal static void SetEntry(string strName, string strPath, string strCategory, string strScope)
    {
        UpsertEntry(strName, strPath, strCategory, strScope);
    }
    /// <summary>
    /// Uses the same category and scope defaults that a new ConfigEntry2 starts with.
    /// </summary>
    internal static void SetValue(string strName, string strPath)
    {
        UpsertEntry(strName, strPath, StringTable.LookupString(130629295), StringTable.LookupString(130624841));
    }

    /// <summary>
    /// Does nothing when the file is absent. Otherwise the file is always saved, even when nothing
    /// matched. The list element is created first if it is missing.
    /// </summary>
    internal static void RemoveEntry(string strName)
    {
        ConfigStore2.EnsureFilePath();

        if (ConfigStore2.FilePath != null)
        {
            if (!File.Exists(ConfigStore2.FilePath))
            {
                return;
            }

            lock (typeof(ConfigStore2))
            {
                XmlDocument myDoc = new XmlDocument();
                myDoc.Load(ConfigStore2.FilePath);

                XmlNode xnAll = null;
                XmlNodeList lstAll;
                lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130629206));
                if (lstAll == null || lstAll.Count == 0)
                {
                    lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130622573));
                    XmlElement xeDocList = myDoc.CreateElement(StringTable.LookupString(130629206));
                    lstAll[0].AppendChild(xeDocList);

                    xnAll = xeDocList;
                }
                else
                {
                    xnAll = lstAll[0];
                }

                XmlNode matchingNode = null;
                // The break exits only the attribute loop. The outer loop keeps going, so
                // matchingNode ends on the last child whose name matches.
                foreach (XmlNode xn in xnAll.ChildNodes)
                {
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringTable.LookupString(130629184), true) == 0 &&
                            string.Compare(xa.Value, strName, true) == 0)
                        {
                            matchingNode = xn;
                            break;
                        }
                    }
                }

                if (matchingNode != null)
                {
                    // Removal happens after enumeration, because changing ChildNodes while
                    // iterating over it would break the loop.
                    xnAll.RemoveChild(matchingNode);
                }

                myDoc.Save(ConfigStore2.FilePath);
            }
        }
    }

    /// <summary>
    /// An existing node is updated only when name, path and category all match, ignoring case. A
    /// call that changes the path or category appends a new node instead. That can leave several
    /// entries with one name, of which FindEntry returns the first.
    /// </summary>
    internal static void UpsertEntry(string strName, string strPath, string strCategory, string strScope)
    {
        bool bSet = false;

        ConfigStore2.EnsureFilePath();

        if (ConfigStore2.FilePath != null)
        {
            if (!File.Exists(ConfigStore2.FilePath))
            {
                return;
            }

            lock (typeof(ConfigStore2))
            {
                XmlDocument myDoc = new XmlDocument();
                myDoc.Load(ConfigStore2.FilePath);

                XmlNode xnAll = null;
                XmlNodeList lstAll;
                lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130629206));
                if (lstAll == null || lstAll.Count == 0)
                {
                    lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130622573));
                    XmlElement xeDocList = myDoc.CreateElement(StringTable.LookupString(130629206));
                    lstAll[0].AppendChild(xeDocList);

                    xnAll = xeDocList;
                }
                else
                {
                    xnAll = lstAll[0];
                }

                foreach (XmlNode xn in xnAll.ChildNodes)
                {
                    string sName = null;
                    string sPath = null;
                    string sCategory = null;

                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringTable.LookupString(130629184), true) == 0)
                        {
                            sName = xa.Value;
                        }
                        if (string.Compare(xa.Name, StringTable.LookupString(130629242), true) == 0)
                        {
                            sPath = xa.Value;
                        }
                        if (string.Compare(xa.Name, StringTable.LookupString(130629357), true) == 0)
                        {
                            sCategory = xa.Value;
                        }
                    }

                    if (string.Compare(sName, strName, true) == 0 &&
                        string.Compare(sPath, strPath, true) == 0 &&
                        string.Compare(sCategory, strCategory, true) == 0)
                    {
                        // The matched node must already carry path, category and scope attributes.
                        // A missing one makes the indexer return null, and this line throws.
                        xn.Attributes[StringTable.LookupString(130629242)].Value = strPath;
                        xn.Attributes[StringTable.LookupString(130629357)].Value = strCategory;
                        xn.Attributes[StringTable.LookupString(130629227)].Value = strScope;
                        bSet = true;
                        break;
                    }
                }

                if (!bSet)
                {
                    XmlElement xeDep = myDoc.CreateElement(StringTable.LookupString(130629237));

                    XmlAttribute xaa;

                    xaa = myDoc.CreateAttribute(StringTable.LookupString(130629184));
                    xaa.Value = strName;
                    xeDep.Attributes.Append(xaa);

                    xaa = myDoc.CreateAttribute(StringTable.LookupString(130629242));
                    xaa.Value = strPath;
                    xeDep.Attributes.Append(xaa);

                    xaa = myDoc.CreateAttribute(StringTable.LookupString(130629357));
                    xaa.Value = strCategory;
                    xeDep.Attributes.Append(xaa);

                    xaa = myDoc.CreateAttribute(StringTable.LookupString(130629227));
                    xaa.Value = strScope;
                    xeDep.Attributes.Append(xaa);

                    xnAll.AppendChild(xeDep);
                }

                myDoc.Save(ConfigStore2.FilePath);
            }
        }
    }

    /// <summary>
    /// Builds one entry per child of the first list element. Attributes that are absent leave the
    /// ConfigEntry2 defaults in place, so category and scope fall back to their initial values.
    /// </summary>
    internal static List<ConfigEntry2> LoadEntries()
    {
        List<ConfigEntry2> res = new List<ConfigEntry2>();

        ConfigStore2.EnsureFilePath();

        if (ConfigStore2.FilePath != null)
        {
            if (File.Exists(ConfigStore2.FilePath))
            {
                lock (typeof(ConfigStore2))
                {
                    XmlDocument myDoc = new XmlDocument();
                    myDoc.Load(ConfigStore2.FilePath);

                    XmlNodeList lstAll;
                    lstAll = myDoc.GetElementsByTagName(StringTable.LookupString(130629206));
                    if (lstAll == null || lstAll.Count == 0)
                    {
                        return res;
                    }

                    foreach (XmlNode xn in lstAll[0].ChildNodes)
                    {
                        ConfigEntry2 obj = new ConfigEntry2();
                        res.Add(obj);

                        foreach (XmlAttribute xa in xn.Attributes)
                        {
                            if (string.Compare(xa.Name, StringTable.LookupString(130629184), true) == 0)
                            {
                                obj.SetKey(xa.Value.ToString());
                            }
                            else if (string.Compare(xa.Name, StringTable.LookupString(130629242), true) == 0)
                            {
                                obj.SetValue(xa.Value.ToString());
                            }
                            else if (string.Compare(xa.Name, StringTable.LookupString(130629357), true) == 0)
                            {
                                obj.SetCategory(xa.Value.ToString());
                            }
                            else if (string.Compare(xa.Name, StringTable.LookupString(130629227), true) == 0)
                            {
                                obj.SetScope(xa.Value.ToString());
                            }
                        }
                    }
                }
            }
        }

        return res;
    }
}
