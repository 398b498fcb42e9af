using System;
using System.IO;

/// <summary>
/// Writes log lines to a file while logging is enabled.
/// </summary>
internal sealed class LogFileWriter
{
    /// <summary>
    /// Holds the output stream instance.
    /// </summary>
    protected static System.IO.TextWriter writer;

    /// <summary>
    /// Holds a value indicating whether logging is enabled.
    /// </summary>
    protected static Boolean isLogging;

    /// <summary>
    /// Holds a value indicating that the Initialize() method has been called.
    /// </summary>
    static Boolean isInitialized;

    public LogFileWriter(){}

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public static void Open()
    {
        Initialize();
    }

    /// <summary>
    /// Opens or closes the log file according to the current setting.
    /// </summary>
    private static void Initialize()
    {
        // Locking on the type serializes opening and closing of the shared static writer.
        System.Threading.Monitor.Enter(typeof(LogFileWriter));
        try
        {
            string newDir = null;

            string nameString = AccountProvider.GetStoragePath();
            // The file is opened or closed only when the accepted flag changes. The flag starts
            // false, so a first call that reads false does nothing.
            Boolean prev = isLogging;
            Boolean next = AccountProvider.ReadAcceptedFlag();
            if (next != prev)
            {
                // disabling or disabled
                if (next == false)
                {
                    if (writer != null)
                    {
                        writer.Close();
                        writer = null;
                    }
                }
                else
                {
                    newDir = Path.GetDirectoryName(nameString);
                    if (!Directory.Exists(newDir))
                    {
                        Directory.CreateDirectory(newDir);
                    }
                    // If the path is shorter than four characters, logging stays enabled with no
                    // writer, and Write returns silently.
                    if (nameString != null && nameString.Length >= 4)
                    {
                        // A writer left open by an earlier call whose header line failed is
                        // closed first, so the file is not opened twice.
                        if (writer != null)
                        {
                            writer.Close();
                        }
                        writer = File.AppendText(nameString);
                        writer.WriteLine(string.Empty);
                        writer.WriteLine(StringTable.LookupString(130648706), DateTime.Now.ToString());
                    }
                }
                isLogging = next;
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(typeof(LogFileWriter));
        }

        // This is set only after Initialize completes. If Initialize throws, the next Write tries
        // again.
        isInitialized = true;
    }

    /// <summary>
    /// Closes the log file.
    /// </summary>
    ~LogFileWriter()
    {
        // writer is static, so finalizing any instance closes the log shared by all callers.
        if (writer != null)
        {
            writer.Close();
        }
        writer = null;
        isInitialized = false;
    }

    public static void Write(string text)
    {
        if (!isInitialized)
        {
            Initialize();
        }
        if (!isLogging)
        {
            return;
        }
        if (writer == null)
        {
            return;
        }
        writer.WriteLine(text);
        // Every line is flushed so it reaches the file even if the process ends abruptly.
        writer.Flush();
    }

    public static void WriteFormat(string format, object[] args)
    {
        if (!isInitialized)
        {
            Initialize();
        }
        if (!isLogging)
        {
            return;
        }
        if (writer == null)
        {
            return;
        }
        // Formatting happens outside the try, so a format error propagates. Only write failures
        // fall back to the console.
        string text = string.Format(format, args);
        try
        {
            writer.WriteLine(text);
            writer.Flush();
        }
        catch
        {
            Console.WriteLine(StringTable.LookupString(130648745), text);
        }
    }
}
