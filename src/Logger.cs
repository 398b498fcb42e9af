/*
 * Formats log messages and sends them to the Windows debugger output through OutputDebugString,
 * prefixing each with the managed thread id and the level. WriteMessage is the common path: Info
 * and both exception helpers call it, and Trace falls back to it when no option table is set. When
 * the shared m_debug flag, set by SetEnabled, is false, every level except Error is dropped.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

#region Debug Console Class
/// <summary>
/// Sends debug output to the attached debugger.
/// </summary>
public sealed class Logger
{
    public delegate void LogMessageHandler(string text);
    public delegate void LogWarningHandler(string text);
    public delegate void LogErrorHandler(string text);
        
    #region DllImports
    [DllImport("kernel32.dll")]
    private static extern void OutputDebugString(string message);
    #endregion

    #region static fields

    static bool m_debug = true;
    /// <summary>
    /// When null, Trace skips its per-flag check and goes through WriteMessage; otherwise aflag
    /// indexes this array and must be within its length.
    /// </summary>
    static bool[] m_debugOptions = null;

    #endregion

    public Logger()
    {
    }

    #region public methods

    public static void SetEnabled(bool b)
    {
        m_debug = b;
    }

    public static void Trace(int aflag, LogLevel df, string frmt, object[] aarg)
    {
        if (m_debugOptions == null)
        {
            WriteMessage(df, frmt, aarg);
            return;
        }

        if (!m_debugOptions[aflag]) { return; }

        // This path sends the formatted text with no thread id or level prefix; if formatting
        // throws, the exception message and stack trace are sent instead.
        try
        {
            string msg = string.Format(frmt, aarg);
            OutputDebugString(msg);
        }
        catch (Exception e)
        {
            OutputDebugString(StringTable.LookupString(130648368) + e.Message);
            OutputDebugString(StringTable.LookupString(130648365) + e.StackTrace);
        }
    }

    public static void SetVerbose(bool b) { }

    public static void Write(bool aflag, string text) { }

    public static void WriteLine(bool aflag, string text, string b) { }

    public static void WriteMessage(LogLevel df, object frmt, params object[] aarg)
    {
        if (!m_debug && df != LogLevel.Error)
            return;

        String df2, frmt2;
        int threadId;

        threadId = Thread.CurrentThread.ManagedThreadId;
        df2 = threadId.ToString();

        frmt2 = null;
        // A format string whose placeholders do not fit aarg throws here; the catch keeps the raw
        // format text and appends the error message, so formatting problems never escape this
        // method.
        try
        {
            frmt2 = String.Format(frmt.ToString(), aarg);
        }
        catch (Exception e)
        {
            frmt2 = frmt + StringTable.LookupString(130614810) + e.Message;
        }

        // The line is the thread id, a looked-up separator, the enum name of df, another
        // separator, then the formatted text.
        string msg = df2 + StringTable.LookupString(130638743) + df + StringTable.LookupString(130615524) + frmt2;
        OutputDebugString(msg);
    }

    // convenience methods
    public static void Info(object frmt, params object[] aarg)
    {
        WriteMessage(LogLevel.Info, frmt, aarg);
    }

    public static void LogException(Exception e)
    {
        // The message and the stack trace go out as two separate debugger lines, both at Error
        // level, so they get through even when m_debug is false.
        WriteMessage(LogLevel.Error, StringTable.LookupString(130648786), new object[] { e.Message });
        WriteMessage(LogLevel.Error, StringTable.LookupString(130648776), new object[] { e.StackTrace });
    }


    public static void LogExceptionWithMessage(String msg, Exception e)
    {
        WriteMessage(LogLevel.Error, StringTable.LookupString(130648826), new object[] { msg, e.Message });
        WriteMessage(LogLevel.Error, StringTable.LookupString(130648776), new object[] { e.StackTrace });
    }

    #endregion
}
#endregion
