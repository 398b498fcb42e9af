/*
 * Keeps lists of symbol strings in an XML file at NameStore.GetConfigPath. Lists are grouped under
 * segment nodes, matched by the InstrumentType enum name, and each list is named inside its
 * segment. A segment node may carry a default list name, which reads and writes use whenever no
 * list name is given. Each file operation loads the document fresh and saves it back after a
 * change, all under a lock on typeof(NameStore). The two combo maps are stored as joined pairs in
 * default lists of the Combo and ComboType2 segments. SyncSymbols moves pending NameStore lists
 * into their segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

internal sealed class SymbolStore {

    // Methods

    internal static void SyncSymbols() {
        List<string> sourceList = null;
        sourceList = NameStore.LoadItems(StringTable.LookupString(130628867));
        if ((sourceList != null) && (sourceList.Count > 0)) {
            WriteSymbolsTo(InstrumentType.COMMODITY, StringTable.LookupString(130628915), sourceList);
            // SetDefaultSymbol acts only when the named list already exists. It must follow the
            // write that creates that list.
            SetDefaultSymbol(InstrumentType.COMMODITY, StringTable.LookupString(130628915));
            // Runs only after the write and default calls have returned. An exception from either
            // of them propagates out of the method and leaves the pending items in NameStore.
            NameStore.SaveItems(StringTable.LookupString(130628867), new List<string>());
        }
        sourceList = NameStore.LoadItems(StringTable.LookupString(130628897));
        if ((sourceList != null) && (sourceList.Count > 0)) {
            WriteSymbolsTo(InstrumentType.FNO, StringTable.LookupString(130628915), sourceList);
            SetDefaultSymbol(InstrumentType.FNO, StringTable.LookupString(130628915));
            NameStore.SaveItems(StringTable.LookupString(130628897), new List<string>());
        }
        sourceList = NameStore.LoadItems(StringTable.LookupString(130629329));
        if ((sourceList != null) && (sourceList.Count > 0)) {
            WriteSymbolsTo(InstrumentType.NCDEX, StringTable.LookupString(130628915), sourceList);
            SetDefaultSymbol(InstrumentType.NCDEX, StringTable.LookupString(130628915));
            NameStore.SaveItems(StringTable.LookupString(130629329), new List<string>());
        }
        sourceList = NameStore.LoadItems(StringTable.LookupString(130621457));
        if ((sourceList != null) && (sourceList.Count > 0)) {
            WriteSymbolsTo(InstrumentType.CD, StringTable.LookupString(130628915), sourceList);
            SetDefaultSymbol(InstrumentType.CD, StringTable.LookupString(130628915));
            NameStore.SaveItems(StringTable.LookupString(130621457), new List<string>());
        }
        sourceList = NameStore.LoadItems(StringTable.LookupString(130621552));
        if ((sourceList != null) && (sourceList.Count > 0)) {
            WriteSymbolsTo(InstrumentType.EQUITY, StringTable.LookupString(130628915), sourceList);
            SetDefaultSymbol(InstrumentType.EQUITY, StringTable.LookupString(130628915));
            NameStore.SaveItems(StringTable.LookupString(130621552), new List<string>());
        }
        sourceList = NameStore.LoadItems(StringTable.LookupString(130629315));
        if ((sourceList != null) && (sourceList.Count > 0)) {
            WriteSymbolsTo(InstrumentType.FX, StringTable.LookupString(130628915), sourceList);
            SetDefaultSymbol(InstrumentType.FX, StringTable.LookupString(130628915));
            NameStore.SaveItems(StringTable.LookupString(130629315), new List<string>());
        }
    }

    /// <summary>
    /// Translates the entry kind into its segment and reads that segment's default list. Any kind
    /// without a case here falls back to the Combo segment, the same result as EntryKind.Combo.
    /// </summary>
    internal static List<string> GetSymbolsBySource(EntryKind comboType) {
        InstrumentType segment = InstrumentType.Combo;
        EntryKind kind = comboType;
        switch (kind) {
            case EntryKind.Combo:
                segment = InstrumentType.Combo;
                break;

            case EntryKind.ComboType2:
                segment = InstrumentType.ComboType2;
                break;

            case EntryKind.CurrencyDer:
                segment = InstrumentType.CD;
                break;

            case EntryKind.Equity:
                segment = InstrumentType.EQUITY;
                break;

            case EntryKind.FnODirect:
                segment = InstrumentType.FNO;
                break;

            case EntryKind.Forex:
                segment = InstrumentType.FX;
                break;

            case EntryKind.MCXDirect:
                segment = InstrumentType.COMMODITY;
                break;

            case EntryKind.NCDEXDirect:
                segment = InstrumentType.NCDEX;
                break;

            case EntryKind.Yahoo:
                segment = InstrumentType.WO;
                break;

            default:
                segment = InstrumentType.Combo;
                break;
        }
        // A null name makes ReadSymbols use the segment's default list.
        return ReadSymbols(segment, null);
    }

    internal static List<string> GetSymbolsBySegment(InstrumentType mapType) {
        return ReadSymbols(mapType, null);
    }

    internal static Dictionary<string, string> GetSymbolMap() {
        return BuildSymbolMap(null);
    }

    /// <summary>
    /// Reads the Combo list named by key, or the segment's default list when key is null or empty,
    /// and parses each entry as a pair. Entries are split on commas with empty parts dropped, and
    /// only those with exactly two parts are kept. For example, "abc,xyz" adds key "XYZ" with value
    /// "ABC", while "a" and "a,b,c" are skipped. ",a,,b" still counts as two parts.
    /// </summary>
    internal static Dictionary<string, string> BuildSymbolMap(string key) {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        List<string> list = ReadSymbols(InstrumentType.Combo, key);
        foreach (string str in list) {
            char[] separator = new char[] { ',' };
            string[] strArray = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if ((strArray != null) && (strArray.Length == 2)) {
                string text = strArray[1].ToUpper();
                string str3 = strArray[0].ToUpper();
                // When two entries share a key, the first one read wins and later ones are
                // ignored.
                if (!dictionary.ContainsKey(text)) {
                    dictionary.Add(text, str3);
                }
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Joins each pair as value, then separator, then key. This is the order BuildSymbolMap parses
    /// back, reading the second part as key and the first as value. WriteSymbols then upper-cases
    /// the entries and removes duplicates before storing.
    /// </summary>
    internal static void SaveSymbolMap(Dictionary<string, string> keyMap) {
        List<string> list = new List<string>();
        foreach (string str in keyMap.Keys) {
            string item = keyMap[str] + StringTable.LookupString(130629322) + str;
            list.Add(item);
        }
        // Writes to the Combo segment's default list. If no default is set, WriteSymbolsTo returns
        // without writing anything.
        WriteSymbols(InstrumentType.Combo, list);
    }

    internal static Dictionary<string, string> GetComboType2Map() {
        return BuildComboType2Map(null);
    }

    /// <summary>
    /// Same parsing, first-wins rule and upper-casing as BuildSymbolMap, but over the ComboType2
    /// segment.
    /// </summary>
    internal static Dictionary<string, string> BuildComboType2Map(string key) {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        List<string> list = ReadSymbols(InstrumentType.ComboType2, key);
        foreach (string str in list) {
            char[] separator = new char[] { ',' };
            string[] strArray = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if ((strArray != null) && (strArray.Length == 2)) {
                string text = strArray[1].ToUpper();
                string str3 = strArray[0].ToUpper();
                if (!dictionary.ContainsKey(text)) {
                    dictionary.Add(text, str3);
                }
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Mirror of SaveSymbolMap for the ComboType2 segment's default list.
    /// </summary>
    internal static void SaveComboType2Map(Dictionary<string, string> keyMap) {
        List<string> list = new List<string>();
        foreach (string str in keyMap.Keys) {
            string item = keyMap[str] + StringTable.LookupString(130629322) + str;
            list.Add(item);
        }
        WriteSymbols(InstrumentType.ComboType2, list);
    }

    /// <summary>
    /// Returns an empty list in any of these cases: the path is empty, the file is missing, the
    /// segment node is absent, no name is given and the segment has no default, or the named list
    /// is absent. Element names, attribute names and attribute values are all matched
    /// case-insensitively through FindChild.
    /// </summary>
    internal static List<string> ReadSymbols(InstrumentType mapType, string nameKey) {
        List<string> list2 = new List<string>();
        lock (typeof(NameStore)) {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading the document does not fetch external resources such as
            // DTDs.
            doc.XmlResolver = null;
            string defaultDataFile = NameStore.GetConfigPath();
            if ((!string.IsNullOrEmpty(defaultDataFile) && System.IO.File.Exists(defaultDataFile))) {
                doc.Load(defaultDataFile);
                XmlNode node = FindChild(doc.DocumentElement, StringTable.LookupString(130629362), StringTable.LookupString(130629357), mapType.ToString(), true);
                if (node != null) {
                    string type = nameKey;
                    if (string.IsNullOrEmpty(type)) {
                        XmlAttribute nameAttrib = node.Attributes[StringTable.LookupString(130629270)];
                        if (nameAttrib == null) {
                            // Returning inside the lock block still releases the lock.
                            return list2;
                        }
                        type = nameAttrib.Value;
                    }
                    XmlNode node3 = FindChild(node, StringTable.LookupString(130629253), StringTable.LookupString(130629303), type, true);
                    if (node3 != null) {
                        list2 = ReadValues(node3);
                    }
                }
            }
        }
        return list2;
    }

    internal static void WriteSymbols(InstrumentType mapType, List<string> updateList) {
        WriteSymbolsTo(mapType, null, updateList);
    }

    /// <summary>
    /// Replaces the entire content of one named list within a segment. A null updateList returns at
    /// once and leaves the file untouched, while an empty list clears the entries. A missing
    /// segment node is created. A missing list node is created; an existing one is emptied and
    /// refilled.
    /// </summary>
    internal static void WriteSymbolsTo(InstrumentType mapType, string mapName, List<string> updateList) {
        if (updateList == null) {
            return;
        }
        lock (typeof(NameStore)) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string defaultDataFile = NameStore.GetConfigPath();
            if ((!string.IsNullOrEmpty(defaultDataFile) && System.IO.File.Exists(defaultDataFile))) {
                doc.Load(defaultDataFile);
                XmlNode node = FindChild(doc.DocumentElement, StringTable.LookupString(130629362), StringTable.LookupString(130629357), mapType.ToString(), true);
                // The new segment node is appended in memory only. It is persisted only if the
                // method reaches the Save call further down.
                if (node == null) {
                    node = doc.CreateElement(StringTable.LookupString(130629362));
                    XmlAttribute attribute = doc.CreateAttribute(StringTable.LookupString(130629357));
                    attribute.Value = mapType.ToString();
                    node.Attributes.Append(attribute);
                    doc.DocumentElement.AppendChild(node);
                }
                if (string.IsNullOrEmpty(mapName)) {
                    XmlAttribute attribute2 = node.Attributes[StringTable.LookupString(130629270)];
                    if (attribute2 != null) {
                        mapName = attribute2.Value;
                    }
                    // With no name given and no default on the segment, the method returns before
                    // saving. A segment node created just above is therefore discarded.
                    if (string.IsNullOrEmpty(mapName)) {
                        return;
                    }
                }
                XmlNode newChild = FindChild(node, StringTable.LookupString(130629253), StringTable.LookupString(130629303), mapName, true);
                if (newChild == null) {
                    newChild = doc.CreateElement(StringTable.LookupString(130629253));
                    node.AppendChild(newChild);
                }
                else {
                    // RemoveAll strips the node's attributes as well as its children. That is why
                    // the name attribute is appended again below.
                    newChild.RemoveAll();
                }
                XmlAttribute attribute3 = doc.CreateAttribute(StringTable.LookupString(130629303));
                attribute3.Value = mapName;
                newChild.Attributes.Append(attribute3);
                // Entries are upper-cased and then deduplicated in first-occurrence order. For
                // example, "ab", "AB", "c" is stored as "AB", "C".
                string[] strArray = updateList.Select<string, string>(item => item.ToUpper()).Distinct<string>().ToArray<string>();
                foreach (string str3 in strArray) {
                    XmlElement element = doc.CreateElement(StringTable.LookupString(130629304));
                    XmlAttribute attribute4 = doc.CreateAttribute(StringTable.LookupString(130629303));
                    attribute4.Value = str3;
                    element.Attributes.Append(attribute4);
                    newChild.AppendChild(element);
                }
                // The only save point, so the file changes only when a list name was resolved.
                doc.Save(defaultDataFile);
            }
        }
    }

    /// <summary>
    /// Returns true only when the named list was found, removed and the file saved. An empty or
    /// null name returns false without opening the file. The segment's default-name attribute is
    /// left unchanged.
    /// </summary>
    internal static bool RemoveSymbol(InstrumentType mapType, string mapName) {
        bool flag = false;
        if (!string.IsNullOrEmpty(mapName)) {
            lock (typeof(NameStore)) {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                string defaultDataFile = NameStore.GetConfigPath();
                if ((!string.IsNullOrEmpty(defaultDataFile) && System.IO.File.Exists(defaultDataFile))) {
                    doc.Load(defaultDataFile);
                    XmlNode node = FindChild(doc.DocumentElement, StringTable.LookupString(130629362), StringTable.LookupString(130629357), mapType.ToString(), true);
                    if (node != null) {
                        XmlNode oldChild = FindChild(node, StringTable.LookupString(130629253), StringTable.LookupString(130629303), mapName, true);
                        if (oldChild != null) {
                            node.RemoveChild(oldChild);
                            doc.Save(defaultDataFile);
                            flag = true;
                        }
                    }
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// Empties the list's entries but keeps the list node and its name. A null name targets the
    /// segment's default list.
    /// </summary>
    internal static void ClearSymbols(InstrumentType mapType, string mapName) {
        WriteSymbolsTo(mapType, mapName, new List<string>());
    }

    /// <summary>
    /// Collects the name attribute of each direct child of the segment node, in document order.
    /// Children without that attribute are skipped. The result is empty when the file or the
    /// segment node is missing.
    /// </summary>
    internal static List<string> ReadSymbolNames(InstrumentType mapType) {
        List<string> list = new List<string>();
        lock (typeof(NameStore)) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string defaultDataFile = NameStore.GetConfigPath();
            if ((!string.IsNullOrEmpty(defaultDataFile) && System.IO.File.Exists(defaultDataFile))) {
                doc.Load(defaultDataFile);
                XmlNode node = FindChild(doc.DocumentElement, StringTable.LookupString(130629362), StringTable.LookupString(130629357), mapType.ToString(), true);
                if (node != null) {
                    foreach (XmlNode child in node) {
                        XmlAttribute attribute = child.Attributes[StringTable.LookupString(130629303)];
                        if (attribute != null) {
                            string str = attribute.Value;
                            list.Add(str);
                        }
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Sets the segment's default only when a list with that name already exists, compared
    /// case-insensitively. The attribute stores mapName exactly as passed, not in the stored list's
    /// casing. The name check loads the file under one lock, and the update loads it again under a
    /// second lock.
    /// </summary>
    internal static void SetDefaultSymbol(InstrumentType mapType, string mapName) {
        List<string> names = ReadSymbolNames(mapType);
        bool found = false;
        foreach (string name in names) {
            if (string.Compare(name, mapName, true) == 0) {
                found = true;
                break;
            }
        }
        if (!found) {
            return;
        }
        lock (typeof(NameStore)) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string defaultDataFile = NameStore.GetConfigPath();
            if ((!string.IsNullOrEmpty(defaultDataFile) && System.IO.File.Exists(defaultDataFile))) {
                doc.Load(defaultDataFile);
                XmlNode node = FindChild(doc.DocumentElement, StringTable.LookupString(130629362), StringTable.LookupString(130629357), mapType.ToString(), true);
                if (node == null) {
                    return;
                }
                // Creates the default-name attribute on first use and overwrites it afterwards.
                XmlAttribute attribute = node.Attributes[StringTable.LookupString(130629270)];
                if (attribute == null) {
                    attribute = doc.CreateAttribute(StringTable.LookupString(130629270));
                    attribute.Value = mapName;
                    node.Attributes.Append(attribute);
                }
                else {
                    attribute.Value = mapName;
                }
                doc.Save(defaultDataFile);
            }
        }
    }

    /// <summary>
    /// Returns null when the file or the segment node is missing, or when the segment has no
    /// default-name attribute.
    /// </summary>
    internal static string GetDefaultSymbol(InstrumentType mapType) {
        string str = null;
        lock (typeof(NameStore)) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string defaultDataFile = NameStore.GetConfigPath();
            if ((!string.IsNullOrEmpty(defaultDataFile) && System.IO.File.Exists(defaultDataFile))) {
                doc.Load(defaultDataFile);
                XmlNode node = FindChild(doc.DocumentElement, StringTable.LookupString(130629362), StringTable.LookupString(130629357), mapType.ToString(), true);
                if (node == null) {
                    return str;
                }
                XmlAttribute attribute = node.Attributes[StringTable.LookupString(130629270)];
                if (attribute != null) {
                    str = attribute.Value;
                }
            }
        }
        return str;
    }

    /// <summary>
    /// Searches only the direct children of root and returns the first one whose element name
    /// matches nodeName and which has an attribute matching both attribName and attribValue. All
    /// three comparisons honour ignoreCase. Returns null when nothing matches.
    /// </summary>
    private static XmlNode FindChild(XmlNode root, string nodeName, string attribName, string attribValue, bool ignoreCase) {
        XmlNode node = null;
        foreach (XmlNode node2 in root.ChildNodes) {
            if (string.Compare(node2.Name, nodeName, ignoreCase) == 0) {
                foreach (XmlAttribute attribute in node2.Attributes) {
                    // The inner loop does not stop at a match, but it can only ever set the same
                    // node.
                    if ((string.Compare(attribute.Name, attribName, ignoreCase) == 0) && (string.Compare(attribute.Value, attribValue, ignoreCase) == 0)) {
                        node = node2;
                    }
                }
                if (node != null) {
                    break;
                }
            }
        }
        return node;
    }

    /// <summary>
    /// Returns the value of each child's attribute, the same attribute that names lists, in
    /// document order. Children without it are skipped.
    /// </summary>
    private static List<string> ReadValues(XmlNode nd) {
        List<string> list = new List<string>();
        foreach (XmlNode node in nd.ChildNodes) {
            XmlAttribute attribute = node.Attributes[StringTable.LookupString(130629303)];
            if (attribute != null) {
                string str = attribute.Value;
                list.Add(str);
            }
        }
        return list;
    }
}
