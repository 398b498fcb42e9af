using System.IO;

/// <summary>
/// Appends ExportWriter's text to the files a charting program picks up from its data folder:
/// bars to one file, ticks to another.
/// </summary>
internal sealed class FileWriter
{
    private const string RecordFile = "records.csv";
    private const string TickFile = "ticks.csv";

    private FileWriter()
    {
    }

    /// <summary>
    /// Appends bar lines to the record file in folder.
    /// </summary>
    internal static void AppendToFile(string folder, string text)
    {
        Append(folder, RecordFile, text);
    }

    /// <summary>
    /// Appends tick lines to the tick file in folder.
    /// </summary>
    internal static void AppendToTickFile(string folder, string text)
    {
        Append(folder, TickFile, text);
    }

    /// <summary>
    /// One writer at a time, since the feed server writes from its own thread.
    /// </summary>
    private static void Append(string folder, string fileName, string text)
    {
        lock (typeof(FileWriter))
        {
            File.AppendAllText(Path.Combine(folder, fileName), text);
        }
    }
}
