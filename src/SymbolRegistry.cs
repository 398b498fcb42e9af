using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

internal sealed class SymbolRegistry
{
    private static string fileName;
    private static ArrayList wList;

    public SymbolRegistry()
    {
    }

    private static string wGetFileName()
    {
        if (fileName != null)
        {
            return fileName;
        }
        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        fileName = Path.Combine(path, StringTable.LookupString(130580568));
        if (fileName.ToLower().StartsWith("file:\\"))
        {
            fileName = fileName.Substring(6);
        }
        return fileName;
    }

    internal static bool RegisterSymbol(string url)
    {
        string str = url.ToLower();
        string str2 = null;
        string str3 = GetSidecarPath();
        str3 = str3.Replace('\\', '/');
        if (((string.Compare(url, StringTable.LookupString(130580554), true) == 0) || url.Contains(str3)) || str3.Contains(url))
        {
            return false;
        }
        bool flag = false;
        if (wList == null)
        {
            wInit();
        }
        str2 = NormalizeKey(str);
        Type type = typeof(SymbolRegistry);
        lock (type)
        {
            for (int i = 0; i < wList.Count; i++)
            {
                RankedItem url2 = wList[i] as RankedItem;
                string str4 = url2.GetText().ToLower();
                string str5 = null;
                str4 = str4.Replace(StringTable.LookupString(130629171), string.Empty);
                str4 = str4.Replace(StringTable.LookupString(130638563), string.Empty);
                str5 = NormalizeKey(str4);
                if (string.Compare(str5, str2, true) == 0)
                {
                    url2.SetRank(url2.GetRank() + 1);
                    flag = true;
                }
                if (flag)
                {
                    break;
                }
            }
            if (!flag)
            {
                RankedItem item = new RankedItem(url, 0);
                wList.Add(item);
            }
        }
        wWrite(wList);
        return true;
    }

    private static ArrayList wInit()
    {
        wGetFileName();
        wList = new ArrayList();
        if ((fileName != null) && File.Exists(fileName))
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlNodeList elementsByTagName = document.GetElementsByTagName(StringTable.LookupString(130617093));
            if ((elementsByTagName != null) && (elementsByTagName.Count != 0))
            {
                foreach (XmlNode node in elementsByTagName)
                {
                    string url = null;
                    string sCount = null;
                    if (string.Compare(node.Name, StringTable.LookupString(130617093), true) == 0)
                    {
                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            string str4 = attribute.Name.ToLower();
                            if (str4 == null)
                            {
                                continue;
                            }
                            if (str4 == "url")
                            {
                                url = attribute.InnerText;
                            }
                            else if (str4 == "count")
                            {
                                sCount = attribute.InnerText;
                            }
                        }
                        RankedItem url2 = new RankedItem(url);
                        try
                        {
                            url2.SetRank(int.Parse(sCount));
                        }
                        catch
                        {
                        }
                        wList.Add(url2);
                    }
                }
            }
        }
        return wList;
    }

    private static void wWrite(ArrayList arr)
    {
        XmlDocument document = new XmlDocument();
        XmlElement newChild = document.CreateElement(StringTable.LookupString(130558841));
        document.AppendChild(newChild);
        arr.Sort(new RankDescendingComparer());
        foreach (RankedItem url in arr)
        {
            XmlElement element2 = document.CreateElement(StringTable.LookupString(130617093));
            element2.SetAttribute("url", url.GetText());
            element2.SetAttribute("count", url.GetRank().ToString());
            newChild.AppendChild(element2);
        }
        document.Save(fileName);
        wProcWrite(arr);
    }

    internal static void ClearRegistry()
    {
        wList.Clear();
        wWrite(wList);
    }

    internal static string GetSidecarPath()
    {
        wGetFileName();
        string directoryName = Path.GetDirectoryName(fileName);
        string path = Path.Combine(directoryName, StringTable.LookupString(130580584));
        return path;
    }

    internal static string NormalizeKey(string url)
    {
        url = url.Replace(StringTable.LookupString(130629171), string.Empty);
        url = url.Replace(StringTable.LookupString(130638563), string.Empty);
        int index = url.IndexOf('/');
        if (index > 0)
        {
            url = url.Substring(0, index);
        }
        return url;
    }

    private static void wProcWrite(ArrayList uList)
    {
        string path = GetSidecarPath();
        string brush = StringTable.LookupString(130580485);
        string temp = string.Empty;
        for (int i = 0; i < uList.Count; i++)
        {
            RankedItem url = uList[i] as RankedItem;
            string[] textArray1 = new string[] { StringTable.LookupString(130580930), url.GetText(), StringTable.LookupString(130580990), url.GetText(), StringTable.LookupString(130580961) };
            string str3 = string.Concat(textArray1);
            temp = temp + str3;
        }
        brush = brush.Replace(StringTable.LookupString(130580884), temp);
        StreamWriter writer = new StreamWriter(path);
        writer.WriteLine(brush);
        writer.Close();
    }
}
