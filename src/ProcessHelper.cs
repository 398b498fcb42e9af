/*
 * Scans the running processes to tell whether a program is running, which folder its executable is
 * in, or what its process id is, and can start a new copy of the current assembly. Each scan walks
 * Process.GetProcesses in order, stops at the first match and gives each process its own try
 * block. A process whose details cannot be read is therefore logged through Logger and skipped,
 * and the scan goes on. Name comparisons ignore case, and the methods share no state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

internal sealed class ProcessHelper
{
	public ProcessHelper()
	{
	}

	/// <summary>
	/// Matches on MainModule.ModuleName, so a copy of the same executable started from another
	/// folder also counts. The current process is excluded by Id.
	/// </summary>
	internal static bool IsOtherInstanceRunning()
	{
		bool result = false;
		Process currentProcess = Process.GetCurrentProcess();
		Process[] processes = Process.GetProcesses();
		for (int i = 0; i < processes.Length; i++)
		{
			try
			{
				if (currentProcess.Id != processes[i].Id && currentProcess.MainModule.ModuleName == processes[i].MainModule.ModuleName)
				{
					result = true;
					break;
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130583500), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// Compares Process.ProcessName, which has no file extension, so the argument must be given
	/// without one, for example "notepad" rather than "notepad.exe".
	/// </summary>
	internal static bool IsProcessNameRunning(string processName, bool excludeMe)
	{
		bool result = false;
		Process[] processes = Process.GetProcesses();
		for (int i = 0; i < processes.Length; i++)
		{
			try
			{
				if (excludeMe && processes[i].Id == Process.GetCurrentProcess().Id)
				{
					continue;
				}
				string a = processes[i].ProcessName;
				if (string.Compare(a, processName, ignoreCase: true) == 0)
				{
					result = true;
					break;
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130583521), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// Compares only the file-name part of MainModule.FileName; for example, "C:\Tools\Foo.exe"
	/// reduces to "Foo.exe" and matches "foo.exe".
	/// </summary>
	internal static bool IsExecutableRunning(string exeName, bool excludeMe)
	{
		bool result = false;
		Process[] processes = Process.GetProcesses();
		for (int i = 0; i < processes.Length; i++)
		{
			try
			{
				string fileName = processes[i].MainModule.FileName;
				string fileName2 = Path.GetFileName(fileName);
				if (excludeMe && processes[i].Id == Process.GetCurrentProcess().Id)
				{
					continue;
				}
				if (string.Compare(exeName, fileName2, ignoreCase: true) == 0)
				{
					result = true;
					break;
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130583500), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the folder of the first matching executable, for example "C:\Tools" for
	/// "C:\Tools\Foo.exe", or null when nothing matches.
	/// </summary>
	internal static string FindProcessDirectory(string exeName)
	{
		string result = null;
		Process[] processes = Process.GetProcesses();
		for (int i = 0; i < processes.Length; i++)
		{
			try
			{
				string fileName = processes[i].MainModule.FileName;
				string fileName2 = Path.GetFileName(fileName);
				fileName = Path.GetDirectoryName(fileName);
				if (string.Compare(exeName, fileName2, ignoreCase: true) == 0)
				{
					result = fileName;
					break;
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130583521), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns -1 when no process matches. Because the scan stops at the first hit, only one id
	/// comes back even if several copies are running.
	/// </summary>
	internal static int FindProcessId(string exeName)
	{
		int result = -1;
		Process[] processes = Process.GetProcesses();
		for (int i = 0; i < processes.Length; i++)
		{
			try
			{
				int id = processes[i].Id;
				string fileName = processes[i].MainModule.FileName;
				string fileName2 = Path.GetFileName(fileName);
				if (string.Compare(exeName, fileName2, ignoreCase: true) == 0)
				{
					result = id;
					break;
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130583521), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true once Process.Start returns without throwing. The current process keeps running.
	/// </summary>
	internal static bool RelaunchApplication()
	{
		bool result = false;
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		string text = executingAssembly.Location;
		if (!File.Exists(text))
		{
			// When Location does not name an existing file, CodeBase is used instead, and a
			// leading prefix is cut off if one of two looked-up prefixes matches.
			text = Assembly.GetExecutingAssembly().GetName().CodeBase;
			if (text.ToLower().StartsWith(StringTable.LookupString(130589998)))
			{
				text = text.Substring(8);
			}
			// This check runs after the first cut as well, so the second prefix is tested against
			// the shortened text.
			if (text.ToLower().StartsWith(StringTable.LookupString(130622227)))
			{
				text = text.Substring(6);
			}
		}
		if (File.Exists(text))
		{
			try
			{
				ProcessStartInfo processStartInfo = new ProcessStartInfo(text);
				processStartInfo.UseShellExecute = false;
				processStartInfo.RedirectStandardError = false;
				processStartInfo.RedirectStandardOutput = false;
				Process.Start(processStartInfo);
				result = true;
			}
			catch
			{
				result = false;
			}
		}
		return result;
	}
}
