/*
 * Formats price data as text and passes it to FileWriter in pieces. ConvertCsvFile reformats the
 * lines of a CSV file, while ExportRecords and ExportTickData fill one shared looked-up format per
 * item. Each collects text in a StringBuilder and passes it on whenever it exceeds 15,728,640
 * characters, then passes the rest at the end, even when empty. A failing line or item is logged
 * and skipped. GetAvailableAliases lists symbols from file names in a tick data folder, and
 * Program starts the application.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text; 
using AceWCFFeed;

internal sealed class ExportWriter
{
    /// <summary>
    /// A line needs at least eight comma-separated fields, and field 1 is not used. The output
    /// carries the exchange, field 0, the rebuilt date, fields 3 to 7 and a looked-up constant. A
    /// null, empty or missing csvFile is logged and nothing is written.
    /// </summary>
    internal static void ConvertCsvFile(string MarketVendor, string exchange, string csvFile)
    {
        string csvLineFormat = StringTable.LookupString(130595467);
        string dataString = null;

        if (string.IsNullOrEmpty(csvFile) || !File.Exists(csvFile))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130558243), new object[0]);
            return;
        }

        StreamReader reader = File.OpenText(csvFile);
        StringBuilder dataStringBuilder = new StringBuilder();
        string line = null;
        while ((line = reader.ReadLine()) != null)
        {
            try
            {
                Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130558682), new object[] { line });

                string[] fields = line.Split(',');
                if (fields == null || fields.Length < 8)
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130558719), new object[] { line });
                    continue;
                }

                // Field 2 must split on '/' into exactly three parts. The first two get a
                // looked-up prefix when shorter than two characters, and the format receives the
                // parts as third, first, second; for "3/14/2020" that is "2020", the prefixed "3",
                // then "14".
                string[] dateParts = fields[2].Split('/');
                if (dateParts == null || dateParts.Length != 3)
                {
                    Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130558608), new object[] { line });
                    continue;
                }

                if (dateParts[1].Length < 2)
                {
                    dateParts[1] = StringTable.LookupString(130641188) + dateParts[1];
                }
                if (dateParts[0].Length < 2)
                {
                    dateParts[0] = StringTable.LookupString(130641188) + dateParts[0];
                }

                string date = string.Format(StringTable.LookupString(130558603), dateParts[2], dateParts[0], dateParts[1]);
                dataStringBuilder.AppendFormat(csvLineFormat, exchange, fields[0], date,
                    fields[3], fields[4], fields[5], fields[6], fields[7], StringTable.LookupString(130641188));

                if (dataStringBuilder.Length > 15728640)
                {
                    dataString = dataStringBuilder.ToString();
                    dataStringBuilder = new StringBuilder();
                    FileWriter.AppendToFile(MarketVendor, dataString);
                }
            }
            catch (Exception err)
            {
                Logger.LogException(err);
            }
        }
        dataString = dataStringBuilder.ToString();
        dataStringBuilder = null;
        FileWriter.AppendToFile(MarketVendor, dataString);
        reader.Dispose();
        reader = null;
    }

    /// <summary>
    /// Each record fills the format with symbol, name, the token divided by 60, the date and time
    /// parts, and open, high, low, close, volume and average printed with eight decimals.
    /// </summary>
    internal static void ExportRecords(string MarketVendor, List<HistoryRecord> messages)
    {
        string csvHeaderKeys = StringTable.LookupString(130595417);
        StringBuilder dataStringBuilder = new StringBuilder();
        string dataString = null; 

        for (int i = 0; i < messages.Count; i++)
        {
            try
            {
                HistoryRecord message = messages[i];
                dataStringBuilder.AppendFormat(csvHeaderKeys, message.GetSymbol(), message.GetName(),
                    message.GetToken() / 60u, message.GetYear(), message.GetMonth(), message.GetDay(), message.GetHour(), message.GetMinute(), message.GetSecond(),
                    message.GetOpen().ToString("0.00000000"), message.GetHigh().ToString("0.00000000"), message.GetLow().ToString("0.00000000"),
                    message.GetClose().ToString("0.00000000"), message.GetVolume().ToString("0.00000000"), message.GetAverage().ToString("0.00000000"));


                if (dataStringBuilder.Length > 15728640)
                {
                    dataString = dataStringBuilder.ToString();
                    dataStringBuilder = new StringBuilder();
                    FileWriter.AppendToFile(MarketVendor, dataString);
                }

            }
            catch (Exception err)
            {
                Logger.LogException(err);
            }
        }
        dataString = dataStringBuilder.ToString();
        dataStringBuilder = null;
        FileWriter.AppendToFile(MarketVendor, dataString);           
    }

    /// <summary>
    /// Uses the same format as ExportRecords, with vendor in the slot that ExportRecords fills with
    /// the token and open interest where it puts the average, and writes through AppendToTickFile.
    /// </summary>
    internal static void ExportTickData(string MarketVendor, int vendor, List<FeedTickData> data)
    {
        string csvHeaderKeys = StringTable.LookupString(130595417);
        StringBuilder dataStringBuilder = new StringBuilder();
        string dataString = null; 

        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                FeedTickData message = data[i];
                dataStringBuilder.AppendFormat(csvHeaderKeys, message.Exchange, message.Alias,
                    vendor, message.TickDate.Year, message.TickDate.Month, message.TickDate.Day, message.TickDate.Hour, message.TickDate.Minute, message.TickDate.Second,
                    message.Open.ToString("0.00000000"), message.High.ToString("0.00000000"), message.Low.ToString("0.00000000"),
                    message.Close.ToString("0.00000000"), message.Volume.ToString("0.00000000"), message.OI.ToString("0.00000000"));

                if (dataStringBuilder.Length > 15728640)
                {
                    dataString = dataStringBuilder.ToString();
                    dataStringBuilder = new StringBuilder();
                    FileWriter.AppendToTickFile(MarketVendor, dataString);
                }

            }
            catch (Exception err)
            {
                Logger.LogException(err);
            }
        }
        dataString = dataStringBuilder.ToString();
        dataStringBuilder = null;
        FileWriter.AppendToTickFile(MarketVendor, dataString);
    }

    /// <summary>
    /// Looks in MarketVendorPath, then a looked-up tick data folder, then folderName, and returns
    /// an empty list if any of them is missing. File names ending in either of two looked-up
    /// suffixes are skipped. Other names must split on commas into exactly two parts, whose second
    /// part has at least two characters and matches a looked-up type case-insensitively; the first
    /// part is then returned, in Directory.GetFiles order.
    /// </summary>
    internal static List<string> GetAvailableAliases(string MarketVendorPath, string folderName)
    {
        List<string> processedSymbols = new List<string>();
        if (Directory.Exists(MarketVendorPath) == true)
        {
            string tickDataPath = Path.Combine(MarketVendorPath, StringTable.LookupString(130595384));
            if (Directory.Exists(tickDataPath) == true)
            {
                string path = Path.Combine(tickDataPath, folderName);
                if (Directory.Exists(path) == true)
                {
                    string[] allFiles = Directory.GetFiles(path);
                    string file;
                    foreach (string allFile in allFiles)
                    {
                        file = Path.GetFileName(allFile);
                        if (file.ToLower().EndsWith(StringTable.LookupString(130595373)) == true)
                            continue;

                        if (file.ToLower().EndsWith(StringTable.LookupString(130595798)) == true)
                            continue;

                        string[] words = file.Split(',');
                        if (words != null && words.Length == 2 && words[1].Length >= 2)
                        {
                            string symbol = words[0];
                            string type = words[1].ToLower();
                            if (string.Compare(type, StringTable.LookupString(130595803), true) == 0)
                            {
                                processedSymbols.Add(symbol);
                            }
                        }
                    }
                }
            }
        }
        return processedSymbols;
    }
}

internal static class Program
{
    /// <summary>
    /// Runs the first-run check, then the main window, which EventRouter hands every command to.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        // Startup checks finish before the window is created, and Application.Run blocks until
        // MainForm2 closes.
        StartupGuard.RunStartupChecks();
        System.Windows.Forms.Application.Run(new MainForm2());
    }
}
