using System.Collections.Generic;
using System.IO;
using System.Xml;

internal sealed partial class FolderRegistry : ConfigStore2
{
    /// <summary>
    /// Returns the id of the entry whose path equals strDocPath, ignoring case and one trailing
    /// separator, so "C:\Docs\" matches "C:\Docs". Returns null when nothing matches or the
    /// settings file is absent.
    /// </summary>
    internal static string FindFolderId(string strDocPath)
    {
        string res = null;

        List<FolderEntry> info = LoadFolderEntries();
        // Only a single trailing separator is stripped, on both sides of the comparison.
        if (!string.IsNullOrEmpty(strDocPath) && strDocPath[strDocPath.Length - 1] == Path.DirectorySeparatorChar)
        {
            strDocPath = strDocPath.Substring(0, strDocPath.Length - 1);
        }

        string sPath;
        foreach (FolderEntry i in info)
        {
            sPath = i.FolderPath();
            if (!string.IsNullOrEmpty(sPath) && sPath[sPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                sPath = sPath.Substring(0, sPath.Length - 1);
            }

            if (string.Compare(strDocPath, sPath, true) == 0)
            {
                res = i.FolderId().ToString();
                break;
            }
        }

        return res;
    }
    /// <summary>
    /// Does nothing when the settings file does not exist. When the list element is missing, it is
    /// created under the first element with the parent tag. If there is no such parent element,
    /// indexing it throws.
    /// </summary>
    internal static void SaveFolderId(string strDocPath, string strFolderId)
    {
        bool bSet = false;

        ConfigStore2.EnsureFilePath();

        if (ConfigStore2.FilePath != null)
        {
            if (!File.Exists(ConfigStore2.FilePath))
            {
                return;
            }

            // Locking on the ConfigStore2 type makes load, modify and save atomic with respect to
            // every other method here that locks the same object.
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

                // An existing entry for this path keeps its stored id. Only its path attribute's
                // text is rewritten, which can change its letter case.
                foreach (XmlNode xn in xnAll.ChildNodes)
                {
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringTable.LookupString(130629184), true) == 0 &&
                            string.Compare(xa.Value, strDocPath, true) == 0)
                        {
                            bSet = true;
                            xa.Value = strDocPath;
                            break;
                        }
                    }
                }

                if (!bSet)
                {
                    XmlElement xeDep = myDoc.CreateElement(StringTable.LookupString(130629237));

                    XmlAttribute xaVal = myDoc.CreateAttribute(StringTable.LookupString(130629184));
                    xaVal.Value = strDocPath;
                    xeDep.Attributes.Append(xaVal);

                    xaVal = myDoc.CreateAttribute(StringTable.LookupString(130629242));
                    xaVal.Value = strFolderId;
                    xeDep.Attributes.Append(xaVal);

                    xnAll.AppendChild(xeDep);
                }

                // The whole document is written back, even when only a path's case changed.
                myDoc.Save(ConfigStore2.FilePath);
            }
        }
    }

    /// <summary>
    /// Adds one entry per child of the first list element, including children that lack a path or
    /// id attribute. Attributes with other names are ignored.
    /// </summary>
    private static List<FolderEntry> LoadFolderEntries()
    {
        List<FolderEntry> res = new List<FolderEntry>();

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
                        FolderEntry obj = new FolderEntry();
                        res.Add(obj);

                        foreach (XmlAttribute xa in xn.Attributes)
                        {
                            if (string.Compare(xa.Name, StringTable.LookupString(130629184), true) == 0)
                            {
                                obj.FolderPath(xa.Value.ToString());
                            }
                            else if (string.Compare(xa.Name, StringTable.LookupString(130629242), true) == 0)
                            {
                                obj.FolderId(xa.Value.ToString());
                            }
                        }
                    }
                }
            }
        }

        return res;
    }

    private sealed partial class FolderEntry
    {
        private string _path;
        private string _id;

        internal string FolderPath()
        {
            return _path;
        }

        internal void FolderPath(string value)
        {
            _path = value;
        }

        internal string FolderId()
        {
            return _id;
        }

        internal void FolderId(string value)
        {
            _id = value;
        }
    }
}
