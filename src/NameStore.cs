/*
 * Reads and rewrites a single XML file located next to the executing assembly. The file holds
 * named sections of group/code entries, a flat list of names each carrying a list of values, a
 * current name, a default name, a list of three-valued records and plain item lists. Each
 * operation resolves the path through EnsureConfigPath, loads the whole file into a new
 * XmlDocument, edits that copy and writes the whole document back after a change. Each read or
 * write of the file happens under one monitor on the NameStore type. Several methods call one
 * another while holding it, which the reentrant C# lock allows on the same thread. Element and
 * attribute names all come from StringTable lookups, so writer and reader of a value must use the
 * same lookup id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Xml;

/// <summary>
/// xml 配置文件中的名单存取
/// </summary>
internal sealed class NameStore
{
    /// <summary>
    /// 无参构造
    /// </summary>
    public NameStore() 
    { }

    /// <summary>
    /// xml 配置文件全路径名
    /// </summary>
    private static string ncfgFullName = null;

    /// <summary>
    /// 主配置文件根结点名
    /// </summary>
    private static string keywordMasterNode = StringTable.LookupString(130614342);
    
    /// <summary>
    /// 得到 xml 配置文件全路径名
    /// </summary>
    /// <returns>xml 配置文件全路径名</returns>
    private static string EnsureConfigPath()
    {
        //当块内变量不为空时直接返回
        if (ncfgFullName != null)
            return ncfgFullName;

        //找到DLL的全路径的目录
        string appdir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        //得到 xml 配置文件全路径名
        ncfgFullName = Path.Combine(appdir, StringTable.LookupString(130614389));
        //去掉路径前缀, 矫正路径格式
        if (ncfgFullName.ToLower().StartsWith(StringTable.LookupString(130622227)))
        {
            // Assembly.CodeBase gives the assembly location in URI form, so the directory taken
            // from it can still carry a scheme prefix. When the combined path starts with the
            // looked-up prefix (tested on a lower-cased copy), its first six characters are cut
            // off. For example, a 40-character string becomes its last 34 characters.
            ncfgFullName = ncfgFullName.Substring(6);
        }
        // The result is cached in the static field whether or not the file exists. Later calls
        // return it at once, and every caller still tests File.Exists itself before loading.
        return ncfgFullName;
    }

    /// <summary>
    /// 得到 xml 配置文件全路径名
    /// </summary>
    /// <returns>xml 配置文件全路径名</returns>
    internal static string GetConfigPath()
    {
        // Called only to fill the static cache, which is then returned directly. Unlike the other
        // methods, this runs without taking the type lock.
        EnsureConfigPath();
        return ncfgFullName;
    }

    /// <summary>
    /// 获得某一节的条目列表
    /// </summary>
    /// <param name="nwUri">节名</param>
    /// <returns>返回条目列表</returns>
    internal static List<ItemKey> LoadEntries(string nwUri)
    {
        // The list is created before the lock and comes back empty when the file is missing, holds
        // no section elements, or has no section with the requested name.
        List<ItemKey> nwItems = new List<ItemKey>();
        // All methods lock on the same Type object, so loads and saves of the file from this class
        // never interleave inside one process. AddEntry calls this method while already holding
        // the lock, which re-enters.
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xDoc = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external resources such as
                // DTDs or external entities named in the file.
                xDoc.XmlResolver = null;
                xDoc.Load(ncfgFullName);
                // GetElementsByTagName searches the whole document, so section elements are found
                // at any depth, not only under the container that CreateSection writes to.
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614369));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    XmlNode node = null;
                    foreach (XmlNode n in nodelist)
                    {
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            // Both the attribute name and the section name are compared
                            // case-sensitively here, so "Alpha" does not match "ALPHA".
                            // CreateSection and RemoveSection, by contrast, treat those two as the
                            // same name.
                            if ((string.Compare(att.Name, StringTable.LookupString(130629303)) == 0) &&
                                (string.Compare(att.Value, nwUri) == 0))
                            {
                                node = n;
                                // This break leaves only the attribute loop, and the outer loop
                                // keeps scanning. If several sections carry the same name, node
                                // ends on the last one.
                                break;
                            }
                        }
                    }
                    if (node != null)
                    {
                        // Each direct child of the chosen section becomes one ItemKey, kept in
                        // document order.
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            ItemKey nwItem = new ItemKey();
                            foreach (XmlAttribute att in n.Attributes)
                            {
                                // Attribute names are lower-cased before comparison. Values are
                                // upper-cased and trimmed, so a stored " ab1 " comes back as
                                // "AB1".
                                string attName = att.Name.ToLower();
                                if (attName == StringTable.LookupString(130629242))
                                {
                                    nwItem.SetGroup(att.Value.ToUpper().Trim());
                                }
                                else if (attName == StringTable.LookupString(130629594))
                                {
                                    nwItem.SetCode(att.Value.ToUpper().Trim());
                                }
                            }
                            // A child that has neither attribute is still added, as an ItemKey
                            // with nothing set, so the count equals the section's child count.
                            nwItems.Add(nwItem);
                        }
                    }

                }
            }
            // Returning inside the lock block releases the monitor on the way out.
            return nwItems;
        }
    }


    /// <summary>
    /// 从某一节中删除条目
    /// </summary>
    /// <param name="nwUri">节名</param>
    /// <param name="nwItem">条目类型</param>
    /// <param name="nwWord">条目值</param>
    /// <returns>true:保存成功; false:保存失败</returns>
    internal static bool RemoveEntry(string nwUri, string nwItem, string nwWord)
    {
        lock (typeof(NameStore))
        {
            // saveOk gates the Save call, so the file is rewritten only when a child was actually
            // removed.
            bool saveOk = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            EnsureConfigPath();
            // Unlike LoadEntries, this also rejects an empty cached path before testing for the
            // file.
            if (!String.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
            {
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614369));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    XmlNode node = null;
                    foreach (XmlNode n in nodelist)
                    {
                        // isFind lets the outer loop stop at the first section whose name matches
                        // case-sensitively. A later section with the same name is never searched.
                        bool isFind = false;
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            if ((string.Compare(att.Name, StringTable.LookupString(130629303)) == 0) &&
                                (string.Compare(att.Value, nwUri) == 0))
                            {
                                node = n;
                                isFind = true;
                                break;
                            }
                        }
                        if (isFind)
                        {
                            break;
                        }
                    }
                    if (node != null)
                    {
                        XmlNode descendantNode = null;
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            // type receives the attribute that LoadEntries maps to the code, and
                            // item receives the one it maps to the group. Either stays null when
                            // the child lacks it.
                            string type = null;
                            string item = null;
                            foreach (XmlAttribute att in n.Attributes)
                            {
                                string attName = att.Name.ToLower();
                                if (attName == StringTable.LookupString(130629242))
                                {
                                    item = att.Value;
                                }
                                else if (attName == StringTable.LookupString(130629594))
                                {
                                    type = att.Value;
                                }
                            }
                            // Both tests ignore case: nwItem is compared with the code and nwWord
                            // with the group. For example, ("x1", "ab") matches a child holding
                            // "X1" and "AB". string.Compare orders null before any string and
                            // treats two nulls as equal, so a child missing an attribute matches
                            // only when the corresponding argument is null too.
                            if ((string.Compare(nwItem, type, true) == 0) &&
                                (string.Compare(item, nwWord, true) == 0))
                            {
                                descendantNode = n;
                                // Only the first matching child is taken, so any duplicate entries
                                // further down remain in the section.
                                break;
                            }
                        }
                        if (descendantNode != null)
                        {
                            node.RemoveChild(descendantNode);
                            saveOk = true;
                        }
                    }
                }
            }

            if (saveOk)
            {
                // Save writes the entire in-memory document over the file, not just the changed
                // section.
                xDoc.Save(ncfgFullName);
            }
            return saveOk;
        }
    }


    /// <summary>
    /// 向某一节中添加条目
    /// </summary>
    /// <param name="nwUri">节名</param>
    /// <param name="nwItem">条目类型</param>
    /// <param name="nwWord">条目值</param>
    /// <returns>true:保存成功; false:保存失败</returns>
    internal static bool AddEntry(string nwUri, string nwItem, string nwWord)
    {
        lock (typeof(NameStore))
        {
            bool saveOk = false;
            // The document is created here but only loaded after the size and duplicate checks
            // pass. When a check fails, no second parse happens.
            XmlDocument nwDoc = new XmlDocument();
            nwDoc.XmlResolver = null;
            // LoadEntries re-enters the same lock and reads the file as it is before this
            // addition.
            List<ItemKey> fitNWItems = LoadEntries(nwUri);
            // Sections are capped at 300 entries. With 299 present one more is appended, making
            // 300, and any later call returns false without touching the file.
            if (fitNWItems.Count < 300)
            {
                bool exists = false;
                if ((fitNWItems != null) && (fitNWItems.Count > 0))
                {
                    foreach (ItemKey filterItem in fitNWItems)
                    {
                        // The duplicate test ignores case but compares the raw arguments with
                        // values LoadEntries already upper-cased and trimmed. So nwItem " x1" is
                        // not a duplicate of a stored "X1", while "x1" is.
                        if ((string.Compare(nwItem, filterItem.GetCode(), true) == 0) &&
                            (string.Compare(nwWord, filterItem.GetGroup(), true) == 0))
                        {
                            exists = true;
                            break;
                        }
                    }
                }

                // When an equal entry already exists, saveOk stays false and nothing is written.
                if (!exists)
                {
                    EnsureConfigPath();
                    if (!string.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
                    {
                        nwDoc.Load(ncfgFullName);
                        XmlNodeList nodelist = nwDoc.GetElementsByTagName(StringTable.LookupString(130614369));
                        if ((nodelist != null) && (nodelist.Count != 0))
                        {
                            XmlNode node = null;

                            // The section lookup repeats LoadEntries's rule (case-sensitive name,
                            // last match wins). The new child therefore lands in the same section
                            // whose count and duplicates were just checked.
                            foreach (XmlNode n in nodelist)
                            {
                                foreach (XmlAttribute att in n.Attributes)
                                {
                                    if ((string.Compare(att.Name, StringTable.LookupString(130629303)) == 0) && (string.Compare(att.Value, nwUri) == 0))
                                    {
                                        node = n;
                                        break;
                                    }
                                }
                            }
                            if (node != null)
                            {
                                // The new child carries the code attribute from nwItem and the
                                // group attribute from nwWord. Both are written exactly as given,
                                // without upper-casing or trimming; readers normalise them on
                                // load.
                                XmlElement descendantNode = nwDoc.CreateElement(StringTable.LookupString(130614289));
                                XmlAttribute typeAttr = nwDoc.CreateAttribute(StringTable.LookupString(130629594));
                                typeAttr.Value = nwItem;
                                XmlAttribute itemAttr = nwDoc.CreateAttribute(StringTable.LookupString(130629242));
                                itemAttr.Value = nwWord;
                                descendantNode.Attributes.Append(typeAttr);
                                descendantNode.Attributes.Append(itemAttr);
                                node.AppendChild(descendantNode);
                                saveOk = true;
                            }
                        }
                    }
                }
            }
            if (saveOk)
            {
                // Reached only after a child was appended to a matching section.
                nwDoc.Save(ncfgFullName);
            }
            return saveOk;
        }
    }

    /// <summary>
    /// 获得节名列表
    /// </summary>
    /// <returns>返回节名列表</returns>
    internal static List<string> ListSections()
    {
        lock (typeof(NameStore))
        {
            // Every section element in the file contributes its name attribute, in document order,
            // with original casing and with duplicates kept. The list is empty when the file is
            // missing.
            List<string> nuris = new List<string>();
            EnsureConfigPath();
            if (!string.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
            {
                XmlDocument filterDoc = new XmlDocument();
                filterDoc.XmlResolver = null;
                filterDoc.Load(ncfgFullName);
                XmlNodeList nodelist = filterDoc.GetElementsByTagName(StringTable.LookupString(130614369));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    foreach (XmlNode n in nodelist)
                    {
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            // Only the attribute name is tested here, case-sensitively. Every
                            // section carrying that attribute is listed.
                            if (string.Compare(att.Name, StringTable.LookupString(130629303)) == 0)
                            {
                                string nu = att.Value;
                                nuris.Add(nu);
                            }
                        }
                    }
                }
            }
            return nuris;
        }
    }

    /// <summary>
    /// 新建一节
    /// </summary>
    /// <param name="nwUri">节名</param>
    /// <returns>true:保存成功</returns>
    internal static bool CreateSection(string nwUri)
    {
        lock (typeof(NameStore))
        {
            bool saveOk = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            // ListSections re-enters the lock. Its names are compared ignoring case, so with
            // "Alpha" present a request for "ALPHA" throws SettingsException, whose message is a
            // looked-up prefix followed by the requested name.
            List<string> nuris = ListSections();
            foreach (string nu in nuris)
            {
                if (string.Compare(nu, nwUri, true) == 0)
                {
                    throw new SettingsException(StringTable.LookupString(130614277) + nwUri);
                }
            }

            EnsureConfigPath();
            // When the file is missing, a starter document is written from three looked-up
            // fragments with the master node name inserted twice. The writer is closed before Load
            // so the text is complete on disk.
            if (string.IsNullOrEmpty(ncfgFullName) || !File.Exists(ncfgFullName))
            {
                StreamWriter sw = File.CreateText(ncfgFullName);
                sw.Write(StringTable.LookupString(130614318) + keywordMasterNode + StringTable.LookupString(130614742) + keywordMasterNode + StringTable.LookupString(130614730));
                sw.Close();
            }
            xDoc.Load(ncfgFullName);
            // The section container is looked up first. If it is absent, the master element is
            // found or created, and a new container is appended under it.
            XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614770));

            XmlElement rootNode = null;
            if ((nodelist == null) || (nodelist.Count == 0))
            {
                nodelist = xDoc.GetElementsByTagName(keywordMasterNode);
                if ((nodelist == null) || (nodelist.Count == 0))
                {
                    // Reached only when the loaded text has no master element at all. A new one is
                    // appended to the document itself.
                    rootNode = xDoc.CreateElement(keywordMasterNode);
                    xDoc.AppendChild(rootNode);
                }
                else
                {
                    rootNode = (XmlElement)nodelist[0];
                }

                XmlElement childElem = xDoc.CreateElement(StringTable.LookupString(130614770));
                rootNode.AppendChild(childElem);

                // rootNode is redirected to the new container so that the section below is
                // appended inside it rather than under the master element.
                rootNode = childElem;
            }
            else
            {
                rootNode = (XmlElement)nodelist[0];
            }

            // The new section holds only its name attribute. Entries are added to it later through
            // AddEntry.
            XmlElement sectionElem = xDoc.CreateElement(StringTable.LookupString(130614369));
            XmlAttribute att = xDoc.CreateAttribute(StringTable.LookupString(130629303));
            att.Value = nwUri;
            sectionElem.Attributes.Append(att);
            rootNode.AppendChild(sectionElem);
            // saveOk is always true on this path. Problems surface as exceptions from file access
            // or XML parsing, never as a false result.
            saveOk = true;

            if (saveOk)
            {
                xDoc.Save(ncfgFullName);
            }
            return saveOk;
        }
    }

    /// <summary>
    /// 删除一节
    /// </summary>
    /// <param name="nwUri">节名</param>
    /// <returns>true:删除成功; false:删除失败</returns>
    internal static bool RemoveSection(string nwUri)
    {
        lock (typeof(NameStore))
        {
            bool removeOk = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            EnsureConfigPath();
            if (!string.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
            {
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614369));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    // The parent of the first section element found serves as the node the matched
                    // section is removed from.
                    XmlNode rootNode = nodelist[0].ParentNode;
                    XmlNode node = null;
                    foreach (XmlNode n in nodelist)
                    {
                        bool isFind = false;
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            // Unlike LoadEntries and AddEntry, both attribute name and value are
                            // matched ignoring case here. The search stops at the first match.
                            if ((string.Compare(att.Name, StringTable.LookupString(130629303), true) == 0) &&
                                (string.Compare(att.Value, nwUri, true) == 0))
                            {
                                node = n;
                                isFind = true;
                                break;
                            }
                        }
                        if (isFind)
                        {
                            break;
                        }
                    }
                    if (node != null)
                    {
                        // Removing the section element also removes every entry child it holds.
                        rootNode.RemoveChild(node);
                        removeOk = true;
                    }
                }
            }

            if (removeOk)
            {
                xDoc.Save(ncfgFullName);
            }
            return removeOk;
        }
    }


    /// <summary>
    /// 获取当前名称
    /// </summary>
    /// <returns>当前名称</returns>
    internal static string GetCurrentName()
    {
        // Stays null when the file is missing, no current-name element exists, or that element
        // lacks the name attribute.
        string fFilePath = null;
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(ncfgFullName);
                // Only the first current-name element in the document is consulted.
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614766));
                if (nodelist != null && nodelist.Count != 0)
                {
                    XmlNode node = nodelist[0];

                    // The Attributes indexer returns null for an absent name, which the following
                    // test handles.
                    XmlAttribute att = node.Attributes[StringTable.LookupString(130629303)];
                    if (att != null)
                    {
                        fFilePath = att.Value;
                    }
                }
            }
        }
        return fFilePath;
    }


    /// <summary>
    /// 写入当前名称
    /// </summary>
    /// <param name="textFile">当前名称</param>
    /// <returns>当前名称</returns>
    internal static string SetCurrentName(string textFile)
    {
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614766));

                XmlNode rootNode = null;
                // This follows the same find-or-create pattern as CreateSection: reuse the
                // current-name element if present, otherwise attach a new one under the master
                // element, creating that too if needed.
                if ((nodelist == null) || (nodelist.Count == 0))
                {
                    nodelist = xDoc.GetElementsByTagName(keywordMasterNode);
                    if ((nodelist == null) || (nodelist.Count == 0))
                    {
                        rootNode = xDoc.CreateElement(keywordMasterNode);
                        xDoc.AppendChild(rootNode);
                    }
                    else
                    {
                        rootNode = (XmlElement)nodelist[0];
                    }

                    XmlElement childElem = xDoc.CreateElement(StringTable.LookupString(130614766));
                    rootNode.AppendChild(childElem);
                    
                    rootNode = childElem;
                }
                else
                {
                    rootNode = nodelist[0];
                }

                // An existing name attribute is overwritten in place; otherwise a new one is
                // appended, so the element keeps a single such attribute.
                XmlAttribute att = rootNode.Attributes[StringTable.LookupString(130629303)];
                if (att != null)
                {
                    att.Value = textFile;
                }
                else
                {
                    att = xDoc.CreateAttribute(StringTable.LookupString(130629303));
                    att.Value = textFile;
                    rootNode.Attributes.Append(att);
                }
                // When the file exists, the document is saved every time, even if the value is
                // unchanged.
                xDoc.Save(ncfgFullName);
            }
        }
        // The argument is returned whether or not anything was written. When the file is missing
        // nothing is saved, so the return value does not confirm a write.
        return textFile;            
    }

    /// <summary>
    /// 获得记录列表
    /// </summary>
    /// <returns>返回记录列表</returns>
    internal static List<ValueTriple> LoadRecords()
    {
        List<ValueTriple> nwitems = new List<ValueTriple>();
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(ncfgFullName);
                // Only the first record container is read. Each of its direct children yields one
                // ValueTriple, in order.
                XmlNodeList nodelist = xdoc.GetElementsByTagName(StringTable.LookupString(130621765));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    XmlNode node = nodelist[0];
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        ValueTriple nwitem = new ValueTriple();
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            // Lower-cased attribute names are mapped to the first, second and
                            // third values. Any other attribute is logged as a warning with its
                            // original name and otherwise ignored.
                            string attName = att.Name.ToLower();
                            if (attName == StringTable.LookupString(130629594))
                            {
                                nwitem.SetFirstValue(att.Value);
                            }
                            else if (attName == StringTable.LookupString(130629303))
                            {
                                nwitem.SetSecondValue(att.Value);
                            }
                            else if (attName == StringTable.LookupString(130629242))
                            {
                                nwitem.SetThirdValue(att.Value);
                            }
                            else
                            {
                                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130614661), new object[] { att.Name });
                            }
                        }
                        // A record is added even when some of its three values were never set.
                        nwitems.Add(nwitem);
                    }
                }
            }
            return nwitems;
        }
    }

    /// <summary>
    /// 保存记录列表
    /// </summary>
    /// <param name="items">记录列表</param>
    internal static void SaveRecords(List<ValueTriple> items)
    {
        lock (typeof(NameStore))
        {
            bool saveOk = false;
            // xDoc stays null unless the file exists. In that case saveOk also stays false, so
            // Save is never called on a null document.
            XmlDocument xDoc = null;
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130621765));
                XmlNode node = null;
                if ((nodelist == null) || (nodelist.Count == 0))
                {
                    // A missing container is created only under an existing document element. With
                    // no root element nothing is stored, and the method returns without any
                    // signal.
                    if (xDoc.DocumentElement != null)
                    {
                        XmlElement descendantNode = xDoc.CreateElement(StringTable.LookupString(130621765));
                        xDoc.DocumentElement.AppendChild(descendantNode);
                        node = descendantNode;
                    }
                }
                else
                {
                    node = nodelist[0];
                }
                if (node != null)
                {
                    // RemoveAll drops both the children and the attributes of the container. The
                    // passed list therefore fully replaces the previous records, and an empty list
                    // leaves an empty container.
                    node.RemoveAll();
                    foreach (ValueTriple item in items)
                    {
                        // Each triple becomes one child whose three attributes use the same lookup
                        // ids that LoadRecords maps back to first, second and third.
                        XmlElement descendantNode = xDoc.CreateElement(StringTable.LookupString(130614715));
                        node.AppendChild(descendantNode);
                        XmlAttribute typeAtt = xDoc.CreateAttribute(StringTable.LookupString(130629594));
                        typeAtt.Value = item.GetFirstValue();
                        descendantNode.Attributes.Append(typeAtt);
                        XmlAttribute itemAtt = xDoc.CreateAttribute(StringTable.LookupString(130629303));
                        itemAtt.Value = item.GetSecondValue();
                        descendantNode.Attributes.Append(itemAtt);
                        XmlAttribute paramAtt = xDoc.CreateAttribute(StringTable.LookupString(130629242));
                        paramAtt.Value = item.GetThirdValue();
                        descendantNode.Attributes.Append(paramAtt);
                    }
                    saveOk = true;
                }
            }
            if (saveOk)
            {
                xDoc.Save(ncfgFullName);
            }
        }
    }


    /// <summary>
    /// 获取默认名单列表
    /// </summary>
    /// <returns>默认名单列表</returns>
    internal static List<string> LoadDefaultItems()
    {
        // Delegates to LoadItems with a fixed element name, so default items are read exactly like
        // any other item list.
        return LoadItems(StringTable.LookupString(130614697));
    }

    /// <summary>
    /// 保存默认名单列表
    /// </summary>
    /// <param name="unsafes">名单列表</param>
    /// <returns>true:操作成功；false:操作失败</returns>
    internal static bool SaveDefaultItems(List<string> unsafes)
    {
        // Writes through SaveItems under the same fixed element name that LoadDefaultItems reads.
        return SaveItems(StringTable.LookupString(130614697), unsafes);
    }

    /// <summary>
    /// 获取名单列表
    /// </summary>
    /// <param name="nwRootNodeName">xml节点名</param>
    /// <returns>名单列表</returns>
    internal static List<string> LoadItems(string nwRootNodeName)
    {
        List<string> unsafes = new List<string>();
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(ncfgFullName);
                // The element name comes from the caller. Only the first element with that tag is
                // read, wherever it sits in the document.
                XmlNodeList nodelist = xdoc.GetElementsByTagName(nwRootNodeName);
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    XmlNode node = nodelist[0];
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        string unsafeItem = null;
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            if (att.Name.ToLower() == StringTable.LookupString(130629594))
                            {
                                // The value is upper-cased and trimmed. A child lacking the
                                // attribute adds a null, keeping one list slot per child.
                                unsafeItem = att.Value.ToUpper().Trim();
                            }
                        }
                        unsafes.Add(unsafeItem);
                    }
                }

            }

            return unsafes;
        }
    }


    /// <summary>
    /// 保存名单列表
    /// </summary>
    /// <param name="nwRootNodeName">xml节点名</param>
    /// <param name="unsafes">名单列表</param>
    /// <returns>true:操作成功；false:操作失败</returns>
    internal static bool SaveItems(string nwRootNodeName, List<string> unsafes)
    {
        lock (typeof(NameStore))
        {
            bool saveOk = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            EnsureConfigPath();
            if (!string.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
            {
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(nwRootNodeName);
                XmlElement rootNode = null;
                XmlNode node = null;
                // A missing list element is attached under the existing document element, or under
                // a newly created master element when the document has none.
                if ((nodelist == null) || (nodelist.Count == 0))
                {
                    if (xDoc.DocumentElement == null)
                    {
                        rootNode = xDoc.CreateElement(keywordMasterNode);
                        xDoc.AppendChild(rootNode);
                    }
                    else
                    {
                        rootNode = xDoc.DocumentElement;
                    }
                    XmlElement descendantNode = xDoc.CreateElement(nwRootNodeName);
                    rootNode.AppendChild(descendantNode);
                    node = descendantNode;
                }
                else
                {
                    node = (XmlElement)nodelist[0];
                }
                // RemoveAll clears the old children and attributes. The list is then written in
                // order, one child per string, with values stored as given.
                node.RemoveAll();
                for (int i = 0; i < unsafes.Count; i++)
                {
                    string unsafeItem = unsafes[i];
                    XmlElement descendantNode = xDoc.CreateElement(StringTable.LookupString(130614289));
                    XmlAttribute att = xDoc.CreateAttribute(StringTable.LookupString(130629594));
                    att.Value = unsafeItem;
                    descendantNode.Attributes.Append(att);
                    node.AppendChild(descendantNode);
                }
                // The result is true whenever the file existed, even for an empty list. It is
                // false only when the file is missing, in which case nothing is written.
                saveOk = true;
            }

            if (saveOk)
            {
                xDoc.Save(ncfgFullName);
            }
            return saveOk;
        }
    }

    /// <summary>
    /// 写入默认名称
    /// </summary>
    /// <param name="activeUri">默认名称</param>
    /// <returns>默认名称</returns>
    internal static string SetDefaultName(string activeUri)
    {
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614621));

                XmlNode rootNode = null;
                // Uses the same find-or-create pattern as SetCurrentName, but for the default-name
                // element.
                if (nodelist == null || nodelist.Count == 0 )
                {
                    nodelist = xDoc.GetElementsByTagName(keywordMasterNode);
                    if (nodelist == null || nodelist.Count == 0 )
                    {
                        rootNode = xDoc.CreateElement(keywordMasterNode);
                        xDoc.AppendChild(rootNode);
                    }
                    else
                    {
                        rootNode = (XmlElement)nodelist[0];
                    }

                    XmlElement childElem = xDoc.CreateElement(StringTable.LookupString(130614621));
                    rootNode.AppendChild(childElem);
                    
                    rootNode = childElem;
                }
                else
                {
                    rootNode = nodelist[0];                
                }

                XmlAttribute att = rootNode.Attributes[StringTable.LookupString(130629303)];
                if (att != null)
                {
                    att.Value = activeUri;
                }
                else
                {
                    att = xDoc.CreateAttribute(StringTable.LookupString(130629303));
                    att.Value = activeUri;
                    rootNode.Attributes.Append(att);
                }

                // Saved every time the file exists. As with SetCurrentName, the returned argument
                // does not show whether a write happened.
                xDoc.Save(ncfgFullName);
            }
        }
        return activeUri;
    }


    /// <summary>
    /// 获取默认名称
    /// </summary>
    /// <returns>默认名称</returns>
    internal static string GetDefaultName()
    {
        // Null when the file, the default-name element or its name attribute is missing.
        // LoadCurrentValues treats null or empty as "no default".
        string nwUri = null;
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614621));
                if (nodelist != null && nodelist.Count != 0)
                {
                    XmlNode node = nodelist[0];

                    XmlAttribute att = node.Attributes[StringTable.LookupString(130629303)];
                    if (att != null)
                    {
                        nwUri = att.Value;
                    }
                }
            }
        }
        return nwUri;
    }

    
    /// <summary>
    /// 获得名称列表
    /// </summary>
    /// <returns>返回名称列表</returns>
    internal static List<string> ListNames()
    {
        List<string> nwuris = new List<string>();
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (!string.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(ncfgFullName);
                // Every name element anywhere in the document is listed, not only those inside the
                // names container, in document order and with duplicates kept.
                XmlNodeList nodelist = xdoc.GetElementsByTagName(StringTable.LookupString(130614640));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    foreach (XmlNode n in nodelist)
                    {
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            if (string.Compare(att.Name, StringTable.LookupString(130629303)) == 0)
                            {
                                string nu = att.Value;
                                nwuris.Add(nu);
                            }
                        }
                    }
                }
            }
            return nwuris;
        }            
    }

    /// <summary>
    /// 添加名称
    /// </summary>
    /// <param name="nwUri">名称</param>
    /// <returns>true:保存成功</returns>
    internal static bool AddName(string nwUri)
    {
        lock (typeof(NameStore))
        {
            bool saveOk = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            // ListNames re-enters the lock. A name equal to an existing one, ignoring case, throws
            // SettingsException before anything is written.
            List<string> nwuris = ListNames();
            foreach (string nu in nwuris)
            {
                if (string.Compare(nu, nwUri, true) == 0)
                {
                    throw new SettingsException(StringTable.LookupString(130614277) + nwUri);
                }
            }

            EnsureConfigPath();
            // Creates the starter file as CreateSection does, but with WriteLine, so the text ends
            // with a line break.
            if (string.IsNullOrEmpty(ncfgFullName) || !File.Exists(ncfgFullName))
            {
                StreamWriter sw = File.CreateText(ncfgFullName);
                sw.WriteLine(StringTable.LookupString(130614318) + keywordMasterNode + StringTable.LookupString(130614742) + keywordMasterNode + StringTable.LookupString(130614730));
                sw.Close();
            }
            xDoc.Load(ncfgFullName);
            // The names container is found, or created under the master element, which is itself
            // created when the document lacks one.
            XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614634));

            XmlElement rootNode = null;
            if ((nodelist == null) || (nodelist.Count == 0))
            {
                nodelist = xDoc.GetElementsByTagName(keywordMasterNode);
                if ((nodelist == null) || (nodelist.Count == 0))
                {
                    rootNode = xDoc.CreateElement(keywordMasterNode);
                    xDoc.AppendChild(rootNode);
                }
                else
                {
                    rootNode = (XmlElement)nodelist[0];
                }

                XmlElement childElem = xDoc.CreateElement(StringTable.LookupString(130614634));
                rootNode.AppendChild(childElem);

                rootNode = childElem;
            }
            else
            {
                rootNode = (XmlElement)nodelist[0];
            }

            // The new name element holds only its name attribute. Its value children are filled in
            // later by ReplaceSectionValues.
            XmlElement nameElem = xDoc.CreateElement(StringTable.LookupString(130614640));
            XmlAttribute att = xDoc.CreateAttribute(StringTable.LookupString(130629303));
            att.Value = nwUri;
            nameElem.Attributes.Append(att);
            rootNode.AppendChild(nameElem);
            // Always true on this path. Failures arrive as exceptions instead.
            saveOk = true;

            if (saveOk)
            {
                xDoc.Save(ncfgFullName);
            }
            return saveOk;
        }
    }

    /// <summary>
    /// 删除名称
    /// </summary>
    /// <param name="nwUri">名称</param>
    /// <returns>true:删除成功; false:删除失败</returns>
    internal static bool RemoveName(string nwUri)
    {
        lock (typeof(NameStore))
        {
            bool removeOk = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            EnsureConfigPath();
            if (!string.IsNullOrEmpty(ncfgFullName) && File.Exists(ncfgFullName))
            {
                xDoc.Load(ncfgFullName);
                XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614634));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    // Only direct children of the first names container are searched, unlike
                    // ListNames, which sees name elements anywhere.
                    XmlNode nodesContainer = nodelist[0];
                    XmlNode node = null;
                    foreach (XmlNode n in nodesContainer.ChildNodes)
                    {
                        bool isFind = false;
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            // Attribute name and value are both matched ignoring case, and the
                            // first match is taken.
                            if ((string.Compare(att.Name, StringTable.LookupString(130629303), true) == 0) &&
                                (string.Compare(att.Value, nwUri, true) == 0))
                            {
                                node = n;
                                isFind = true;
                                break;
                            }
                        }
                        if (isFind)
                        {
                            break;
                        }
                    }
                    if (node != null)
                    {
                        // Removing the name element also removes all the value children stored
                        // under it.
                        nodesContainer.RemoveChild(node);
                        removeOk = true;
                    }
                }
            }

            if (removeOk)
            {
                xDoc.Save(ncfgFullName);
            }
            return removeOk;
        }
    }

    /// <summary>
    /// 获得某名称下的值列表
    /// </summary>
    /// <param name="nwUri">名称</param>
    /// <returns>返回值列表</returns>
    internal static List<string> LoadSectionValues(string nwUri)
    {
        List<string> items = new List<string>();
        lock (typeof(NameStore))
        {
            EnsureConfigPath();
            if (ncfgFullName != null && File.Exists(ncfgFullName))
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(ncfgFullName);
                // Name elements are searched across the whole document by tag, not through the
                // container.
                XmlNodeList nodelist = xdoc.GetElementsByTagName(StringTable.LookupString(130614640));
                if ((nodelist != null) && (nodelist.Count != 0))
                {
                    XmlNode nodesContainer = null;
                    foreach (XmlNode n in nodelist)
                    {
                        foreach (XmlAttribute att in n.Attributes)
                        {
                            // The name match is case-sensitive. As in LoadEntries, the break
                            // leaves only the attribute loop, so with duplicate names the last one
                            // wins.
                            if ((string.Compare(att.Name, StringTable.LookupString(130629303)) == 0) &&
                                (string.Compare(att.Value, nwUri) == 0))
                            {
                                nodesContainer = n;
                                break;
                            }
                        }
                    }
                    if (nodesContainer != null)
                    {
                        foreach (XmlNode n in nodesContainer.ChildNodes)
                        {
                            string item = null;
                            foreach (XmlAttribute att in n.Attributes)
                            {
                                if (att.Name.ToLower() == StringTable.LookupString(130629594))
                                {
                                    // Values are upper-cased and trimmed. A child without the
                                    // attribute contributes a null entry.
                                    item = att.Value.ToUpper().Trim();
                                }
                            }
                            items.Add(item);
                        }
                    }
                }
            }

            return items;
        }
    }

    /// <summary>
    /// 获得默认名称下的值列表
    /// </summary>
    /// <returns>返回值列表</returns>
    internal static List<string> LoadCurrentValues()
    {
        List<string> items = new List<string>();
        // The default name and its values are read under two separate lock acquisitions, not as
        // one atomic read. No default name yields an empty list.
        string nwUri = GetDefaultName();
        if (!string.IsNullOrEmpty(nwUri))
            items = LoadSectionValues(nwUri);
        return items;
    }

    /// <summary>
    /// 更新某名称下的值列表
    /// </summary>
    /// <param name="nwUri">名称</param>
    /// <param name="items">值列表</param>
    internal static bool ReplaceSectionValues(string nwUri, List<string> items)
    {
        lock (typeof(NameStore))
        {
            bool saveOk = false;
            bool setupDefault = false;
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            // The existence test ignores case. A missing name is first created by AddName, which
            // saves the file under the lock this thread already holds.
            List<string> nwuris = ListNames();
            foreach (string nu in nwuris)
            {
                if (string.Compare(nu, nwUri, true) == 0)
                {
                    setupDefault = true;
                    break;
                }
            }
            if (!setupDefault)
            {
                AddName(nwUri);
            }

            EnsureConfigPath();
            if (string.IsNullOrEmpty(ncfgFullName) || !File.Exists(ncfgFullName))
            {
                StreamWriter sw = File.CreateText(ncfgFullName);
                sw.WriteLine(StringTable.LookupString(130614318) + keywordMasterNode + StringTable.LookupString(130614742) + keywordMasterNode + StringTable.LookupString(130614730));
                sw.Close();
            }
            // Loading happens after the possible AddName call, so a name element just created is
            // present in this document.
            xDoc.Load(ncfgFullName);
            XmlNodeList nodelist = xDoc.GetElementsByTagName(StringTable.LookupString(130614634));

            XmlNode rootNode = null;
            
            if ((nodelist != null) && (nodelist.Count != 0))
            {
                rootNode = nodelist[0];
                XmlNode node = null;
                // Only direct children of the first names container are scanned, matching the name
                // attribute ignoring case.
                foreach (XmlNode n in rootNode.ChildNodes)
                {
                    XmlAttribute att = n.Attributes[StringTable.LookupString(130629303)];
                    if ((att != null) && (string.Compare(att.Value.ToString(), nwUri, true) == 0))
                    {
                        node = n;
                        break;
                    }
                }
                if (node != null)
                {
                    // RemoveAll also deletes the name attribute, so the lookup that follows finds
                    // none and recreates it from nwUri. The stored name takes the caller's casing:
                    // "Alpha" replaced through "ALPHA" is saved as "ALPHA".
                    node.RemoveAll();
                    XmlAttribute att = node.Attributes[StringTable.LookupString(130629303)];
                    if (att == null)
                    {
                        att = xDoc.CreateAttribute(StringTable.LookupString(130629303));
                        att.Value = nwUri;
                        node.Attributes.Append(att);
                    }
                    // Each string becomes one child carrying the attribute id that
                    // LoadSectionValues reads back. Values are written as given, in list order.
                    foreach (string item in items)
                    {
                        XmlElement descendantNode = xDoc.CreateElement(StringTable.LookupString(130614543));
                        XmlAttribute itemAtt = xDoc.CreateAttribute(StringTable.LookupString(130629594));
                        itemAtt.Value = item;
                        descendantNode.Attributes.Append(itemAtt);
                        node.AppendChild(descendantNode);
                    }
                    // Stays false when no names container or matching name element exists after
                    // loading. In that case nothing is saved, although AddName may already have
                    // written the file.
                    saveOk = true;
                }
            }

            if (saveOk)
            {
                xDoc.Save(ncfgFullName);
            }
            return saveOk;
        }
    }
}
