/*
 * Downloads end-of-day rate data over HTTP, parses the downloaded pages, CSV files and zip
 * archives into DataRecord lists, and writes those lists as formatted lines to temporary or
 * caller-named files. ExportRates runs two passes. The first fetches a date range per stored
 * profile through ReadRangeRecords. The second fetches one archive per day through LoadDayRates,
 * skipping days the registry already lists. Each pass's temp file goes to a text, CSV or sqlite
 * exporter chosen by the config entry's scope. All requests go through DownloadPageFrom or
 * PostPage, which share the _iisasplogin_cookies collection so cookies from earlier responses are
 * sent on later requests. init_bse_session performs a one-time setup exchange before the first
 * URL-building download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using METALIBLib;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;



/// <summary>
/// Keeps the host that receives progress messages and the cookie state reused by every request made
/// through one instance, so one loader object carries one session.
/// </summary>
internal sealed class RateFeedLoader //EOD data
{
    /// <summary>
    /// Host that receives console and status messages through HandleFeedCommand. It is set once in
    /// the constructor and never checked for null.
    /// </summary>
    private IWatchlistHost _context;
    
    /// <summary>
    /// Cookies sent with every request: each request gets a fresh CookieContainer that is filled
    /// from this collection. DownloadPageFrom and PostPage only add cookies whose names are not yet
    /// present. download_oi_data_from_bse replaces the whole collection.
    /// </summary>
    CookieCollection _iisasplogin_cookies = new CookieCollection();
    /// <summary>
    /// Makes init_bse_session run its setup requests at most once per instance. It is set before
    /// the requests are sent, so a failed setup is not repeated on later downloads.
    /// </summary>
    private bool _bse_init_complete = false;

    
    /// <summary>
    /// Only stores the host; no request is made until a download method is called.
    /// </summary>
    internal RateFeedLoader(IWatchlistHost context)
    {
        _context = context;
    }

    /// <summary>
    /// Posts a fixed form body to a fixed URL with the stored cookies, then keeps the cookies seen
    /// for that URL. Symbol and date arguments are not used in building the request. Any failure
    /// while sending or reading is logged and swallowed, so the caller gets no signal.
    /// </summary>
    private void download_oi_data_from_bse(string symbol, DateTime fdate, DateTime tdate) 
    {
        string BseURL= StringTable.LookupString(130632961);
        string postDATA = StringTable.LookupString(130633416);

        HttpWebRequest __req = WebRequest.Create(BseURL) as HttpWebRequest;
        __req.Accept = StringTable.LookupString(130632148);
        __req.Referer = StringTable.LookupString(130632961);
        __req.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
        __req.UserAgent = StringTable.LookupString(130632413);
        __req.KeepAlive = true;
        __req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        __req.AllowAutoRedirect = true;
        __req.Expect = string.Empty;
        __req.MaximumAutomaticRedirections = 10;

        __req.Method = StringTable.LookupString(130633415);
        // ContentLength must be set before GetRequestStream is opened below; it is taken from the
        // character count of the body.
        __req.ContentLength = postDATA.Length;
        __req.ContentType = StringTable.LookupString(130632308);
        // A new container per request; cookies persist between requests only through
        // _iisasplogin_cookies.
        __req.CookieContainer = new CookieContainer();

        //Add the login cookies
        if (_iisasplogin_cookies != null && _iisasplogin_cookies.Count > 0)
        {
            __req.CookieContainer.Add(_iisasplogin_cookies);
        }

        try
        {
            // The body is written and its writer closed before GetResponse, because the request
            // stream has to be finished before the response can be fetched.
            StreamWriter stOut = new StreamWriter(__req.GetRequestStream());
            stOut.Write(postDATA);
            stOut.Close();

            HttpWebResponse __resp = (HttpWebResponse)__req.GetResponse();
            // The response's cookie list is rebuilt from the request's container for the request
            // URI, so it holds both the cookies that were sent and any the server set.
            __resp.Cookies = __req.CookieContainer.GetCookies(__req.RequestUri);
            if (__resp.Cookies.Count > 0)
            {
                // store the login cookies for the next request
                _iisasplogin_cookies = new CookieCollection();
                // Unlike DownloadPageFrom and PostPage, this path replaces the stored set outright
                // instead of merging by name.
                _iisasplogin_cookies.Add(__resp.Cookies);
            }
            StreamReader stIn = new StreamReader(__resp.GetResponseStream());
            string __response = stIn.ReadToEnd();
            stIn.Close();
        }
        catch (Exception excp)
        {
            // Errors are only logged; no exception reaches the caller.
            Logger.LogExceptionWithMessage(StringTable.LookupString(130633296), excp);
        }

    }

    /// <summary>
    /// Exports rates in two passes into ins_list, in the format named by ff's scope. The first pass
    /// writes range records for every registry profile. The second writes one day's archive rows
    /// for each date from fdate to tdate that the registry does not already list. If ff is null
    /// nothing is exported.
    /// </summary>
    internal void ExportRates(DateTime fdate, DateTime tdate, string ins_list, ConfigEntry2 ff) 
    {
        // One temp path serves both passes: it is deleted after the first export and recreated by
        // a new writer for the second.
        string __temp_oi_fname = Path.GetTempFileName();
        new ProcessLauncher();


        if(ff == null)
        {
            return;
        }
        // Progress goes to the host's console; failures per profile are logged and skipped, never
        // thrown.
        _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130633330));
        StreamWriter __tmpwrite = new StreamWriter(__temp_oi_fname);
        // The same fixed registry key is used later for the dated-values lookup and as the sqlite
        // target, so the profile list and the stored dates come from the same store.
        List<ProfileNames> __portfolio = ExchangeRegistry.LoadFeedItems(StringTable.LookupString(130629612));

        foreach (ProfileNames __pf in __portfolio)
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130641915) + __pf.GetPrimaryName());
            // ReadRangeRecords returns an empty list, not null, when its download or parsing
            // fails, so the Count check is what catches those cases.
            List<DataRecord> __oilist = this.ReadRangeRecords(__pf.GetPrimaryName(),fdate,tdate);
            if (__oilist == null || __oilist.Count == 0)
            {
                _context.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130643342) + __pf.GetPrimaryName());
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641581), __pf.GetPrimaryName());
                continue;
            }
            // The record count goes out as a status message, while the per-profile start and
            // failure messages go to the console log.
            _context.HandleFeedCommand(EventKind.StatusMessage, -1, null, StringTable.LookupString(130633323) +__oilist.Count.ToString());
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641515), __pf.GetPrimaryName(), __oilist.Count);

            foreach (DataRecord __qt in __oilist)
            {
                // The date is month, separator, day, year with no zero padding. For example, 5
                // March 2021 becomes 3, separator, 5, separator, 2021.
                string __date = __qt.GetTimestamp().Month.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Day.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Year.ToString();
                // Arguments go to the template in the order symbol, name, date, low, open, high,
                // close, volume; the template decides their layout in the line.
                string __myquote = string.Format(StringTable.LookupString(130625451), __qt.GetSymbol(), __qt.GetName(), __date, __qt.GetLow(), __qt.GetOpen(), __qt.GetHigh(), __qt.GetClose(), __qt.GetVolume());

                __tmpwrite.WriteLine(__myquote);
            }
        }
        // The writer is disposed before any exporter runs, so the temp file is complete and no
        // longer held open when another component reads it.
        __tmpwrite.Flush();
        __tmpwrite.Dispose();

        // Scope matching ignores case and only three scopes are handled. For any other scope
        // nothing is exported, but the temp file is still deleted below.
        if (string.Compare(ff.GetScope(),StringTable.LookupString(130624841),true) == 0) // Text
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130633229));
            // Text scope: ins_list is passed as the target and the temp file as the input.
            ProcessLauncher.RunScriptFile(ins_list, __temp_oi_fname, ExportMode.Text);
        }
        else if (string.Compare(ff.GetScope(), StringTable.LookupString(130621623), true) == 0) //CSV
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130633229));
            // ZenranixWriter2 is opened on ins_list, appends the temp file's lines and is disposed
            // right away, so no handle stays open for the second pass.
            ZenranixWriter2 __csv = new ZenranixWriter2(ins_list); // Open the csv object with this output file
            __csv.ImportCsvFile(__temp_oi_fname); // Append the Quotes file to this csv
            __csv.Dispose(); // Close the csv
        }
        else if (string.Compare(ff.GetScope(), StringTable.LookupString(130621863), true) == 0) // sqlite
        {
            // For the sqlite scope, ins_list, the same registry key used above and the temp file
            // go to ExportWriter.
            ExportWriter.ConvertCsvFile(ins_list, StringTable.LookupString(130629612), __temp_oi_fname);
        }

        // Removing the file here lets the same path be recreated empty by the second pass's
        // writer.
        if (File.Exists(__temp_oi_fname))
            File.Delete(__temp_oi_fname);

        /*Next date it's been checked for all stocks generate bhavcopy from bse*/
        _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643432));
        // Dates already stored under the registry key; any day found here is skipped rather than
        // downloaded again.
        List<DateLabel> inslist = ExchangeRegistry.LoadDatedValues(StringTable.LookupString(130629612));
        // Recreates the deleted temp file at the same path for the per-day rows.
        __tmpwrite = new StreamWriter(__temp_oi_fname);
        // Runs for every calendar day from fdate through tdate inclusive. For example, fdate on
        // the 1st and tdate on the 3rd (both midnight) loops for the 1st, 2nd and 3rd. fdate is
        // advanced on every branch, so the loop always ends.
        while (fdate < tdate.AddDays(1))
        {
            bool _can_continue = false;
            foreach (DateLabel ii in inslist)
            {
                // Only day, month and year are compared, so a time of day in either value does not
                // stop a match.
                if (ii.Stamp().Day == fdate.Day && ii.Stamp().Month == fdate.Month && ii.Stamp().Year == fdate.Year)
                {
                    _can_continue = true;
                    break;
                }
            }
            // A day that is already stored is stepped over without any request or message.
            if (_can_continue)
            {
                fdate = fdate.AddDays(1);
                continue;
            }

            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130641915) + fdate.ToShortDateString());
            // LoadDayRates downloads, unpacks and parses that day's archive; it returns an empty
            // list on any failure.
            List<DataRecord> __oilist = this.LoadDayRates(fdate);
            if (__oilist == null || __oilist.Count == 0)
            {
                // fdate is advanced before the weekday test, so the test and the failure messages
                // use the following date. Messages are suppressed when that date falls on a
                // weekend.
                fdate = fdate.AddDays(1);
                if (fdate.DayOfWeek != DayOfWeek.Saturday && fdate.DayOfWeek != DayOfWeek.Sunday)
                {
                    _context.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130643342) + fdate.ToShortDateString());
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641581), fdate.ToString());
                }
                continue;
            }
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, null, StringTable.LookupString(130633275) + __oilist.Count.ToString());
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130643313), __oilist.Count);
            // Advancing fdate here does not change the rows, because each record carries the
            // timestamp that LoadDayRates set from the requested date.
            fdate = fdate.AddDays(1);
            foreach (DataRecord __qt in __oilist)
            {
                string __date = __qt.GetTimestamp().Month.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Day.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Year.ToString();
                // Same line layout as the first pass, so both temp files can go through the same
                // exporters.
                string __myquote = string.Format(StringTable.LookupString(130625451), __qt.GetSymbol(), __qt.GetName(), __date, __qt.GetLow(), __qt.GetOpen(), __qt.GetHigh(), __qt.GetClose(), __qt.GetVolume());
                __tmpwrite.WriteLine(__myquote);
            }
        }

        // As in the first pass, the writer is closed before the exporter opens the file.
        __tmpwrite.Flush();
        __tmpwrite.Dispose();
        // Same scope dispatch as the first pass; only the console messages differ.
        if (string.Compare(ff.GetScope(), StringTable.LookupString(130624841), true) == 0) // Text
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130643244));
            ProcessLauncher.RunScriptFile(ins_list, __temp_oi_fname, ExportMode.Text);
        }
        else if (string.Compare(ff.GetScope(), StringTable.LookupString(130621623), true) == 0) //CSV
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641763));
            ZenranixWriter2 __csv = new ZenranixWriter2(ins_list); // Open the csv object with this output file
            __csv.ImportCsvFile(__temp_oi_fname); // Append the Quotes file to this csv
            __csv.Dispose(); // Close the csv
        }
        else if (string.Compare(ff.GetScope(), StringTable.LookupString(130621863), true) == 0) // sqlite
        {
            ExportWriter.ConvertCsvFile(ins_list, StringTable.LookupString(130629612), __temp_oi_fname);
        }

        // Final cleanup of the reused temp path; nothing remains on disk from either pass.
        if (File.Exists(__temp_oi_fname))
            File.Delete(__temp_oi_fname);
    }


    /// <summary>
    /// Builds records for one trading day from a zip archive. It downloads the archive into a temp
    /// file, extracts it into a directory at a second temp path, requires exactly one extracted
    /// file and parses its lines after the header. The temp file and the directory are removed on
    /// every path. The result is never null; it is empty when any step fails.
    /// </summary>
    internal List<DataRecord> LoadDayRates(DateTime bhavdate)
    {
        List<DataRecord> __qt = new List<DataRecord>();
        string __zipfile = Path.GetTempFileName();
        // GetTempFileName creates a file at this path. It is deleted just before extraction so the
        // same name can be used for the extraction directory.
        string bhavdir = Path.GetTempFileName();
        

        // Download the bhavcopy archive for this date
        if (!genbhavurl(bhavdate, __zipfile))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130643648) , bhavdate.ToString());
        }
        else
        {
            bool __extracted = true;

            //Unzip this file
            try
            {
                if (File.Exists(bhavdir))
                    File.Delete(bhavdir);

                // Any exception from extraction is caught below, marks the day as not extracted
                // and leads straight to cleanup.
                ZipExtractor.ExtractArchive(__zipfile, bhavdir, null, false);
            }
            catch (Exception ex)
            {
                _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637976) + bhavdate.ToShortDateString());
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637976), bhavdate);                                   
                Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), ex);
                __extracted = false;
            }

            if (__extracted)
            {
                // Even after extraction succeeds, the directory must exist before its files are
                // listed.
                if (!Directory.Exists(bhavdir))
                {
                    _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637891));
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637891));
                }
                else
                {
                    string[] sfiles = Directory.GetFiles(bhavdir);
                    // Exactly one extracted file is accepted; zero files or several files are
                    // logged and nothing is parsed.
                    if (sfiles == null || sfiles.Length != 1)
                    {
                        _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130637928));
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637928));
                    }
                    else
                    {
                        StreamReader __ff = new StreamReader(sfiles[0]);
                        
                        string __tmpLine = null;

                        int __linecount = 0;

                        while ((__tmpLine = __ff.ReadLine()) != null)
                        {
                            // The first line is treated as a header and skipped. After that,
                            // __linecount only serves to tell the first line apart.
                            if (__linecount == 0)
                            {
                                __linecount++;
                                continue;
                            }
                            __tmpLine = __tmpLine.Trim();
                            // Every character of the looked-up string acts as a separator, not the
                            // string as a whole.
                            string[] __col = __tmpLine.Split(StringTable.LookupString(130629322).ToCharArray());
                            // Rows with fewer than nine columns are skipped without a log entry.
                            // Columns 6 and 7 are never read.
                            if (__col == null || __col.Length < 9)
                            {
                                continue;
                            }
                            string code = __col[0].Trim();
                            string ser = __col[1];
                            string open = __col[2].Trim();
                            string low = __col[3].Trim();
                            string close = __col[4].Trim();
                            string vol = __col[5].Trim();
                            string oi = __col[8].Trim();
                            if (ser != null)
                                ser = ser.Trim();

                            float __open = 0;
                            float __low = 0;
                            float __close = 0;
                            float __vol = 0;
                            int __oi = 0;

                            // Unless the series column matches one of two values (ignoring case),
                            // it is appended to the code with a separator, so each series gets its
                            // own symbol. For example, code X with series Y becomes X, separator,
                            // Y.
                            if (string.Compare(ser, StringTable.LookupString(130629295), true) != 0 && string.Compare(ser, StringTable.LookupString(130633664), true) != 0)
                            {
                                code = code + StringTable.LookupString(130632502) + ser;
                            }

                            // Column 5 must parse, or the whole row is dropped. The other price
                            // columns fall back to column 5's value when they do not parse, and
                            // column 8 falls back to 0.
                            if (!float.TryParse(vol, out __vol))
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637824), vol);
                                continue;
                            }


                            if (!float.TryParse(open, out __open))
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130637870), open);
                                __open = __vol;
                            }

                            if (!float.TryParse(low, out __low))
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130638325), low);
                                __low = __vol;
                            }

                            if (!float.TryParse(close, out __close))
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130638224), close);
                                __close = __vol;
                            }
                            // Column 8 is parsed as an integer, so a value with a decimal point
                            // fails and becomes 0.
                            if (!int.TryParse(oi, out __oi))
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130638268), oi);
                                __oi = 0;
                            }
                            // Symbol and name are both the possibly suffixed code. The timestamp
                            // is the requested date, not a date read from the file.
                            DataRecord __x = new DataRecord();
                            __x.SetSymbol(code);
                            __x.SetName(code);
                            __x.SetClose(__vol);
                            __x.SetOpen(__low);
                            __x.SetHigh(__close);
                            __x.SetLow(__open);
                            __x.SetVolume(__oi);
                            __x.SetTimestamp(bhavdate);
                            __qt.Add(__x);
                            __linecount++;

                        }
                        // The reader is released before cleanup so deleting the extraction
                        // directory is not blocked by an open handle.
                        __ff.Dispose();
                    }
                }
            }
        }

        //Cleanup
        try
        {
            // Cleanup runs after success, a download failure or an extraction failure alike. A
            // failed delete is logged and does not affect the returned list.
            if (File.Exists(__zipfile))
                File.Delete(__zipfile);
            if (Directory.Exists(bhavdir))
                Directory.Delete(bhavdir, true);
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130637909), ex);
        }

        return __qt;
    }

    //true if url is valid and contains data
    private bool genbhavurl(DateTime dt, string filename)
    {
        // The URL template has three placeholders: day, month token and year. The day is padded to
        // two characters with a fixed prefix string, so 7 becomes prefix plus 7. The year is the
        // full four-digit number.
        string __url = StringTable.LookupString(130633675);
        string __dt;
        string __month;
        int __tmpday = dt.Day;
        __dt = __tmpday.ToString();
        string __year;
        string __e = null;
        int __tmpyear = dt.Year;
        __year = __tmpyear.ToString();
        if (__dt.Length == 1)
            __dt = StringTable.LookupString(130641188) + __dt;

        // The month number chooses one of twelve looked-up tokens. __e stays null only for a month
        // outside 1 to 12, which DateTime does not allow.
        switch (dt.Month)
        {
            case 1:
                __e = StringTable.LookupString(130617410); //Jan   
                break;
            case 2:
                __e = StringTable.LookupString(130617460); //Feb
                break;
            case 3:
                __e = StringTable.LookupString(130617470); //Mar
                break;
            case 4:
                __e = StringTable.LookupString(130617440); //April
                break;
            case 5:
                __e = StringTable.LookupString(130617450); //May
                break;
            case 6:
                __e = StringTable.LookupString(130617372); //June
                break;
            case 7:
                __e = StringTable.LookupString(130617350); //July
                break;
            case 8:
                __e = StringTable.LookupString(130617352); //August
                break;
            case 9:
                __e = StringTable.LookupString(130617394); //Sept
                break;
            case 10:
                __e = StringTable.LookupString(130617380); //Oct
                break;
            case 11:
                __e = StringTable.LookupString(130617390); //Nov
                break;
            case 12:
                __e = StringTable.LookupString(130617808); //Dec
                break;
        }
        __month = __e;
        // Each placeholder is replaced everywhere it occurs in the template.
        __url = __url.Replace(StringTable.LookupString(130639601), __dt);
        __url = __url.Replace(StringTable.LookupString(130638947), __month);
        __url = __url.Replace(StringTable.LookupString(130632738), __year);
        // The session setup runs before the first archive request, so the cookies it collects are
        // sent with it.
        init_bse_session();
        // Returns DownloadPage's result. That result is true whenever the response was read
        // without an exception, including when the body was too large and no file was written.
        bool __ffg = DownloadPage(__url, filename);
        return __ffg;
    }


    /// <summary>
    /// Sends one GET to a fixed page, discarding the body, then one POST with no body, and ignores
    /// both results. Its only effect is the cookies merged into _iisasplogin_cookies. Setting the
    /// flag first stops later calls from repeating the exchange, even if it failed.
    /// </summary>
    private void init_bse_session()
    {
        if (_bse_init_complete)
            return;
        _bse_init_complete = true;
        DownloadPageFrom(StringTable.LookupString(130633548), null, StringTable.LookupString(130633100));

        PostPage(StringTable.LookupString(130633522), null, StringTable.LookupString(130633548), null);
        return;
    }
    internal bool DownloadPage(string url, string file)
    {
        // Uses a fixed referer; DownloadPageFrom does the work.
        return DownloadPageFrom(url, file, StringTable.LookupString(130633548));
    }

    // Referer passed as parameter
    internal bool DownloadPageFrom(string url, string file, string referer)
    {
        // Sends a GET to url with the stored cookies and the given referer, and merges new cookie
        // names into the shared collection. It reads the body into a fixed-size buffer and writes
        // it to file unless file is null. It returns true whenever no exception occurred,
        // including when the body hit the size limit and nothing was written.
        string accept = StringTable.LookupString(130632148);
        const DecompressionMethods decompress = DecompressionMethods.Deflate | DecompressionMethods.GZip;

        bool ret = false;
        HttpWebRequest __req = WebRequest.Create(url) as HttpWebRequest;
        __req.Accept = accept;
        // The referer argument assigned below replaces this value before the request is sent.
        __req.Referer = StringTable.LookupString(130632961);
        __req.AutomaticDecompression = decompress;
        __req.UserAgent = StringTable.LookupString(130632413);
        __req.KeepAlive = true;
        __req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        __req.AllowAutoRedirect = true;
        __req.Expect = string.Empty;
        __req.MaximumAutomaticRedirections = 10;
        __req.Referer = referer;
        __req.Method = StringTable.LookupString(130632258);
        // A fresh container per request, filled from the shared collection just below.
        __req.CookieContainer = new CookieContainer();

        //Add the login cookies
        if (_iisasplogin_cookies != null && _iisasplogin_cookies.Count > 0)
        {
            __req.CookieContainer.Add(_iisasplogin_cookies);
        }

        try
        {
            HttpWebResponse __resp = (HttpWebResponse)__req.GetResponse();
            // Reading the cookies back from the container covers both the cookies that were sent
            // and those the server set for this URI.
            __resp.Cookies = __req.CookieContainer.GetCookies(__req.RequestUri);

            if (__resp.Cookies.Count > 0)
            {
                // A cookie is added only when no stored cookie has the same name, ignoring case.
                // An existing cookie keeps its old value: with sid=1 stored and SID=2 returned,
                // sid=1 stays.
                foreach (System.Net.Cookie c in __resp.Cookies)
                {
                    bool __found = false;
                    foreach (System.Net.Cookie cc in _iisasplogin_cookies)
                    {
                        if (string.Compare(c.Name, cc.Name, true) == 0)
                        {
                            __found = true;
                            break;
                        }
                    }
                    if (!__found)
                        _iisasplogin_cookies.Add(c);
                }
            }
            // The buffer holds 1048577 bytes. Read is called at the current offset until it
            // returns 0. Once the buffer is full the remaining count is 0, Read returns 0 and the
            // loop ends with __actcount equal to the buffer length. That case is treated as
            // oversized below.
            int __rbuf_len = 1048577;
            byte[] __rbuf = new byte[__rbuf_len];
            
            int __tmp = 0;
            int __actcount = 0;
            while (true)
            {
                __tmp = __resp.GetResponseStream().Read(__rbuf, __actcount, __rbuf_len - __actcount);
                if (__tmp == 0 || __actcount >= __rbuf_len)
                    break;
                __actcount = __actcount + __tmp;
            }
            
            {
                // A body that filled the whole buffer is logged and not written. A 2 MB body stops
                // at 1048577 bytes and produces no file, yet the method still returns true.
                if (__actcount >= __rbuf_len)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130632220), __actcount);
                }
                else
                {
                    // A null file means the body is read only to finish the exchange, as in the
                    // session setup.
                    if (file != null)
                    {
                        // OpenOrCreate does not truncate. In this class the targets are fresh
                        // empty files from GetTempFileName, so the bytes written form the whole
                        // file.
                        FileStream fs = new FileStream(file, FileMode.OpenOrCreate);
                        fs.Write(__rbuf, 0, __actcount);
                        fs.Flush();
                        fs.Close();
                    }
                }
                

            }
            
            __resp.Close();
            ret = true;
        }
        catch (Exception ex)
        {
            // Any failure, including an HTTP error status that GetResponse raises as an exception,
            // is reported to the console and logger and turns into a false result.
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130632242) + ex.Message);
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130632661));
            Logger.LogExceptionWithMessage(StringTable.LookupString(130632653), ex);
            ret = false;
        }

        return ret;
    }

    /// <summary>
    /// Same flow as DownloadPageFrom, but with the POST method and an optional body. The cookie
    /// merge, the size limit, the optional file write and the true-unless-exception result all work
    /// the same way.
    /// </summary>
    internal bool PostPage(string url, string file, string referer, string postdata)
    {
        string accept = StringTable.LookupString(130632148);
        const DecompressionMethods decompress = DecompressionMethods.Deflate | DecompressionMethods.GZip;

        bool ret = false;
        HttpWebRequest __req = WebRequest.Create(url) as HttpWebRequest;
        __req.Accept = accept;
        __req.Referer = StringTable.LookupString(130632961);
        __req.AutomaticDecompression = decompress;
        __req.UserAgent = StringTable.LookupString(130632413);
        __req.KeepAlive = true;
        __req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        __req.AllowAutoRedirect = true;
        __req.Expect = string.Empty;
        __req.MaximumAutomaticRedirections = 10;
        __req.Referer = referer;
        __req.Method = StringTable.LookupString(130633415);
        // A null or empty postdata sends a zero-length body without opening the request stream;
        // init_bse_session relies on this.
        if (!string.IsNullOrEmpty(postdata))
        {
            // The length is the character count of postdata.
            __req.ContentLength = postdata.Length;
            StreamWriter __stout = new StreamWriter(__req.GetRequestStream());
            __stout.Write(postdata);
            __stout.Close();
        }
        else
        {
            __req.ContentLength = 0;
        }
        // The cookie container is attached after the body has been written but before GetResponse
        // sends the request headers.
        __req.CookieContainer = new CookieContainer();

        //Add the login cookies
        if (_iisasplogin_cookies != null && _iisasplogin_cookies.Count > 0)
        {
            __req.CookieContainer.Add(_iisasplogin_cookies);
        }

        try
        {
            HttpWebResponse __resp = (HttpWebResponse)__req.GetResponse();
            __resp.Cookies = __req.CookieContainer.GetCookies(__req.RequestUri);

            if (__resp.Cookies.Count > 0)
            {
                foreach (System.Net.Cookie c in __resp.Cookies)
                {
                    bool __found = false;
                    foreach (System.Net.Cookie cc in _iisasplogin_cookies)
                    {
                        if (string.Compare(c.Name, cc.Name, true) == 0)
                        {
                            __found = true;
                            break;
                        }
                    }
                    if (!__found)
                        _iisasplogin_cookies.Add(c);
                }
            }

            // Load the data into the array, it may be a lot of data
            // Allow it to be almost a meg in size
            int __rbuf_len = 1048577;
            // Same fixed limit as DownloadPageFrom: a body that fills all 1048577 bytes is logged
            // and not written.
            byte[] __rbuf = new byte[__rbuf_len];
            int __tmp = 0;
            int __actcount = 0;
            while (true)
            {
                __tmp = __resp.GetResponseStream().Read(__rbuf, __actcount, __rbuf_len - __actcount);
                
                //Nothing more to read, or threshold breached
                if (__tmp == 0 || __actcount >= __rbuf_len)
                    break;
                __actcount = __actcount + __tmp;
            }
            
            {
                if (__actcount >= __rbuf_len)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130632220), __actcount);
                }
                else
                {
                    if (file != null)
                    {
                        FileStream fs = new FileStream(file, FileMode.OpenOrCreate);
                        // As in DownloadPageFrom, the target is opened without truncation.
                        fs.Write(__rbuf, 0, __actcount);
                        fs.Flush();
                        fs.Close();
                    }
                }
                
            }

            __resp.Close();
            ret = true;
        }
        catch (Exception ex)
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130632242) + ex.Message);
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130632661));
            Logger.LogExceptionWithMessage(StringTable.LookupString(130632653), ex);
            ret = false;
        }

        return ret;
    }

    /// <summary>
    /// Writes the records that ReadRangeRecords returns for fmod to __filename, one formatted line
    /// per record. The file is created or overwritten even when the list is empty, which happens
    /// when the download fails.
    /// </summary>
    internal void WriteRecordsFile(string fmod, DateTime fdate, DateTime tdate, string __filename)
    {
        StreamWriter __tmpwrite = new StreamWriter(__filename);

        List<DataRecord> __qtes = this.ReadRangeRecords(fmod, fdate, tdate);

        foreach (DataRecord __qt in __qtes)
        {
            string __date = __qt.GetTimestamp().Month.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Day.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Year.ToString();
            string __myquote = string.Format(StringTable.LookupString(130625451), __qt.GetSymbol(), __qt.GetName(), __date, __qt.GetLow(), __qt.GetOpen(), __qt.GetHigh(), __qt.GetClose(), __qt.GetVolume());
            __tmpwrite.WriteLine(__myquote);
        }


        __tmpwrite.Flush();
        __tmpwrite.Dispose();
    }

    /// <summary>
    /// Fetches a page for one symbol and date range through download_bse_oi_filedata. It cuts out
    /// the text between a start marker and an end marker and splits it on ':' into entries. Each
    /// entry is read as comma-separated fields: a date, four numbers and an optional sixth number.
    /// Failures give an empty list. An exception in the middle keeps the records gathered up to
    /// that point.
    /// </summary>
    internal List<DataRecord> ReadRangeRecords(string fmod, DateTime fdate, DateTime tdate)
    {
        List<DataRecord> __mylist = new List<DataRecord>();

        string __tmpfile = Path.GetTempFileName();

        // On a failed download the temp file is deleted and an empty list is returned.
        if (!download_bse_oi_filedata(fmod, fdate, tdate, __tmpfile))
        {
            _context.HandleFeedCommand(EventKind.StatusMessage, -1, this,StringTable.LookupString(130638860)+fmod + StringTable.LookupString(130638743) +fdate);
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629782),fmod,fdate);
            if (File.Exists(__tmpfile))
                File.Delete(__tmpfile);
            return __mylist;
        }
        StreamReader __sr = new StreamReader(__tmpfile);
        string __b = __sr.ReadToEnd();
        int __z = 0;

        // The whole page is in memory, so the temp file can be deleted before parsing.
        __sr.Dispose();
        if (File.Exists(__tmpfile))
            File.Delete(__tmpfile);
        
        // A negative result from either TextScanner call means its marker was not found and yields
        // an empty list. The end position is taken in the text that already starts at the start
        // marker.
        __z = TextScanner.FindStart(StringTable.LookupString(130629799),__b);
        if (__z < 0)
        {
            return __mylist;
        }
        __b = __b.Substring(__z);
        __z = TextScanner.FindEnd(StringTable.LookupString(130629799), __b);
        if (__z < 0)
            return __mylist;
        __b = __b.Substring(0, __z);
        // RemoveEmptyEntries drops the empty pieces that consecutive or trailing colons would
        // produce.
        string[] __barr = __b.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {


            foreach (string __barr2 in __barr)
            {
                string[] __barr3 = __barr2.Split(new char[] { ',' });
                // Entries with fewer than five fields are logged and skipped; the rest of the
                // section is still parsed.
                if (__barr3.Length < 5)
                {
                    _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this,StringTable.LookupString(130629801) + __barr2);
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629706), __barr2);
                    continue;
                }

                string __1 = __barr3[0].Trim(new char[] { ' ', '\t', '"' });
                string __2 = __barr3[1].Trim(new char[] { ' ', '\t', '"' });
                string __3 = __barr3[2].Trim(new char[] { ' ', '\t', '"' });
                string __4 = __barr3[3].Trim(new char[] { ' ', '\t', '"' });
                string __5 = __barr3[4].Trim(new char[] { ' ', '\t', '"' });
                // When there is no sixth field it defaults to a fixed looked-up string. If that
                // does not parse, the value becomes 0.
                string __6 = StringTable.LookupString(130641188);
                if (__barr3.Length >= 6)
                    __6 = __barr3[5].Trim(new char[] { ' ', '\t', '"' });
                float _open = 0;
                float _low = 0;
                float _close = 0;
                float _prevclose = 0;
                float _vol = 0;
                int __day=0, __month=0, __year=0;
                // The first field is a dash-separated date; an entry whose date cannot be split or
                // parsed is skipped.
                if (!get_bse_date_components(__1, out __year, out __month, out __day))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629655), __barr2, __1);
                    continue;
                }

                // The DateTime constructor throws for an impossible date, such as day 31 in a
                // 30-day month. The outer catch then ends the whole loop, and the records already
                // added are returned.
                DateTime __datedata = new DateTime(__year,__month,__day);


                // The fifth field must parse or the entry is dropped; the other price fields fall
                // back to its value.
                if (!float.TryParse(__5, out _vol))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629682), __barr2, __5);
                    continue;
                }


                if (!float.TryParse(__2, out _open))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630104), __barr2, __2);
                    _open = _vol;
                }

                if (!float.TryParse(__3, out _low))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630119), __barr2, __3);
                    _low = _vol;
                }

                if (!float.TryParse(__4, out _close))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630018), __barr2, __4);
                    _close = _vol;
                }
                if (!float.TryParse(__6, out _prevclose))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630062), __barr2, __6);
                    _prevclose = 0;
                }
                // Symbol and name are both fmod; the timestamp comes from the entry's own date.
                DataRecord __ft = new DataRecord();
                __ft.SetSymbol(fmod);
                __ft.SetName(fmod);
                __ft.SetTimestamp(__datedata);
                __ft.SetClose(_vol);
                __ft.SetOpen(_low);
                __ft.SetHigh(_close);
                __ft.SetLow(_open);
                // The cast truncates toward zero, so 12.7 is stored as 12.
                __ft.SetVolume((int)_prevclose);
                __mylist.Add(__ft); 
            }
        }
        catch (Exception ex)
        {
            // The exception ends parsing of the remaining entries, but __mylist keeps what was
            // added before it.
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630007) + fmod);
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629919), fmod);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130629920), ex);
        }

        return __mylist;
    }

    /// <summary>
    /// Like WriteRecordsFile, but reads through ReadRecords and first reports the record count for
    /// fmod to the host console.
    /// </summary>
    internal void WriteRecordsReport(string fmod, DateTime fdate, DateTime tdate, string __filename)
    {
        StreamWriter __tmpwrite = new StreamWriter(__filename);

        List<DataRecord> __quotelist = this.ReadRecords(fmod, fdate, tdate);

        _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630363) + __quotelist.Count.ToString() +  StringTable.LookupString(130630346) + fmod);

        foreach (DataRecord __qt in __quotelist)
        {
            string __date = __qt.GetTimestamp().Month.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Day.ToString() + StringTable.LookupString(130615946) + __qt.GetTimestamp().Year.ToString();
            string __myquote = string.Format(StringTable.LookupString(130625451), __qt.GetSymbol(), __qt.GetName(), __date, __qt.GetLow(), __qt.GetOpen(), __qt.GetHigh(), __qt.GetClose(), __qt.GetVolume());
            __tmpwrite.WriteLine(__myquote);
        }
        __tmpwrite.Flush();
        __tmpwrite.Dispose();
    }

    /// <summary>
    /// Two-step fetch. First it downloads an index page through download_bse_fo_filedata and
    /// derives a CSV link from it. Then it downloads that CSV and parses each row after the header
    /// into a record whose symbol is fmod, with the expiry appended unless it matches one of two
    /// values. Any failure before parsing returns an empty list.
    /// </summary>
    internal List<DataRecord> ReadRecords(string fmod, DateTime fdate, DateTime tdate)
    {
        List<DataRecord> __mylist = new List<DataRecord>();

        //STEP1::
        //Download the file page
        string __tmpfile = Path.GetTempFileName();

        if (!download_bse_fo_filedata(fmod, fdate, tdate, __tmpfile))
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130638860) + fmod + StringTable.LookupString(130638743) + fdate.ToShortDateString());
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629782), fmod, fdate);
            if (File.Exists(__tmpfile))
                File.Delete(__tmpfile);
            return __mylist;
        }
        StreamReader __sr = new StreamReader(__tmpfile);
        string __b = null;
        string __a = __sr.ReadToEnd();
        int __z = 0;

        __sr.Dispose();
        __b = __a;
        // Each pass searches from index 1 and cuts the text to start at the match, so a match at
        // index 0 is passed over. If the text does not begin with the marker, after six passes it
        // starts at the sixth occurrence. With fewer matches the method returns an empty list.
        for (int i = 0; i < 6; i++)
        {
            __z = __b.IndexOf(StringTable.LookupString(130630374), 1, StringComparison.CurrentCultureIgnoreCase);
            if (__z < 0)
            {
                return __mylist;
            }
            __b = __b.Substring(__z, __b.Length - (__z));
        }
        // The extracted value must be at least six characters and begin with a fixed
        // five-character prefix. Otherwise the method logs it and returns an empty list.
        __a = TextScanner.ExtractValue(StringTable.LookupString(130630377), __b);
        __a = __a.Trim();
        if (__a.Length < 6 || string.Compare(__a.Substring(0, 5), StringTable.LookupString(130630289), true) != 0)
        {
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630277) + __a);
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630313), __a);
            return __mylist;
        }

        // Drops the first six characters, which are the checked prefix plus one more character.
        __a = __a.Substring(6, __a.Length - (6));
        __a = __a.Trim();


        // The link is cut to end four characters after the start of the end token. If the token is
        // absent, IndexOf gives -1 and only the first three characters are kept.
        __z = __a.IndexOf(StringTable.LookupString(130620617));
        __a = __a.Substring(0, __z + 4);
        // The relative link becomes absolute by prefixing a fixed base string.
        __a = StringTable.LookupString(130633100) + __a;

        __tmpfile = Path.GetTempFileName();

        //STEP 2::Download the CSV file

        if (!DownloadPage(__a, __tmpfile))
        {
            // On a failed CSV download the method logs and returns an empty list.
            _context.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130630270) + __tmpfile);
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630170), __tmpfile);
            return __mylist;
        }

        //Read in this file
        __sr = new StreamReader(__tmpfile);
        string __tmpLine = null;
        int __linecount = 0;

        try
        {
            while ((__tmpLine = __sr.ReadLine()) != null)
            {
                __linecount++;
                // The first line is the header and is skipped.
                if (__linecount == 1)// This is header line
                    continue;
                __tmpLine = __tmpLine.Trim();
                string[] __col = __tmpLine.Split(new char[] { ',' });
                // Rows with fewer than 11 columns are logged and skipped. Columns 0, 3, 7 and 9
                // are never read.
                if (__col.Length < 11)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629706), __tmpLine);
                    continue;
                }

                // Column 1 holds the expiry used in the symbol, and column 2, despite its variable
                // name, is parsed as the row's date.
                string __expdate = __col[1];

                string __code = __col[2];
                string __open = __col[4];
                string __low = __col[5];
                string __close = __col[6];
                string __vol = __col[8];
                string __oi = __col[10];
                __expdate = strip_quotes(__expdate);
                __code = strip_quotes(__code);
                __open = strip_quotes(__open);
                __low = strip_quotes(__low);
                __close = strip_quotes(__close);
                __vol = strip_quotes(__vol);
                __oi = strip_quotes(__oi);

                /*Parsing numbers******/
                float _open = 0;
                float _low = 0;
                float _close = 0;
                float _vol = 0;
                float _oi = 0;

                int __day = 0;
                int __month = 0;
                int __year = 0;

                // The date comes from column 2 in day-month-year form.
                if (!get_bse_date_components(__code, out __year, out __month, out __day))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629655), __tmpLine, __code);
                    continue;
                }
                DateTime __datedata = new DateTime(__year, __month, __day);


                // Column 8 is required; the price columns fall back to its value and column 10
                // falls back to 0.
                if (!float.TryParse(__vol, out _vol))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629682), __tmpLine, __vol);
                    continue;
                }


                if (!float.TryParse(__open, out _open))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630104), __tmpLine, __open);
                    _open = _vol;
                }

                if (!float.TryParse(__low, out _low))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630119), __tmpLine, __low);
                    _low = _vol;
                }

                if (!float.TryParse(__close, out _close))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630018), __tmpLine, __close);
                    _close = _vol;
                }

                if (!float.TryParse(__oi, out _oi))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130630062), __tmpLine, __oi);
                    _oi = 0;
                }


                string __f = fmod;
                // Same suffix rule as the series column in LoadDayRates: two values, compared
                // ignoring case, leave the symbol unchanged.
                if (string.Compare(__expdate, StringTable.LookupString(130629295), true) != 0 && string.Compare(__expdate, StringTable.LookupString(130633664), true) != 0)
                {
                    __f = __f + StringTable.LookupString(130632502) + __expdate;
                }
                DataRecord __ft = new DataRecord();
                // Only the symbol is set here; the name is not set, unlike the other parsers.
                __ft.SetSymbol(__f);
                __ft.SetTimestamp(__datedata);
                __ft.SetClose(_vol);
                __ft.SetOpen(_low);
                __ft.SetHigh(_close);
                __ft.SetLow(_open);
                // The float is truncated to an int, so 100.9 becomes 100.
                __ft.SetVolume((int)_oi);
                __mylist.Add(__ft);

            }
            // Both the success path and the catch path close the reader and delete the CSV temp
            // file.
            __sr.Dispose();
            if (File.Exists(__tmpfile))
                File.Delete(__tmpfile);
        }
        catch (Exception ex)
        {
            __sr.Dispose();
            if (File.Exists(__tmpfile))
                File.Delete(__tmpfile);


            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130629919), fmod);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130630179), ex);
        }

        return __mylist;
    }

    /// <summary>
    /// Removes one leading and one trailing double quote, then trims. For example, "12.5" in quotes
    /// becomes 12.5. A value with a space before its opening quote keeps its quotes, because the
    /// quote check runs before the trim.
    /// </summary>
    private string strip_quotes(string s)
    {
        string __local = s.ToString();
        
        if (string.IsNullOrEmpty(s))
            return null;
        if (__local[0] == '"')
            __local = __local.Substring(1);
        if (__local[__local.Length - 1] == '"')
            __local = __local.Substring(0, __local.Length - 1);
        __local = __local.Trim();
        return __local;
    }

    /// <summary>
    /// Parses a date of the form day, dash, month text, dash, year. There must be exactly three
    /// parts. The first part is the day and the third is the year, both integers. The month is
    /// chosen by the lowercase prefix of the middle part. On any failure it returns false with all
    /// three outputs set to 0. Values are not range-checked, so a year of 21 is returned as 21.
    /// </summary>
    private bool get_bse_date_components(string fdate, out int y1, out int m1, out int d1)
    {
        bool __retVal=false;

        y1=0;
        m1=0;
        d1=0;

        if (string.IsNullOrEmpty(fdate))
            return __retVal;
        fdate=fdate.Trim();

        string [] __t;

        string temp = fdate;
        // Splitting on every dash means a date with extra dashes gives more than three parts and
        // is rejected.
        __t = temp.Split(new char[] { '-' });
        if (__t.Length != 3)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130638726), fdate);
            return __retVal;
        }
        int __x=0;
        int __y=0;
        int __z=0;

        if (!int.TryParse(__t[0], out __x))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130638752), __t[0]);
            return __retVal;
        }

        if (!int.TryParse(__t[2], out __y))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130638752), __t[2]);
            return __retVal;
        }

        // Only the middle part is lowercased, so the looked-up prefixes are matched in lowercase.
        __t[1] = __t[1].ToLower();
        // The prefixes are tested in order and the first match wins, so a month text that starts
        // with more than one of them takes the earlier month number.
        if (__t[1].StartsWith(StringTable.LookupString(130638662)))
            __z = 1;
        else if (__t[1].StartsWith(StringTable.LookupString(130638664)))
            __z = 2;
        else if (__t[1].StartsWith(StringTable.LookupString(130638706)))
            __z = 3;
        else if (__t[1].StartsWith(StringTable.LookupString(130638692)))
            __z = 4;
        else if (__t[1].StartsWith(StringTable.LookupString(130638702)))
            __z = 5;
        else if (__t[1].StartsWith(StringTable.LookupString(130638608)))
            __z = 6;
        else if (__t[1].StartsWith(StringTable.LookupString(130638618)))
            __z = 7;
        else if (__t[1].StartsWith(StringTable.LookupString(130638604)))
            __z = 8;
        else if (__t[1].StartsWith(StringTable.LookupString(130638646)))
            __z = 9;
        else if (__t[1].StartsWith(StringTable.LookupString(130638648)))
            __z = 10;
        else if (__t[1].StartsWith(StringTable.LookupString(130638626)))
            __z = 11;
        else if (__t[1].StartsWith(StringTable.LookupString(130639060)))
            __z = 12;
        else
        {
            // An unmatched month text fails the whole date, even if day and year parsed.
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130639070), __t[1]);
            return __retVal;
        }
        // Outputs are assigned only after all three parts have passed.
        y1 = __y;
        m1 = __z;
        d1 = __x;
        __retVal = true;

        return __retVal;
    }

    /// <summary>
    /// Fills a URL template with the uppercased, encoded symbol and the two formatted dates, runs
    /// the session setup once, then downloads the page into __file. It returns DownloadPage's
    /// exception-based result.
    /// </summary>
    private bool download_bse_single_filedata(string fmod, DateTime fdate, DateTime tdate, string __file)
    {
        // Uses a different template from the oi and fo variants; the placeholder keys and date
        // formatting are the same.
        string __base = StringTable.LookupString(130630618);
        string __fdate = get_bse_date_string(fdate);
        string __tdate = get_bse_date_string(tdate);
        string __stime = encode_bse_symbol(fmod.ToUpper());


        __base = __base.Replace(StringTable.LookupString(130630472), __stime);
        __base = __base.Replace(StringTable.LookupString(130630523), __fdate);
        __base = __base.Replace(StringTable.LookupString(130630422), __tdate);
        init_bse_session();
        bool ret = DownloadPage(__base, __file);
        return (ret);
    }

    /// <summary>
    /// Same steps as download_bse_single_filedata with its own template; ReadRangeRecords uses it.
    /// The symbol is uppercased before encoding.
    /// </summary>
    private bool download_bse_oi_filedata(string fmod, DateTime fdate, DateTime tdate, string __file)
    {
        string __base = StringTable.LookupString(130630403);
        string __fdate = get_bse_date_string(fdate);
        string __tdate = get_bse_date_string(tdate);
        string __stime = encode_bse_symbol(fmod.ToUpper());


        __base = __base.Replace(StringTable.LookupString(130630472), __stime);
        __base = __base.Replace(StringTable.LookupString(130630523), __fdate);
        __base = __base.Replace(StringTable.LookupString(130630422), __tdate);
        init_bse_session();
        bool ret = DownloadPage(__base, __file);
        return (ret);
    }

    /// <summary>
    /// Same steps with the template used by ReadRecords. Here the symbol is encoded without being
    /// uppercased, so its case reaches the URL as given.
    /// </summary>
    private bool download_bse_fo_filedata(string fmod, DateTime fdate, DateTime tdate, string __file)
    {
        string __base = StringTable.LookupString(130630843);
        string __fdate = get_bse_date_string(fdate);
        string __tdate = get_bse_date_string(tdate);
        string __stime = encode_bse_symbol(fmod);


        __base = __base.Replace(StringTable.LookupString(130630472), __stime);
        __base = __base.Replace(StringTable.LookupString(130630523), __fdate);
        __base = __base.Replace(StringTable.LookupString(130630422), __tdate);
        init_bse_session();
        bool ret = DownloadPage(__base, __file);
        return (ret);
    }

    /// <summary>
    /// Applies two fixed string replacements, in order, to make the symbol fit a URL. Null or empty
    /// input is returned unchanged.
    /// </summary>
    string encode_bse_symbol(string __symbol)
    {
        if (string.IsNullOrEmpty(__symbol))
            return __symbol;
        string __retVal=null;

        __retVal = __symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
        // The second replacement runs on the output of the first, so any text the first one
        // inserts can be changed again.
        __retVal = __retVal.Replace(StringTable.LookupString(130638743), StringTable.LookupString(130639377));

        return (__retVal);
    }

    /// <summary>
    /// Formats a date as day, separator, month, separator, year. Day and month are padded to two
    /// characters with a fixed prefix, and the year is the full number. For 5 March 2021 the parts
    /// are prefix plus 5, prefix plus 3, and 2021.
    /// </summary>
    private string get_bse_date_string(DateTime fd)
    {
        string __fdate;
        string __fmonth;
        string __fyear;
        string __retVal = string.Empty;

        int __tempday = fd.Day;
        __fdate = __tempday.ToString();
        int __tempmonth = fd.Month;
        __fmonth = __tempmonth.ToString();
        int __tempyear = fd.Year;
        __fyear = __tempyear.ToString();

        // Only single-digit values are padded; two-digit values such as 12 stay as they are.
        if (__fdate.Length == 1)
            __fdate = StringTable.LookupString(130641188) + __fdate;
        if (__fmonth.Length == 1)
            __fmonth = StringTable.LookupString(130641188) + __fmonth;

        __retVal = __fdate + StringTable.LookupString(130639956) + __fmonth + StringTable.LookupString(130639956) + __fyear;
        return __retVal;
    }
}
