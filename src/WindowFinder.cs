/*
 * Searches the desktop window tree for windows that match a chain of per-depth filters, where each
 * filter tests a window's class name and title. A search method builds the filter list and calls
 * FindWindows, which stores the list in static fields and starts EnumWindows. For each window, the
 * callback compares it with the filter for the current depth. If that is the last filter, the
 * window is recorded; otherwise the callback walks the window's descendants with the next filter.
 * Because this enumeration state is static, FindWindows holds a lock on the type for the whole
 * walk. Several search methods then drop duplicate handles, and some narrow the results by
 * process, file version, UI Automation id or registered DLL names before labelling them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Automation;
using System.Windows.Forms;

sealed class WindowFinder
{
    /// <summary>
    /// Matches the native enumeration callback signature: returning a nonzero value keeps the
    /// enumeration going, and zero would stop it.
    /// </summary>
    delegate int WindowEnumProc(IntPtr hwnd, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    static extern bool EnumWindows(WindowEnumProc lpEnumFunc, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    static extern bool EnumChildWindows(IntPtr hwndParent, WindowEnumProc lpEnumFunc, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    static extern IntPtr GetDesktopWindow();

    [DllImport("user32.dll", SetLastError = true)]
    static extern bool EnumThreadWindows(int dwThreadId, WindowEnumProc lpfn, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    static extern int GetWindowTextLength(IntPtr hWnd);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

    /// <summary>
    /// Private constructor: every member is static, so the type is used without creating instances.
    /// </summary>
    private WindowFinder()
    {
    }

    /// <summary>
    /// Kept in a static field so the delegate handed to native code stays reachable and is not
    /// collected while EnumWindows or EnumChildWindows may still call it. The callback's recursive
    /// walks reuse this same delegate.
    /// </summary>
    static WindowEnumProc enumWindowCallbacks = new WindowEnumProc(EnumChildWindowCallback);
    /// <summary>
    /// Filter chain for the current search, indexed by depth: element 0 tests top-level windows,
    /// element 1 their descendants, and so on. FindWindows sets it before any enumeration starts.
    /// </summary>
    static List<ProcessFilter> pVGrandCParentObjects = null;
    /// <summary>
    /// Windows that passed the last filter. FindWindows replaces it with a fresh list on each call
    /// and returns that list, so each search gets its own list.
    /// </summary>
    static List<WindowInfo> pVFoundWindowList = new List<WindowInfo>();
    /// <summary>
    /// Depth of the window being examined, used as the index into the filter chain. The callback
    /// raises it before descending and restores it afterwards.
    /// </summary>
    static int pVCurrentLevel = 0;

    /// <summary>
    /// Called once per window by EnumWindows and, recursively, by EnumChildWindows. A window passes
    /// when both the class test and the title test succeed for the filter at the current depth.
    /// Example with a three-filter chain: a top-level window passing filter 0 starts a walk of its
    /// descendants with filter 1; a descendant passing filter 1 starts a walk with filter 2; a
    /// window passing filter 2 (level 2 = Count - 1) is recorded. The return value is always 1, so
    /// a failing window never ends the walk of its siblings.
    /// </summary>
    private static int EnumChildWindowCallback(IntPtr hwnd, IntPtr lParam)
    {
        bool enumState = false;
        bool titleState = false;
        int enumCode = 1;
        // Class name and title are read into 255-character buffers, so longer text is cut off;
        // both are trimmed before comparison.
        StringBuilder classNameStrBuilder = new StringBuilder(255);
        WindowFinder.GetClassName(hwnd, classNameStrBuilder, 255);

        StringBuilder windowText = new StringBuilder(255);
        WindowFinder.GetWindowText(hwnd, windowText, 255);

        string className = classNameStrBuilder.ToString().Trim();
        string windowName = windowText.ToString().Trim();


        // The index stays within range: FindWindows rejects an empty chain, and the callback only
        // recurses while the level is below Count - 1.
        ProcessFilter parentControlObject = WindowFinder.pVGrandCParentObjects[WindowFinder.pVCurrentLevel];

        // Class test: a null or empty value accepts any class; otherwise the class name must begin
        // with the value, ignoring case. For a value of "Edit", the classes "Edit" and "EDITBOX"
        // pass but "RichEdit" does not.
        if (parentControlObject.GetValue() == null || parentControlObject.GetValue().Length == 0)
        {
            enumState = true;
        }
        else if (className.ToUpper().StartsWith(parentControlObject.GetValue().ToUpper()))
        {
            enumState = true;
        }


        // Title test: a null or empty name accepts any title, including an empty one.
        if (parentControlObject.GetName() == null || parentControlObject.GetName().Length == 0)
        {
            titleState = true;
        }
        else if (parentControlObject.GetName() == StringTable.LookupString(130660035))
        {
            if (windowName != null && windowName.Length > 0)
            {
                titleState = true;
            }
        }
        else
        {
            // Every occurrence of a looked-up substring is removed from the title before matching.
            // The two conditions together accept the name anywhere in the title, ignoring case:
            // StartsWith covers position 0 and IndexOf > 0 covers later positions.
            windowName = windowName.Replace(StringTable.LookupString(130638743), string.Empty);
            if (windowName.ToUpper().StartsWith(parentControlObject.GetName().ToUpper()) || 
                windowName.ToUpper().IndexOf(parentControlObject.GetName().ToUpper()) > 0)
            {
                titleState = true;
            }
        }


        // On the last filter, level Count - 1, the window is recorded along with lParam. lParam is
        // IntPtr.Zero for top-level windows and the matching ancestor's handle for descendants,
        // because the recursive call below passes hwnd as its lParam.
        if (enumState && titleState && WindowFinder.pVCurrentLevel >= WindowFinder.pVGrandCParentObjects.Count - 1)
        {
            WindowInfo controlHandle = new WindowInfo(hwnd, lParam);
            WindowFinder.pVFoundWindowList.Add(controlHandle);
            enumCode = 1;
        }
        else if (enumState && titleState)
        {
            // The level is saved and restored around the recursive walk so that siblings visited
            // after this window returns are still compared with this window's filter.
            // EnumChildWindows also visits grandchildren and deeper windows, so one window can be
            // reached through several matching ancestors and recorded more than once. This is why
            // several callers remove duplicate handles.
            int currentLevelTemp = WindowFinder.pVCurrentLevel;
            WindowFinder.pVCurrentLevel++;
            EnumChildWindows(hwnd, enumWindowCallbacks, hwnd);
            WindowFinder.pVCurrentLevel = currentLevelTemp;
            enumCode = 1;
        }
        else
        {
            enumCode = 1;
        }
        return enumCode;
    }

    /// <summary>
    /// Runs one search over all top-level windows with the given filter chain and returns the
    /// recorded windows in enumeration order. A null or empty chain yields an empty list without
    /// enumerating. The lock on the type object serializes searches, since the chain, level and
    /// result list are static and a concurrent search would overwrite them mid-walk.
    /// </summary>
    static internal List<WindowInfo> FindWindows(List<ProcessFilter> pVGrandCParentObjects)
    {
        lock (typeof(WindowFinder))
        {

            WindowFinder.pVGrandCParentObjects = pVGrandCParentObjects;
            WindowFinder.pVCurrentLevel = 0;
            // A new list rather than Clear, so lists returned by earlier calls are not emptied.
            pVFoundWindowList = new List<WindowInfo>();

            if (WindowFinder.pVGrandCParentObjects == null || WindowFinder.pVGrandCParentObjects.Count == 0)
            {
                return pVFoundWindowList;
            }

            // Blocks until every top-level window, and every descendant walk started by the
            // callback, has been processed; the results are then in pVFoundWindowList.
            EnumWindows(enumWindowCallbacks, IntPtr.Zero);

        }
        return pVFoundWindowList;
    }

    /// <summary>
    /// One-level search: returns top-level windows passing a single filter whose second argument is
    /// null. EnumWindows visits each top-level window once, so no deduplication is needed.
    /// </summary>
    static internal List<WindowInfo> FindMainWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130621863), null);
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }

    /// <summary>
    /// Four-level search: a top-level window, then descendants through three more filters, each
    /// having one of its two arguments null. The result is returned without deduplication, so the
    /// same handle can appear more than once.
    /// </summary>
    static internal List<WindowInfo> FindShellWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660043), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660073), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }

    /// <summary>
    /// Same shape as FindShellWindows but with a different top-level filter and a different third
    /// filter. FindDialogWindows and FindWithFallback reuse this same lower three-filter chain.
    /// </summary>
    static internal List<WindowInfo> FindSecondaryWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660021), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660007), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }

    /// <summary>
    /// Tries the four-level chain with one top-level filter. Only if that finds nothing does it
    /// repeat the search with a second top-level filter and the same lower three filters. The
    /// second result is returned as is, so the caller can still receive an empty list.
    /// </summary>
    static internal List<WindowInfo> FindWithFallback()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        List<WindowInfo>    pVFoundWindowList = null;
        ProcessFilter       pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130659920), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660007), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);

        pVFoundWindowList = FindWindows(pVGrandCParentObjects);
        // FindWindows does not return null, so the count alone decides whether the second search
        // runs.
        if (pVFoundWindowList != null && pVFoundWindowList.Count > 0)
        {
            return pVFoundWindowList;
        }

        pVGrandCParentObjects = new List<ProcessFilter>();
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130659912), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660007), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);

        pVFoundWindowList = FindWindows(pVGrandCParentObjects);
        return pVFoundWindowList;
    }

    /// <summary>
    /// Four-level search that differs from FindSecondaryWindows only in its top-level filter.
    /// </summary>
    static internal List<WindowInfo> FindDialogWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130659943), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660007), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }

    /// <summary>
    /// Searches a four-level chain and removes duplicate handles. If the first window's process
    /// executable has a file major version of 3 or more, it keeps only windows of that same process
    /// whose UI Automation id equals a looked-up string (case-sensitive compare). Below version 3,
    /// or when the process id is not positive, the deduplicated list is returned unfiltered.
    /// </summary>
    static internal List<WindowInfo> FindVersionedAutomationWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130659857), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659850));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660311), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660314));
        pVGrandCParentObjects.Add(pVCParentObjects);
        List<WindowInfo> pVControlHandles = FindWindows(pVGrandCParentObjects);

        if ( pVControlHandles != null && pVControlHandles.Count != 0)
        {
            List<WindowInfo> pVLstTmp = new List<WindowInfo>();

            // Duplicates are removed by handle, keeping the first occurrence and the original
            // order; the inner scan makes this quadratic in the number of results.
            foreach (WindowInfo control in pVControlHandles)
            {
                bool pVIsExist = false;
                foreach (WindowInfo tmp in pVLstTmp)
                {
                    if (tmp.GetHandle() == control.GetHandle())
                    {
                        pVIsExist = true;
                        break;
                    }
                }
                if (pVIsExist == false)
                {
                    pVLstTmp.Add(control);
                }
            }

            pVControlHandles = pVLstTmp;

            AutomationElement pVAutomationElement;

            // pVTmpProcessId receives the process of the first remaining window. pVProcessId ends
            // up holding that process's executable file major version, or stays 0 if the process
            // id was not positive.
            int pVTmpProcessId = -1;
            int pVProcessId = 0;
            if (pVControlHandles != null && pVControlHandles.Count > 0)
            {
                WindowFinder.GetWindowThreadProcessId(pVControlHandles[0].GetHandle(), out pVTmpProcessId);
                if (pVTmpProcessId > 0)
                {
                    Process pVProcess = Process.GetProcessById(pVTmpProcessId);
                    System.Diagnostics.FileVersionInfo pVFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(pVProcess.MainModule.FileName);
                    pVProcessId = pVFileVersionInfo.FileMajorPart;
                }
            }

            if (pVControlHandles != null && pVControlHandles.Count > 0 && pVProcessId >= 3 )
            {
                List<WindowInfo> pVLstTemp = new List<WindowInfo>();
                foreach (WindowInfo control in pVControlHandles)
                {
                    pVAutomationElement = AutomationElement.FromHandle(control.GetHandle());

                    int pvCurrentProcessId = -1;
                    WindowFinder.GetWindowThreadProcessId(control.GetHandle(), out pvCurrentProcessId);
                    // Windows from other processes are dropped even if their automation id
                    // matches, so only the process whose version was checked contributes.
                    if (pVAutomationElement != null && pvCurrentProcessId == pVTmpProcessId)
                    {
                        if (string.Compare(StringTable.LookupString(130660324), pVAutomationElement.Current.AutomationId)== 0)
                        {
                            pVLstTemp.Add(control);
                        }
                    }
                }
                pVControlHandles = pVLstTemp;

            }

        }

        return pVControlHandles;
    }

    /// <summary>
    /// Searches a five-level chain whose top-level filter depends on isPlugIn2, then removes
    /// duplicate handles. It keeps only windows whose registered DLL names include every name in a
    /// list from FeedSettings: the symbol list when isPlugIn2 is true, the watch list otherwise.
    /// Survivors are returned as new WindowInfo objects carrying only a handle and a numbered
    /// description. It returns the search result itself when nothing was found, null when the
    /// required list is empty, and an empty list after a message box when no window has all
    /// required DLLs.
    /// </summary>
    static internal List<WindowInfo> FindWindowsByMode(bool isPlugIn2)
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();

        pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;
        if(isPlugIn2)
        {
            pVCParentObjects = new ProcessFilter(StringTable.LookupString(130657315), null);
        }
        else 
        {
            pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660329), null);
        }
        
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660251));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130660272));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);
        List<WindowInfo> pVControlHandles = FindWindows(pVGrandCParentObjects);

        if (pVControlHandles == null || pVControlHandles.Count == 0)
        {
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130660263), new object[0]);
            return pVControlHandles;
        }

        // Logs the number of raw matches, duplicates included, before deduplication.
        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130660171), new object[] { pVControlHandles.Count });

        List<WindowInfo> pVLstTmp = new List<WindowInfo>();
        // Seeded with the first element; the search result is non-empty here, so index 0 exists.
        pVLstTmp.Add(pVControlHandles[0]);

        for (int i = 1; i < pVControlHandles.Count; i++)
        {
            bool pVIsExist = false;
            foreach (WindowInfo tmp in pVLstTmp)
            {
                if (tmp.GetHandle() == pVControlHandles[i].GetHandle())
                {
                    pVIsExist = true;
                    break;
                }
            }
            if (pVIsExist == false)
            {
                pVLstTmp.Add(pVControlHandles[i]);
            }
        }

        pVControlHandles = pVLstTmp;
        pVLstTmp = null;

        List<string> pVLstString = null;
        if (isPlugIn2)
        {
            pVLstString = FeedSettings.GetDefaultSymbolList();
        }
        else
        {
            pVLstString = FeedSettings.GetDefaultWatchList();
        }
        if (pVLstString == null || pVLstString.Count == 0)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130660120), new object[0]);
            return null;
        }

        pVLstTmp = new List<WindowInfo>();
        foreach (WindowInfo control in pVControlHandles)
        {
            // Windows with no registered DLLs are logged with their handle and excluded from the
            // result.
            string[] pvRegistDlls = WindowInfo2.GetRegisteredDlls(control.GetHandle());
            string pVRegistDllTmp = string.Empty;
            if (pvRegistDlls == null || pvRegistDlls.Length == 0)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130660146), new object[] { control.GetHandle() });
            }
            else
            {
                foreach (string tmp in pvRegistDlls)
                {
                    // Joins the names with a looked-up separator, only for the log line. For a.dll
                    // and b.dll, the text is a.dll, then the separator, then b.dll.
                    pVRegistDllTmp = pVRegistDllTmp.Length == 0 ? tmp : pVRegistDllTmp + StringTable.LookupString(130648261) + tmp;
                }
                Logger.WriteMessage(LogLevel.Info, pVRegistDllTmp, new object[0]);
                // Reset for each required name; the loop stops at the first required name missing
                // from the registered names, leaving the flag false. After the loop it is true
                // only when every required name was found, ignoring case. The required list was
                // checked as non-empty above, so the loop runs at least once.
                bool isNotUpgradeTest = false;
                foreach (string dllName in pVLstString)
                {
                    isNotUpgradeTest = false;
                    foreach (string dllNameTmp in pvRegistDlls)
                    {
                        if (string.Compare(dllName, dllNameTmp, true) == 0)
                        {
                            isNotUpgradeTest = true;
                            break;
                        }
                    }
                    if (isNotUpgradeTest == false)
                    {
                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648269), new object[] { dllName });
                        break;
                    }

                }
                if (isNotUpgradeTest)
                {
                    pVLstTmp.Add(control);
                }
            }
        }
        pVControlHandles = pVLstTmp;

        List<WindowInfo> pVResult = new List<WindowInfo>();
        if (pVControlHandles != null && pVControlHandles.Count > 0)
        {
            for (int i = 0; i < pVControlHandles.Count; i++)
            {
                WindowInfo pVItem = new WindowInfo();
                // Numbering starts at 1: the third window gets the looked-up prefix followed by 3.
                pVItem.SetDescription(StringTable.LookupString(130648294) + (i + 1).ToString());
                pVItem.SetHandle(pVControlHandles[i].GetHandle());
                pVResult.Add(pVItem);
            }
        }
        else
        {
            // Builds a message listing each required name after the looked-up text, separated by
            // another looked-up string, and shows it. The method then returns the empty pVResult.
            string pVMessage = StringTable.LookupString(130648211);
            foreach (string dllName in pVLstString)
            {
                pVMessage = pVMessage == null ? dllName : pVMessage + StringTable.LookupString(130614810) + dllName;
            }
            MessageBox.Show(pVMessage, StringTable.LookupString(130648232));
        }
        return pVResult;
    }

    /// <summary>
    /// Two-level counterpart of the non-isPlugIn2 path of FindWindowsByMode: same top-level filter,
    /// deduplication and watch-list DLL check, but no message box. Results are new WindowInfo
    /// objects built with IntPtr.Zero as the second argument. Descriptions are numbered from 0, so
    /// the first result gets the prefix followed by 0.
    /// </summary>
    static internal List<WindowInfo> FindFilteredWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();

        ProcessFilter pVCParentObjects = null;
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660329), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130659993));
        pVGrandCParentObjects.Add(pVCParentObjects);

        List<WindowInfo> pVControlHandles = FindWindows(pVGrandCParentObjects);
        List<WindowInfo> pVLstTmp = new List<WindowInfo>();
        // FindWindows does not return null, so the list is read directly; the count check only
        // guards the first-element seed when the result is empty.
        if (pVControlHandles.Count > 0)
        {
            pVLstTmp.Add(pVControlHandles[0]);
        }

        for (int i = 1; i < pVControlHandles.Count; i++)
        {
            bool pVIsExist = false;
            foreach (WindowInfo tmp in pVLstTmp)
            {
                if (tmp.GetHandle() == pVControlHandles[i].GetHandle())
                {
                    pVIsExist = true;
                    break;
                }
            }
            if (pVIsExist == false)
            {
                pVLstTmp.Add(pVControlHandles[i]);
            }
        }

        pVControlHandles = pVLstTmp;
        pVLstTmp = null;

        // Returns null, not an empty list, when the watch list is missing or empty, so callers
        // must handle both.
        List<string> pVLstString = FeedSettings.GetDefaultWatchList();
        if (pVLstString == null || pVLstString.Count == 0)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130660120), new object[0]);
            return null;
        }

        pVLstTmp = new List<WindowInfo>();
        foreach (WindowInfo control in pVControlHandles)
        {
            string[] pvRegistDlls = WindowInfo2.GetRegisteredDlls(control.GetHandle());
            string pVRegistDllTmp = string.Empty;
            if (pvRegistDlls == null || pvRegistDlls.Length == 0)
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130660146), new object[] { control.GetHandle() });
            }
            else
            {
                foreach (string tmp in pvRegistDlls)
                {
                    pVRegistDllTmp = pVRegistDllTmp.Length == 0 ? tmp : pVRegistDllTmp + StringTable.LookupString(130648261) + tmp;
                }
                Logger.WriteMessage(LogLevel.Info, pVRegistDllTmp, new object[0]);
                bool isNotUpgradeTest = false;
                foreach (string dllName in pVLstString)
                {
                    isNotUpgradeTest = false;
                    foreach (string dllNameTmp in pvRegistDlls)
                    {
                        if (string.Compare(dllName, dllNameTmp, true) == 0)
                        {
                            isNotUpgradeTest = true;
                            break;
                        }
                    }
                    if (isNotUpgradeTest == false)
                    {
                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130648269), new object[] { dllName });
                        break;
                    }

                }
                if (isNotUpgradeTest)
                {
                    pVLstTmp.Add(control);
                }
            }
        }

        pVControlHandles = pVLstTmp;

        List<WindowInfo> pVResult = new List<WindowInfo>();
        for (int i = 0; i < pVControlHandles.Count; i++)
        {
            WindowInfo pVItem = new WindowInfo(pVControlHandles[i].GetHandle(), IntPtr.Zero);
            pVItem.SetDescription(StringTable.LookupString(130648134) + i.ToString());
            pVResult.Add(pVItem);
        }
        return pVResult;
    }

    /// <summary>
    /// Six-level chain in which the four middle filters and the last filter share the same
    /// looked-up second argument; the last filter also sets a first argument. After deduplication,
    /// the WindowInfo objects from the search itself are given descriptions numbered from 1 and
    /// returned.
    /// </summary>
    static internal List<WindowInfo> FindNumberedWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();

        ProcessFilter pVCParentObjects = null;
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130648183), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648170));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648170));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648170));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648170));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130648113), StringTable.LookupString(130648170));
        pVGrandCParentObjects.Add(pVCParentObjects);

        List<WindowInfo> pVControlHandles = FindWindows(pVGrandCParentObjects);

        if (pVControlHandles != null && pVControlHandles.Count != 0)
        {
            List<WindowInfo> pVLstTmp = new List<WindowInfo>();
            pVLstTmp.Add(pVControlHandles[0]);

            for (int i = 1; i < pVControlHandles.Count; i++)
            {
                bool pVIsExist = false;
                foreach (WindowInfo tmp in pVLstTmp)
                {
                    if (tmp.GetHandle() == pVControlHandles[i].GetHandle())
                    {
                        pVIsExist = true;
                        break;
                    }
                }
                if (pVIsExist == false)
                {
                    pVLstTmp.Add(pVControlHandles[i]);
                }
            }

            pVControlHandles = pVLstTmp;

            if (pVControlHandles != null && pVControlHandles.Count > 0)
            {
                for (int i = 0; i < pVControlHandles.Count; i++)
                {
                    pVControlHandles[i].SetDescription(StringTable.LookupString(130648098) + (i + 1).ToString());
                }
            }
        }

        return pVControlHandles;
    }

    /// <summary>
    /// Six-level chain followed by deduplication and a filter that keeps windows whose UI
    /// Automation id equals a looked-up string, compared ignoring case. Unlike
    /// FindVersionedAutomationWindows, no process or file-version check is made here.
    /// </summary>
    static internal List<WindowInfo> FindAutomationIdWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();

        ProcessFilter pVCParentObjects = null;
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130657427), null);
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648519));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648519));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648519));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130660035), StringTable.LookupString(130648519));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(null, StringTable.LookupString(130648519));
        pVGrandCParentObjects.Add(pVCParentObjects);

        List<WindowInfo> pVControlHandles = FindWindows(pVGrandCParentObjects);

        if (pVControlHandles != null && pVControlHandles.Count != 0)
        {
            List<WindowInfo> pVLstTmp = new List<WindowInfo>();
            pVLstTmp.Add(pVControlHandles[0]);

            for (int i = 1; i < pVControlHandles.Count; i++)
            {
                bool pVIsExist = false;
                foreach (WindowInfo tmp in pVLstTmp)
                {
                    if (tmp.GetHandle() == pVControlHandles[i].GetHandle())
                    {
                        pVIsExist = true;
                        break;
                    }
                }
                if (pVIsExist == false)
                {
                    pVLstTmp.Add(pVControlHandles[i]);
                }
            }

            pVControlHandles = pVLstTmp;

            pVLstTmp = new List<WindowInfo>();
            AutomationElement pVAutomationElement;
            foreach (WindowInfo control in pVControlHandles)
            {
                pVAutomationElement = AutomationElement.FromHandle(control.GetHandle());
                if (string.Compare(StringTable.LookupString(130648113), pVAutomationElement.Current.AutomationId, true) == 0)
                {
                    pVLstTmp.Add(control);
                }
            }
            pVControlHandles = pVLstTmp;
        }

        return pVControlHandles;
    }

    /// <summary>
    /// One-level search over top-level windows with string.Empty as the first argument, so only the
    /// looked-up second argument narrows the match. Each top-level window is visited once, so no
    /// deduplication is needed.
    /// </summary>
    static internal List<WindowInfo> FindAnyWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(string.Empty, StringTable.LookupString(130648555));
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }

    /// <summary>
    /// Four-level chain in which every filter passes string.Empty as its first argument, so only
    /// the second argument narrows each level. The result is returned without deduplication.
    /// </summary>
    static internal List<WindowInfo> FindEmptyTitleWindows()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(string.Empty, StringTable.LookupString(130648555));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(string.Empty, StringTable.LookupString(130660089));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(string.Empty, StringTable.LookupString(130648500));
        pVGrandCParentObjects.Add(pVCParentObjects);
        pVCParentObjects = new ProcessFilter(string.Empty, StringTable.LookupString(130648505));
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }

    /// <summary>
    /// Builds the same single filter as FindMainWindows, so both return the same windows for the
    /// same desktop state.
    /// </summary>
    static internal List<WindowInfo> FindByTitleOnly()
    {
        List<ProcessFilter> pVGrandCParentObjects = new List<ProcessFilter>();
        ProcessFilter pVCParentObjects = null;

        pVCParentObjects = new ProcessFilter(StringTable.LookupString(130621863), null);
        pVGrandCParentObjects.Add(pVCParentObjects);

        return FindWindows(pVGrandCParentObjects);
    }
}
