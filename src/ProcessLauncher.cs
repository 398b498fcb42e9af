/*
 * Starts an external application and drives it through a COM automation object, which each method
 * creates afresh from a ProgID and calls by member name with late binding. StartApplication first
 * has KillStaleProcesses terminate matching processes that own no visible window. It launches the
 * executable only when no visible instance is left, taking the path from AccountProvider or from
 * FindInstallPath's registry search. The data methods share one pattern: check that the directory
 * exists and trim its trailing separator, hold a ScriptHost, create the automation object, and
 * switch its current path when it differs case-insensitively from the requested one. Each then
 * performs one operation, logs any exception and returns a default value instead of throwing.
 * RunInBackground queues ApplyFileList on the thread pool through HandleBackgroundRequest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.Win32;

/// <summary>
/// Holds no fields, so calls share no state other than the external process and its automation
/// object, which every method creates again for itself.
/// </summary>
internal sealed class ProcessLauncher
{
    /// <summary>
    /// toapath is the directory the automation object should end up pointing at. The application is
    /// launched only when no visible instance survives the stale-process sweep, and then the object
    /// is made to point at toapath.
    /// </summary>
    internal static void StartApplication(string toapath)
    {
        Logger.Info(StringTable.LookupString(130592116), new object[0]);

        // KillStaleProcesses puts the number of killed processes in pid. Its return value, stored
        // in procKilled, is the number of instances that still have a visible window.
        int pid = 0;
        int procKilled = KillStaleProcesses(out pid);

        // A zero count means no visible instance is running, so a new one is started. For example,
        // with one visible and one hidden instance, the hidden one is killed, the count is 1 and
        // nothing is launched.
        if(procKilled == 0)
        {
            // The path from AccountProvider is tried first. FindInstallPath is consulted only when
            // that value is empty or names a file that does not exist.
            string exePath = AccountProvider.GetTokenD();
            if(String.IsNullOrEmpty(exePath) || !File.Exists(exePath))
            {
                exePath = FindInstallPath();
            }

            if(! String.IsNullOrEmpty(exePath) && File.Exists(exePath))
            {
                // The directory is placed between two copies of the same looked-up string and
                // passed as the whole command line.
                string extraCommand = StringTable.LookupString(130624654) + toapath + StringTable.LookupString(130624654);

                ProcessStartInfo psi = new ProcessStartInfo(exePath, extraCommand);
                // With shell execution off, exePath is started directly as an executable, with no
                // file-association lookup.
                psi.UseShellExecute = false;
                Process.Start(psi);
                // A fixed two-second pause gives the new process time to start before the
                // automation object is created below. Nothing checks whether it is ready.
                Thread.Sleep(2000);
            }
            else
            {
                // With no executable found, the method logs and returns before any automation
                // object is created.
                Logger.Info(StringTable.LookupString(130592098), new object[0]);
                return;
            }
        }

        // From here to the final property set nothing is caught in this method, so a failure to
        // create the object or to call a member reaches the caller.
        Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
        Object inc = Activator.CreateInstance(gtype);
        // Trimming one trailing separator from the current path lets "C:\data\" and "C:\data"
        // compare as equal below.
        Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
        string prTOAPath = tpvelName as string;
        if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
        {
            prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
        }

        //strip any ending backslash
        if(toapath != null && toapath.Length > 0 && toapath[toapath.Length - 1] == Path.DirectorySeparatorChar)
        {
            toapath = toapath.Substring(0, toapath.Length - 1);
        }
        // The member looked up by 130624611 is invoked on every run, before the path comparison.
        // The other methods call the same member just before switching path and again after their
        // work.
        gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);

        // The third argument makes the comparison ignore case, so "C:\Data" and "c:\data" match
        // and no switch happens. A null current path never matches a non-null toapath, so a switch
        // does happen.
        if(String.Compare(toapath, prTOAPath, true) != 0)
        {
            // Switching is done by passing the new directory as the single argument to the member
            // looked up by 130624540. Every method here switches path this way.
            gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { toapath });
        }
        try
        {
            // The property is set to true with a one-second wait afterwards. A failure here is
            // only logged, and the method still finishes normally.
            gtype.InvokeMember(StringTable.LookupString(130624575), BindingFlags.SetProperty, null, inc, new Object[] {true});
            Thread.Sleep(1000);        //wait for a second
        }
        catch(Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130624557), ex);
        }
        // This closing log entry uses the same string as the branch where no executable was found.
        Logger.Info(StringTable.LookupString(130592098), new object[0]);
    }

    /// <summary>
    /// Finds and kills any instance of the application that has no visible window
    /// </summary>
    /// <param name="killed">how many processes of the application were killed</param>
    /// <returns>How many instances of the application were found (and not killed)</returns>
    internal static int KillStaleProcesses(out int killed)
    {
        // found counts processes with at least one visible window. killed counts processes
        // terminated because they had none.
        int found = 0;
        killed = 0;

        List<ProcessFilter> types = new List<ProcessFilter>();
        // One filter is built from a looked-up string, with null as its second argument. The
        // matching windows are gathered once, before the process scan, so windows created during
        // the scan are not seen.
        ProcessFilter type = new ProcessFilter(StringTable.LookupString(130624841), null);
        types.Add(type);

        List<WindowInfo> hWnds = WindowFinder.FindWindows(types);
        // Every running process is listed, and only those whose name matches the looked-up string,
        // ignoring case, are examined.
        Process[] procs = Process.GetProcesses();
        foreach(Process proc in procs)
        {
            Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130624889), new object[] { proc.ProcessName });
            if(String.Compare(proc.ProcessName, StringTable.LookupString(130624875), true) == 0)
            {
                bool hasTopWnd = false;

                foreach(WindowInfo hWnd in hWnds)
                {
                    int procId;
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130624798), new object[] { hWnd });
                    // The Win32 call writes the id of the process that owns the window into
                    // procId, and that id is compared with the candidate's id.
                    GetWindowThreadProcessId(hWnd.GetHandle(), out procId);
                    // A matching window counts only when it is visible. Hidden windows of the same
                    // process do not keep it alive.
                    if(procId != -1 && proc.Id == procId)
                    {
                        var visible = IsWindowVisible(hWnd.GetHandle());
                        if(visible)
                        {
                            hasTopWnd = true;
                            // The break makes found rise at most once per process, however many
                            // visible windows it owns.
                            ++found;
                            break;
                        }
                    }
                }
                // A matching process is killed whenever none of the gathered windows is both its
                // own and visible. This includes the case where WindowFinder returned no windows
                // at all.
                if(!hasTopWnd)
                {
                    // The stale process is reported before it is terminated.
                    EnvironmentCheck.ReportStaleProcess();

                    //clean the bad process
                    proc.Kill();
                    ++killed;

                    //wait for it to die
                    int cnt = 0;
                    // The loop checks HasExited up to 21 times with 20 one-second sleeps between
                    // checks, then logs an error and gives up. The process is counted as killed
                    // either way.
                    while(true)
                    {
                        if(proc.HasExited) break;
                        ++cnt;
                        if(cnt > 20)
                        {
                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624780), new object[0]);
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
            }
        }
        // Only the count of visible instances is returned. The kill count reaches the caller
        // through the out parameter.
        return found;
    }

    /// <summary>
    /// Detects the path of the installed executable
    /// </summary>
    /// <returns></returns>
    internal static string FindInstallPath()
    {
        // Returns the first candidate that exists, trying up to seven registry lookups and then
        // two fixed paths. It returns null when nothing is found. Each registry step is wrapped in
        // its own try, so an exception is logged and the next step still runs.
        string filepath = null;
        // First step: a named value under an HKLM key. Its directory part is joined with the fixed
        // file name 130592472. For a value "C:\A\B\x.exe" the candidate is "C:\A\B" plus that
        // name.
        RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130592024));
        try
        {
            if(key != null)
            {
                string tmp = null;
                object oval = key.GetValue(StringTable.LookupString(130592043));
                if(oval != null)
                {
                    tmp = oval.ToString();
                }

                if(!String.IsNullOrEmpty(tmp))
                {
                    // If the value has no directory part, GetDirectoryName yields null or empty,
                    // Directory.Exists returns false, and the step is skipped.
                    tmp = Path.GetDirectoryName(tmp);
                    if(Directory.Exists(tmp))
                    {
                        tmp = Path.Combine(tmp, StringTable.LookupString(130592472));
                        if(File.Exists(tmp))
                        {
                            filepath = tmp;
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130592459), ex);
        }

        if(String.IsNullOrEmpty(filepath))
        {
            // Second step: another HKLM key and value, this time going up two directory levels.
            // For "C:\A\B\x.exe" the candidate becomes "C:\A" plus the fixed file name.
            key = Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130592493));
            try
            {
                if(key != null)
                {
                    string tmp = null;
                    object oval = key.GetValue(StringTable.LookupString(130592433));
                    if(oval != null)
                    {
                        tmp = oval.ToString();
                    }

                    if(!String.IsNullOrEmpty(tmp))
                    {
                        tmp = Path.GetDirectoryName(tmp);
                        tmp = Path.GetDirectoryName(tmp);
                        if(Directory.Exists(tmp))
                        {
                            tmp = Path.Combine(tmp, StringTable.LookupString(130592472));
                            if(File.Exists(tmp))
                            {
                                filepath = tmp;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130592459), ex);
            }


            if(String.IsNullOrEmpty(filepath))
            {
                // Third step: reopens the first key but reads a different value (130592431), and
                // also goes up two levels before adding the fixed file name.
                key = Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130592024));
                try
                {
                    if(key != null)
                    {
                        string tmp = null;
                        object oval = key.GetValue(StringTable.LookupString(130592431));
                        if(oval != null)
                        {
                            tmp = oval.ToString();
                        }

                        if(!String.IsNullOrEmpty(tmp))
                        {
                            tmp = Path.GetDirectoryName(tmp);
                            tmp = Path.GetDirectoryName(tmp);
                            if(Directory.Exists(tmp))
                            {
                                tmp = Path.Combine(tmp, StringTable.LookupString(130592472));
                                if(File.Exists(tmp))
                                {
                                    filepath = tmp;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    Logger.LogExceptionWithMessage(StringTable.LookupString(130592459), ex);
                }

                if(String.IsNullOrEmpty(filepath))
                {
                    // Fourth to seventh steps read the default value of a key, using
                    // GetValue(null). That value must itself be the executable's path, because it
                    // is only normalised with GetFullPath and checked for existence, with no file
                    // name appended.
                    key = Registry.ClassesRoot.OpenSubKey(StringTable.LookupString(130592339));
                    try
                    {
                        if(key != null)
                        {
                            string tmp = null;
                            object oval = key.GetValue(null);
                            if(oval != null)
                            {
                                tmp = oval.ToString();
                            }

                            if(!String.IsNullOrEmpty(tmp))
                            {
                                tmp = Path.GetFullPath(tmp);
                                if(File.Exists(tmp))
                                {
                                    filepath = tmp;
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Logger.LogExceptionWithMessage(StringTable.LookupString(130592274), ex);
                    }

                    if(String.IsNullOrEmpty(filepath))
                    {
                        // Same default-value check under an HKLM key, reached only when the
                        // ClassesRoot key gave nothing usable.
                        key = Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130592267));
                        try
                        {
                            if(key != null)
                            {
                                string tmp = null;
                                object oval = key.GetValue(null);
                                if(oval != null)
                                {
                                    tmp = oval.ToString();
                                }

                                if(!String.IsNullOrEmpty(tmp))
                                {
                                    tmp = Path.GetFullPath(tmp);
                                    if(File.Exists(tmp))
                                    {
                                        filepath = tmp;
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            Logger.LogExceptionWithMessage(StringTable.LookupString(130592274), ex);
                        }

                        if(String.IsNullOrEmpty(filepath))
                        {
                            // Another ClassesRoot key, read the same way as the fourth step.
                            key = Registry.ClassesRoot.OpenSubKey(StringTable.LookupString(130592741));
                            try
                            {
                                if(key != null)
                                {
                                    string tmp = null;
                                    object oval = key.GetValue(null);
                                    if(oval != null)
                                    {
                                        tmp = oval.ToString();
                                    }

                                    if(!String.IsNullOrEmpty(tmp))
                                    {
                                        tmp = Path.GetFullPath(tmp);
                                        if(File.Exists(tmp))
                                        {
                                            filepath = tmp;
                                        }
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                Logger.LogExceptionWithMessage(StringTable.LookupString(130592274), ex);
                            }

                            if(String.IsNullOrEmpty(filepath))
                            {
                                // The last registry step, an HKLM key's default value.
                                key = Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130592680));
                                try
                                {
                                    if(key != null)
                                    {
                                        string tmp = null;
                                        object oval = key.GetValue(null);
                                        if(oval != null)
                                        {
                                            tmp = oval.ToString();
                                        }

                                        if(!String.IsNullOrEmpty(tmp))
                                        {
                                            tmp = Path.GetFullPath(tmp);
                                            if(File.Exists(tmp))
                                            {
                                                filepath = tmp;
                                            }
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    Logger.LogExceptionWithMessage(StringTable.LookupString(130592274), ex);
                                }

                                if(String.IsNullOrEmpty(filepath))
                                {
                                    // Final fallback: two fixed paths checked in order. The first
                                    // one that exists wins.
                                    if(File.Exists(StringTable.LookupString(130592526)))
                                    {
                                        filepath = StringTable.LookupString(130592526);
                                    }
                                    else if(File.Exists(StringTable.LookupString(130588882)))
                                    {
                                        filepath = StringTable.LookupString(130588882);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Null means every step failed. StartApplication then logs and launches nothing.
        return filepath;
    }

    internal static bool RunScriptFile(string hiveName, string tblName, ExportMode onWhat)
    {
        // Returns true only when every automation call in the try block completes. Any earlier
        // return or exception leaves it false.
        bool retb = false;
        string filepath = null;
        Logger.Info(StringTable.LookupString(130588908), new object[0]);

        // A missing directory or script source file is rejected before any object or temporary
        // file is created.
        if(!Directory.Exists(hiveName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624694), new object[] { hiveName });
            return retb;
        }
        else if(!File.Exists(tblName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130588803), new object[] { tblName });
            return retb;
        }

        //strip final backslash
        if(hiveName[hiveName.Length - 1] == Path.DirectorySeparatorChar)
        {
            hiveName = hiveName.Substring(0, hiveName.Length - 1);
        }

        ScriptHost is_tpv = null;
        try
        {
            // The ScriptHost is created before anything else in the try block and is disposed in
            // finally, so it spans the whole automation session even when a call fails.
            is_tpv = new ScriptHost(StringTable.LookupString(130588833));
            // GetTempFileName creates an empty file. The writer then overwrites it with at most
            // one line chosen by onWhat, and a mode other than the three tested leaves the file
            // empty.
            filepath = Path.GetTempFileName();
            StreamWriter sw = new StreamWriter(filepath);
            if(onWhat == ExportMode.File)               //File
            {
                sw.WriteLine(StringTable.LookupString(130588752));
            }
            if(onWhat == ExportMode.AlsoIndex)          //also index
            {
                sw.WriteLine(StringTable.LookupString(130589112));
            }
            if(onWhat == ExportMode.AlsoAll)
            {
                sw.WriteLine(StringTable.LookupString(130589342));
            }
            sw.Flush();
            sw.Dispose();

            Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
            Object inc = Activator.CreateInstance(gtype);

            Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
            string prTOAPath = tpvelName as string;
            if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
            }

            // On a path mismatch, the member looked up by 130624611 is called before switching,
            // the same order used by the other data methods.
            if(String.Compare(hiveName, prTOAPath, true) != 0)
            {
                gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
                gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { hiveName });
            }
            // The member looked up by 130624521 is read with no arguments. The member looked up by
            // 130625144 then receives 0, the source file and the temporary file written above.
            gtype.InvokeMember(StringTable.LookupString(130624521), BindingFlags.GetProperty, null, inc, null);
            gtype.InvokeMember(StringTable.LookupString(130625144), BindingFlags.GetProperty, null, inc, new Object[] { 0, tblName, filepath });
            // The closing pair of calls, 130624611 then 130625135, also ends PushRecords and
            // ApplyFileList.
            gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);

            gtype.InvokeMember(StringTable.LookupString(130625135), BindingFlags.InvokeMethod, null, inc, null);
            retb = true;
            // The temporary file is deleted on success here and on failure in the catch block, so
            // it does not outlive the call once the try block has started.
            if(File.Exists(filepath)) File.Delete(filepath);
        }
        catch(Exception ex)
        {
            Logger.Info(StringTable.LookupString(130589673), new object[0]);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130588833), ex);
            if(File.Exists(filepath)) File.Delete(filepath);
        }
        finally
        {
            if(is_tpv != null) is_tpv.Dispose();
            is_tpv = null;
        }

        Logger.Info(StringTable.LookupString(130589627), new object[0]);
        return retb;
    }

    /// <summary>
    /// saves a list of records
    /// </summary>
    /// <param name="hiveName"></param>
    /// <param name="filepath"></param>
    internal static void PushRecords(string hiveName, List<DataRecord> filepath)
    {
        // The list parameter named filepath holds records, not a path. It must not be null,
        // because Count is read outside the try block.
        ScriptHost is_tpv = null;

        if(!Directory.Exists(hiveName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624694), new object[] { hiveName });
            return;
        }
        else if(filepath.Count == 0)
        {
            // An empty list returns before any ScriptHost or automation object is created.
            return;
        }

        //strip final backslash
        if(hiveName[hiveName.Length - 1] == Path.DirectorySeparatorChar)
        {
            hiveName = hiveName.Substring(0, hiveName.Length - 1);
        }

        try
        {
            is_tpv = new ScriptHost(StringTable.LookupString(130589534));

            // Later calls reuse gtype on nested objects (pfpv, ppv, items, fmanag). Late-bound
            // InvokeMember on a COM object dispatches by name on the target passed, so one Type
            // serves for all of them.
            Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
            Object inc = Activator.CreateInstance(gtype);

            Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
            string prTOAPath = tpvelName as string;
            if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
            }

            if(String.Compare(hiveName, prTOAPath, true) != 0)
            {
                gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
                gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { hiveName });
            }

            // The collection read from 130625058 is fetched once and indexed per record. The same
            // collection member is the entry point in ApplyFileList, GetStringItems, IsItemPresent
            // and LoadDataSeries.
            Object pfpv = gtype.InvokeMember(StringTable.LookupString(130625058), BindingFlags.GetProperty, null, inc, null);
            foreach(DataRecord oneFile in filepath)
            {
                // Each record has its own try block, so a failing record is logged and the
                // remaining records are still written.
                try
                {
                    // The lookup navigates collection by symbol, then the 130625499 member, then
                    // that result indexed by the record's timestamp, and finally sets five values
                    // on the resulting object.
                    Object ppv = gtype.InvokeMember(StringTable.LookupString(130625489), BindingFlags.GetProperty, null, pfpv, new Object[] { oneFile.GetSymbol() });
                    Object items = gtype.InvokeMember(StringTable.LookupString(130625499), BindingFlags.GetProperty, null, ppv, null);
                    Object fmanag = gtype.InvokeMember(StringTable.LookupString(130625489), BindingFlags.GetProperty, null, items, new Object[] { oneFile.GetTimestamp() });
                    // PutDispProperty assigns each value by dispatch property put. The order
                    // written is low, open, high, close, volume.
                    gtype.InvokeMember(StringTable.LookupString(130620441), BindingFlags.PutDispProperty, null, fmanag, new Object[] { oneFile.GetLow() });
                    gtype.InvokeMember(StringTable.LookupString(130620418), BindingFlags.PutDispProperty, null, fmanag, new Object[] { oneFile.GetOpen() });
                    gtype.InvokeMember(StringTable.LookupString(130620471), BindingFlags.PutDispProperty, null, fmanag, new Object[] { oneFile.GetHigh() });
                    gtype.InvokeMember(StringTable.LookupString(130620473), BindingFlags.PutDispProperty, null, fmanag, new Object[] { oneFile.GetClose() });
                    gtype.InvokeMember(StringTable.LookupString(130549019), BindingFlags.PutDispProperty, null, fmanag, new Object[] { oneFile.GetVolume() });
                }
                catch(Exception ex)
                {
                    Logger.LogExceptionWithMessage(StringTable.LookupString(130589515), ex);
                }
            }
            // The closing pair runs after all records, even if some of them failed above.
            gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
            gtype.InvokeMember(StringTable.LookupString(130625135), BindingFlags.InvokeMethod, null, inc, null);
        }
        catch(Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130588833), ex);
        }
        finally
        {
            if(is_tpv != null) is_tpv.Dispose();
        }

        return;
    }

    /// <summary>
    /// exports a list of records through a temporary file
    /// </summary>
    /// <param name="hiveName"></param>
    /// <param name="filepath"></param>
    internal static void ExportRecordsToFile(string hiveName, List<DataRecord> filepath)
    {
        // The temporary file is created before the try block, and the catch deletes it if writing
        // or the script run throws.
        string stmpFile = Path.GetTempFileName();
        StreamWriter sw = null;
        try
        {
            sw = new StreamWriter(stmpFile);
            foreach(DataRecord oneFile in filepath)
            {
                // The date is written as month, separator, day, separator, year with no zero
                // padding, so month 3 and day 7 give "3", separator, "7", separator, year.
                string pstrDt = oneFile.GetTimestamp().Month +
                                StringTable.LookupString(130615946) +
                                oneFile.GetTimestamp().Day +
                                StringTable.LookupString(130615946) +
                                oneFile.GetTimestamp().Year;
                // One line per record comes from a looked-up format string with eight arguments:
                // symbol, name, date, low, open, high, close, volume.
                string pstrOneLine = String.Format(StringTable.LookupString(130625451), oneFile.GetSymbol(), oneFile.GetName(), pstrDt, oneFile.GetLow(), 
                                                    oneFile.GetOpen(), oneFile.GetHigh(), oneFile.GetClose(), oneFile.GetVolume());
                sw.WriteLine(pstrOneLine);
            }
            sw.Flush();
            // The writer must be disposed before RunScriptFile opens the same file. RunScriptFile
            // deletes the file once its own try block runs, and its result is not checked here.
            sw.Dispose();
            RunScriptFile(hiveName, stmpFile, ExportMode.File);
        }
        catch(Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130589444), ex);
            if(sw != null) sw.Dispose();
            if(File.Exists(stmpFile)) File.Delete(stmpFile);
        }
    }

    /// <summary>
    /// thin async wrapper
    /// </summary>
    /// <param name="hiveName"></param>
    /// <param name="list"></param>
    /// <param name="byName"></param>
    internal static void RunInBackground(string hiveName, List<string> list, bool byName)
    {
        // The three arguments travel as one object array, because a WaitCallback receives a single
        // state object.
        object[] pobjParam = new object[3];
        pobjParam[0] = hiveName;
        pobjParam[1] = list;
        pobjParam[2] = byName;
        // Returns immediately. The work runs on a pool thread, and ApplyFileList's boolean result
        // is not reported anywhere.
        ThreadPool.QueueUserWorkItem(new WaitCallback(HandleBackgroundRequest), pobjParam);
    }
    internal static void HandleBackgroundRequest(object objParams)
    {
        // Anything other than a three-element object array is logged as an error and ignored.
        object[] pobjParam = objParams as object[];
        if(pobjParam == null || pobjParam.Length != 3)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130589491), new object[0]);
            return;
        }
        string pstrHiveName = pobjParam[0] as string;
        List<string> plstNames = pobjParam[1] as List<string>;
        // The flag is unboxed directly. The directory and list are checked for null after their
        // casts, and either failure logs the same error string.
        bool byName = (bool) pobjParam[2];
        if(pstrHiveName == null || plstNames == null)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130589491), new object[0]);
            return;
        }

        ApplyFileList(pstrHiveName, plstNames, byName);
        return;
    }
    
    /// <summary>
    /// Applies each name of the list. Does nothing when the path differs and byName is false
    /// </summary>
    /// <param name="hiveName"></param>
    /// <param name="list"></param>
    /// <param name="byName"></param>
    /// <returns></returns>
    internal static bool ApplyFileList(string hiveName, List<string> list, bool byName)
    {
        // Returns true only after the names are applied and the closing pair of calls completes.
        ScriptHost is_tpv = null;
        bool retb = false;
        Logger.Info(StringTable.LookupString(130589913), new object[0]);

        if(!Directory.Exists(hiveName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624694), new object[] { hiveName });
            return retb;
        }

        //strip final backslash
        if(hiveName[hiveName.Length - 1] == Path.DirectorySeparatorChar)
        {
            hiveName = hiveName.Substring(0, hiveName.Length - 1);
        }

        try
        {
            is_tpv = new ScriptHost(StringTable.LookupString(130625467));

            Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
            Object inc = Activator.CreateInstance(gtype);

            Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
            string prTOAPath = tpvelName as string;
            if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
            }

            // When byName is false, a different current path ends the method without switching or
            // applying anything. When it is true, the object is switched to hiveName first.
            if(String.Compare(hiveName, prTOAPath, true) != 0)
            {
                if(byName)
                {
                    gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
                    gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { hiveName });
                }
                else
                {
                    // This early return goes through finally, so the ScriptHost is still disposed.
                    // It logs the same message as the normal end of the method.
                    Logger.Info(StringTable.LookupString(130589949), new object[0]);
                    return retb;
                }
            }

            // The 130624521 member is read with no arguments before the names are applied, as
            // RunScriptFile does before its script call.
            gtype.InvokeMember(StringTable.LookupString(130624521), BindingFlags.GetProperty, null, inc, null);
            Object pfpv = gtype.InvokeMember(StringTable.LookupString(130625058), BindingFlags.GetProperty, null, inc, null);

            // Each name is passed to the 130625489 indexer on the collection, and the object
            // returned is not kept. A null list throws here, is caught and yields false.
            foreach(string projName in list)
            {
                gtype.InvokeMember(StringTable.LookupString(130625489), BindingFlags.GetProperty, null, pfpv, new Object[] { projName });
            }

            gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
            gtype.InvokeMember(StringTable.LookupString(130625135), BindingFlags.InvokeMethod, null, inc, null);
            retb = true;
        }
        catch(Exception ex)
        {
            Logger.Info(StringTable.LookupString(130589673), new object[0]);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130625467), ex);
        }
        finally
        {
            if(is_tpv != null) is_tpv.Dispose();
        }

        Logger.Info(StringTable.LookupString(130589949), new object[0]);
        return retb;
    }

    /// <summary>
    /// Returns the items listed by the automation object
    /// </summary>
    /// <returns></returns>
    internal static List<string> GetStringItems(string hiveName)
    {
        // A missing directory returns null. A failure inside the session returns the list gathered
        // so far, usually empty, so callers must handle both outcomes.
        ScriptHost is_tpv = null;
        List<string> retList = new List<string>();
        Logger.Info(StringTable.LookupString(130589841), new object[0]);

        if(!Directory.Exists(hiveName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624694), new object[] { hiveName });
            return null;
        }

        //strip final backslash
        if(hiveName[hiveName.Length - 1] == Path.DirectorySeparatorChar)
        {
            hiveName = hiveName.Substring(0, hiveName.Length - 1);
        }

        try
        {
            is_tpv = new ScriptHost(StringTable.LookupString(130589873));

            Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
            Object inc = Activator.CreateInstance(gtype);

            Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
            string prTOAPath = tpvelName as string;
            if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
            }

            if(String.Compare(hiveName, prTOAPath, true) != 0)
            {
                gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
                gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { hiveName });
            }

            Object pfpv = gtype.InvokeMember(StringTable.LookupString(130625058), BindingFlags.GetProperty, null, inc, null);
            // The member looked up by 130589873 on the collection is read with argument 0. The
            // result is treated as one comma-separated string.
            Object tblNames = gtype.InvokeMember(StringTable.LookupString(130589873), BindingFlags.GetProperty, null, pfpv, new Object[] { 0 });

            // Splitting "A, B,,C" gives "A", " B", "" and "C". The empty entry is skipped and the
            // others are trimmed to "A", "B", "C". An entry of only spaces is not empty, so it is
            // added as an empty string after trimming.
            string[] tablesArray = tblNames.ToString().Split(new char[] { ',' });
            foreach(string oneTableName in tablesArray)
            {
                if(!String.IsNullOrEmpty(oneTableName))
                {
                    string table = oneTableName.Trim();
                    retList.Add(table);
                }
            }
        }
        catch(Exception ex)
        {
            Logger.Info(StringTable.LookupString(130589673), new object[0]);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130589873), ex);
        }
        finally
        {
            if(is_tpv != null) is_tpv.Dispose();
        }

        Logger.Info(StringTable.LookupString(130589869), new object[0]);
        return retList;
    }

    /// <summary>
    /// Checks whether the item is present
    /// </summary>
    internal static bool IsItemPresent(string filepath, string hiveName)
    {
        // The parameter order is (filepath, hiveName), the reverse of LoadDataSeries's (fileName,
        // hiveName) and of the directory-first methods.
        Logger.Info(StringTable.LookupString(130589773), new object[0]);
        ScriptHost is_tpv = null;
        bool bRet = false;

        if(!Directory.Exists(hiveName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624694), new object[] { hiveName });
            return false;
        }

        if(hiveName[hiveName.Length - 1] == Path.DirectorySeparatorChar)
        {
            hiveName = hiveName.Substring(0, hiveName.Length - 1);
        }

        try
        {
            is_tpv = new ScriptHost(StringTable.LookupString(130625435));

            Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
            Object inc = Activator.CreateInstance(gtype);

            Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
            string prTOAPath = tpvelName as string;
            if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
            }

            if(String.Compare(hiveName, prTOAPath, true) != 0)
            {
                gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
                gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { hiveName });
            }

            Object pfpv = gtype.InvokeMember(StringTable.LookupString(130625058), BindingFlags.GetProperty, null, inc, null);

            // The member looked up by 130625460 is invoked on the collection with the item name.
            // Its result is cast to bool only after the 130624611 call. A non-bool result or any
            // failed call is caught and returns false.
            Object ret = gtype.InvokeMember(StringTable.LookupString(130625460), BindingFlags.InvokeMethod, null, pfpv, new Object[] { filepath });
            gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
            bRet = (bool) ret;
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130625435), ex);
        }
        finally
        {
            if(is_tpv != null) is_tpv.Dispose();
        }

        return bRet;
    }
    /// <summary>
    /// Reads the data series of an item.
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="hiveName"></param>
    /// <returns></returns>
    internal static SeriesData LoadDataSeries(string fileName, string hiveName)
    {
        // Returns null when the directory is missing, when the record count is zero or less, or on
        // any exception. Otherwise it returns arrays whose length is the reported count.
        Logger.Info(StringTable.LookupString(130589773), new object[0]);
        ScriptHost is_tpv = null;
        SeriesData retObj = null;

        if(!Directory.Exists(hiveName))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130624694), new object[] { hiveName });
            return null;
        }

        if(hiveName[hiveName.Length - 1] == Path.DirectorySeparatorChar)
        {
            hiveName = hiveName.Substring(0, hiveName.Length - 1);
        }

        try
        {
            is_tpv = new ScriptHost(StringTable.LookupString(130625519));

            Type gtype = Type.GetTypeFromProgID(StringTable.LookupString(130624607));
            Object inc = Activator.CreateInstance(gtype);

            Object tpvelName = gtype.InvokeMember(StringTable.LookupString(130624630), BindingFlags.GetProperty, null, inc, null);
            string prTOAPath = tpvelName as string;
            if(prTOAPath != null && prTOAPath.Length > 0 && prTOAPath[prTOAPath.Length - 1] == Path.DirectorySeparatorChar)
            {
                prTOAPath = prTOAPath.Substring(0, prTOAPath.Length - 1);
            }

            if(String.Compare(hiveName, prTOAPath, true) != 0)
            {
                gtype.InvokeMember(StringTable.LookupString(130624611), BindingFlags.InvokeMethod, null, inc, null);
                gtype.InvokeMember(StringTable.LookupString(130624540), BindingFlags.GetProperty, null, inc, new Object[] { hiveName });
            }

            Object dataMngr = gtype.InvokeMember(StringTable.LookupString(130625058), BindingFlags.GetProperty, null, inc, null);
            // The navigation matches PushRecords: collection indexed by name, then the 130625499
            // member, whose count property gives the number of records.
            Object tableMngr = gtype.InvokeMember(StringTable.LookupString(130625489), BindingFlags.GetProperty, null, dataMngr, new Object[] { fileName });
            Object pfpv = gtype.InvokeMember(StringTable.LookupString(130625499), BindingFlags.GetProperty, null, tableMngr, null);

            Object record_count = gtype.InvokeMember(StringTable.LookupString(130625482), BindingFlags.GetProperty, null, pfpv, null);
            // The count is parsed from its string form. A non-numeric value throws, is caught and
            // yields null. A value such as "250" allocates seven arrays of 250 entries.
            long total = long.Parse(record_count.ToString());
            if(total > 0)
            {
                DateTime[] arStartTime = new DateTime[total];
                float[] arCompTime = new float[total];
                float[] arCompletion = new float[total];
                float[] arExecTime = new float[total];
                float[] arDownTime = new float[total];
                int[] arFilesChg = new int[total];
                int[] arActRun = new int[total];

                // Slot 0 carries the count by value. Slots 1 to 7 hold arrays wrapped in
                // VariantWrapper, so COM receives them as variants the callee can fill.
                Object[] pobjArr = new Object[8];
                pobjArr[0] = total;
                pobjArr[1] = new System.Runtime.InteropServices.VariantWrapper(arStartTime);
                pobjArr[2] = new System.Runtime.InteropServices.VariantWrapper(arCompletion);
                pobjArr[3] = new System.Runtime.InteropServices.VariantWrapper(arExecTime);
                pobjArr[4] = new System.Runtime.InteropServices.VariantWrapper(arDownTime);
                pobjArr[5] = new System.Runtime.InteropServices.VariantWrapper(arCompTime);
                pobjArr[6] = new System.Runtime.InteropServices.VariantWrapper(arFilesChg);
                pobjArr[7] = new System.Runtime.InteropServices.VariantWrapper(arActRun);

                // One ParameterModifier covers all eight arguments. It marks slots 1 to 7 as
                // by-reference, so the arrays the callee returns are copied back into pobjArr.
                ParameterModifier byRefModifier = new ParameterModifier(8);
                byRefModifier[0] = false;
                byRefModifier[1] = true;
                byRefModifier[2] = true;
                byRefModifier[3] = true;
                byRefModifier[4] = true;
                byRefModifier[5] = true;
                byRefModifier[6] = true;
                byRefModifier[7] = true;
                ParameterModifier[] BRS = new ParameterModifier[] { byRefModifier };

                gtype.InvokeMember(StringTable.LookupString(130625534), BindingFlags.InvokeMethod,
                    null, pfpv, pobjArr, BRS, null, null);

                // The arrays are re-read from pobjArr after the call, because the by-reference
                // slots may hold new arrays rather than the ones allocated above.
                arStartTime = (DateTime[]) pobjArr[1];
                arCompletion = (float[]) pobjArr[2];
                arExecTime = (float[]) pobjArr[3];
                arDownTime = (float[]) pobjArr[4];
                arCompTime = (float[]) pobjArr[5];
                arFilesChg = (int[]) pobjArr[6];
                arActRun = (int[]) pobjArr[7];

                // Fields are assigned by argument position, not by the local names. Slot 2 becomes
                // opens, 3 highs, 4 lows, 5 closes, 6 volumes and 7 counts.
                retObj = new SeriesData();
                retObj.symbol = fileName;
                retObj.dates = arStartTime;
                retObj.opens = arCompletion;
                retObj.highs = arExecTime;
                retObj.lows = arDownTime;
                retObj.closes = arCompTime;
                retObj.counts = arActRun;
                retObj.volumes = arFilesChg;
            }
        }
        catch( Exception ex )
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130625519), ex);
        }
        finally
        {
            if( is_tpv != null ) is_tpv.Dispose() ;
        }

        return retObj;
    }

    /// <summary>
    /// GetWindowThreadProcessId returns the thread id, which KillStaleProcesses ignores, and writes
    /// the owning process id through the out parameter.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int procId);

    /// <summary>
    /// IsWindowVisible is true when the window has the visible style. KillStaleProcesses uses it to
    /// tell live instances from stale ones.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool IsWindowVisible(IntPtr hWnd);
}
