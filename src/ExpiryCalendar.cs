using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Maps instrument symbols with an expiry to their contract codes.
/// </summary>
internal sealed class ExpiryCalendar
{
    #region Fields

    /// <summary>
    /// Defines the source of the code list
    /// </summary>
    private static string codesSource;

    /// <summary>
    /// Defines the hashtable instance for storing the code details
    /// </summary>
    private static Hashtable hashTableNSEnCode;

    #endregion

    #region Methods

    /// <summary>
    /// Converts a symbol name to its contract code.
    /// </summary>
    /// <param name="symbolName">
    /// The symbol Name.
    /// </param>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    internal static string Lookup(string symbolName)
    {
        string expiryMonth = null;   //// The Month of Expiry Date
        string returnValue = null;   //// The code corresponding to symbol Name.

        // The table is built on first use. If the code list yields no current expiries, the table
        // stays empty and each call downloads and parses the list again.
        if (hashTableNSEnCode == null || hashTableNSEnCode.Count == 0)
        {
            cnvtNCDEXCodeToNCDEXName();
        }

        // Splits the symbol into its base name and its expiry part. The key below needs both.
        // ParseDateToken returns the date and hands back the base name.
        string symbol = null;
        expiryMonth = ScheduleParser.ParseDateToken(symbolName, out symbol);

        // The lookup runs only in demo mode. Otherwise the result is null.
        if (ClientTag.IsDemoMode)
        {
            if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrEmpty(expiryMonth))
            {
                string keyName = string.Format(StringTable.LookupString(130656098), expiryMonth.ToUpper(), symbol);
                if (hashTableNSEnCode != null && hashTableNSEnCode.ContainsKey(keyName))
                {
                    returnValue = hashTableNSEnCode[keyName].ToString();
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// This method reads the code list and builds the lookup table of expiries per instrument.
    /// </summary>
    private static void cnvtNCDEXCodeToNCDEXName()
    {
        // The source is resolved once and kept for later rebuilds.
        if (string.IsNullOrEmpty(codesSource))
        {
            codesSource = AppPaths2.GetReferenceFile(ReferenceDataKind.NCDEXCodes);
        }

        // The download is tried up to three times.
        string contents = WebDownloader.DownloadStringWithRetry(codesSource, 3);
        // Splitting on both CR and LF with empty entries removed handles CRLF and LF line endings
        // alike.
        string[] contentsArray = contents.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        //// List of expiry dates per instrument
        Dictionary<string, List<DateTime>> instExpiry = new Dictionary<string, List<DateTime>>();
        // 330 minutes is UTC+5:30, so at 20:00 UTC this already falls on the next day.
        DateTime todayDate = DateTime.UtcNow.AddMinutes(330d); // convert UTC to IST
        // Truncated to midnight, so an expiry falling on today is still kept by the comparison
        // below.
        todayDate = new DateTime(todayDate.Year, todayDate.Month, todayDate.Day);

        //// Read codes.
        foreach (string line in contentsArray)
        {
            if (!string.IsNullOrEmpty(line))
            {
                string[] lineValArray = line.Split(new char[] { ',' });
                // Only lines with exactly one comma, separating instrument and expiry, are used.
                if (lineValArray != null && lineValArray.Length == 2)
                {
                    //// symbol
                    string instrument = lineValArray[0];

                    //// expiry 
                    string exp = lineValArray[1];

                    if (!string.IsNullOrEmpty(instrument) && !string.IsNullOrEmpty(exp))
                    {
                        instrument = instrument.Trim();
                        instrument = instrument.ToUpper();

                        string[] expArray = exp.Split(new char[] { '/' });

                        if (expArray != null && expArray.Length == 3)
                        {
                            // The expiry is read in month/day/year order.
                            string yearArray = expArray[2];
                            string monthArray = expArray[0];
                            string dayArray = expArray[1];
                            int year = 0;
                            int month = 0;
                            int day = 0;
                            // int.TryParse accepts surrounding spaces, so the date parts need no
                            // trim.
                            if (int.TryParse(yearArray, out year) && int.TryParse(monthArray, out month) && int.TryParse(dayArray, out day))
                            {
                                DateTime dt;
                                try
                                {
                                    // Out-of-range values, such as month 13, throw here and the
                                    // line is skipped.
                                    dt = new DateTime(year, month, day);
                                }
                                catch
                                {
                                    continue;
                                }

                                // Past expiries are dropped.
                                if (todayDate <= dt)
                                {
                                    List<DateTime> dtList = null;
                                    if (instExpiry.ContainsKey(instrument))
                                    {
                                        dtList = instExpiry[instrument];
                                    }
                                    else
                                    {
                                        dtList = new List<DateTime>();
                                        instExpiry.Add(instrument, dtList);
                                    }

                                    dtList.Add(dt);
                                }
                            }
                        }
                    }
                }
            }
        }

        //// Number the expiries of each instrument in date order.
        foreach (string inst in instExpiry.Keys)
        {
            List<DateTime> edtlist = instExpiry[inst];

            // Sorted ascending so the nearest expiry gets number 1. For example, three upcoming
            // expiries become 1, 2 and 3.
            edtlist.Sort();
            int number = 0;
            for (int i = 0; i < edtlist.Count; i++)
            {
                string symbol = inst + StringTable.LookupString(130639956) + (number + 1);

                if (hashTableNSEnCode == null)
                {
                    hashTableNSEnCode = new Hashtable();
                }

                DateTime dt = edtlist[i];
                string key = string.Format(StringTable.LookupString(130656016), inst, dt.Day, dt.Month, dt.Year);

                // A date listed twice for the same instrument keeps only its first entry.
                if (!hashTableNSEnCode.ContainsKey(key))
                {
                    number++;
                    hashTableNSEnCode.Add(key, symbol);
                }
            }
        }
    }

    #endregion
}
