/*
 * Serves feed commands from a host: it returns a recent symbol list, fetches end-of-day history
 * over a date range, or fetches data for the current day. HandleFeedCommand unpacks an untyped
 * parameter array, casts the parent to IWatchlistHost, and routes each request to a private
 * method. Each method builds or looks up a ConfigEntry2, then picks a loader or exporter by
 * comparing the entry's value and category, ignoring case, against StringTable strings.
 * GetEODHistory also passes a temp file path through a loader, then hands the file to a consumer
 * chosen by the entry's scope. Progress is reported both to Logger and to the host's ConsoleLog
 * command.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class HistoryCommandHandler : DataProviderBase
{
    public HistoryCommandHandler() { }
    /// <summary>
    /// Main Function Call
    /// </summary>
    public override object HandleFeedCommand(EventKind dat, int i, object objParent, object strValue)
    {
        // Only GetNSESymbols sets a real result. The two fetch commands report through the host
        // and the logger and return false, and so does any other EventKind, since it matches no
        // case.
        object objReturn = false;
        Logger.WriteMessage(LogLevel.Debug, "Begin: clsEODUpdate::ABCallExternal: enCallType: {0}", dat);
        switch (dat)
        {
            case EventKind.GetNSESymbols:
                // The list becomes the command's object result; it can hold 100 or fewer records
                // if no recent weekday had more.
                objReturn = GetNSESymbols();
                break;

            case EventKind.GetEODHistory:
                try
                {
                    // Expects exactly seven elements, in this order: symbol, from date, to date,
                    // provider URL, key, connection type and user id. A wrong count only logs an
                    // error, and the break leaves the switch, so the caller gets false and sees no
                    // console message.
                    object[] arrValue = strValue as object[];

                    if ((arrValue == null) || (arrValue.Length != 7))
                    {
                        Logger.WriteMessage(LogLevel.Error, "Invalid parameters received.");
                        break;
                    }

                    string strSymbol = arrValue[0] as string;
                    // These are unboxing casts: a null element throws NullReferenceException and a
                    // non-DateTime element throws InvalidCastException, and the catch below logs
                    // either one.
                    DateTime dtFromDate = (DateTime)arrValue[1];
                    DateTime dtToDate = (DateTime)arrValue[2];
                    string strProviderURL = arrValue[3] as string;
                    string strLordaTiaKey = arrValue[4] as string;
                    string strConnectionType = arrValue[5] as string;
                    string strUserID = arrValue[6] as string;

                    // For a parent that is not an IWatchlistHost this is null, so the first host
                    // call below throws and the exception lands in the catch.
                    IWatchlistHost oAmibSupport = objParent as IWatchlistHost;

                    // A null or empty URL, or one equal to a table string, takes the older path,
                    // which never uses a URL. Any other URL goes to GetEODHistory, which matches
                    // it against the registry's feed items.
                    if ((strProviderURL == null) || (strProviderURL.Length == 0) || (string.Compare(strProviderURL, StringTable.LookupString(130643996), true) == 0))
                    {
                        GetEODHistoryOld(strSymbol, dtFromDate, dtToDate, oAmibSupport, strLordaTiaKey, strConnectionType, strUserID);
                    }
                    else
                    {
                        GetEODHistory(strSymbol, dtFromDate, dtToDate, strProviderURL, oAmibSupport, strLordaTiaKey, strConnectionType, strUserID);
                    }

                    oAmibSupport.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "DateDiff results:");
                }
                catch (Exception ex)
                {
                    // Every exception from unpacking or fetching is logged here and swallowed, so
                    // the command still returns false.
                    Logger.WriteMessage(LogLevel.Error, "Cannot set key: ");
                    Logger.LogExceptionWithMessage(@"LordaTia: Error", ex);
                }

                break;

            case EventKind.GetCurrent:
                try
                {
                    // Only the first of the three elements, the key, is read, yet the count must
                    // still be exactly three.
                    object[] arrValue = strValue as object[];
                    if ((arrValue == null) || (arrValue.Length != 3))
                    {
                        Logger.WriteMessage(LogLevel.Error, "Invalid parameters received.");
                        break;
                    }

                    string strLordaTiaKey = arrValue[0] as string;
                    IWatchlistHost oAmibSupport = objParent as IWatchlistHost;

                    // An empty key is reported to both the log and the host console instead of
                    // being passed on.
                    if (String.IsNullOrEmpty(strLordaTiaKey))
                    {
                        Logger.WriteMessage(LogLevel.Error, "Empty LicenseKey");
                        oAmibSupport.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Empty LicenseKey");
                    }
                    else
                    {
                        GetCurrent(strLordaTiaKey, oAmibSupport);
                    }

                    oAmibSupport.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "DateDiff results:");
                }
                catch (Exception ex)
                {
                    Logger.WriteMessage(LogLevel.Error, "Cannot set key: ");
                    Logger.LogExceptionWithMessage(@"LordaTia: Error", ex);
                }

                break;
        }

        Logger.WriteMessage(LogLevel.Debug, "End: clsEODUpdate::ABCallExternal: enCallType: {0}", dat);
        return objReturn;
    }

    /// <summary>
    /// Builds the entry in memory from the arguments rather than loading it: connection type
    /// becomes the scope, symbol the key, user id the category, and the key string the value. It
    /// then picks an exporter from value and category without any URL. It returns early on an empty
    /// symbol, an empty value, or when no usable day is found from start onward.
    /// </summary>
    private void GetEODHistoryOld(string EODSymbol, DateTime start, DateTime end, IWatchlistHost oParent,
        string strLordaTiaKey, string strConnectionType, string strUserID)
    {
        oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Begin: GetEODHistory");

        if ((EODSymbol == null) || (EODSymbol.Length == 0))
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Parameter not found");
            Logger.WriteMessage(LogLevel.Error, "Parameter not found");
            return;
        }

        ConfigEntry2 oEntry = new ConfigEntry2();
        oEntry.SetScope(strConnectionType);
        oEntry.SetKey(EODSymbol);
        oEntry.SetCategory(strUserID);
        oEntry.SetValue(strLordaTiaKey);

        // The value is the strLordaTiaKey argument, so this rejects a null or empty key.
        if ((oEntry == null) || (string.IsNullOrEmpty(oEntry.GetValue())))
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Quote Object not returned");
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130644226), EODSymbol);
            return;
        }

        // Walks forward from start to the first weekday; when the value matches one table string,
        // weekend days count too. bFound stays false only if start is after now, or every day from
        // start to now is a weekend. Example: start Saturday 00:00 with now Sunday 10:00 skips
        // both days, and the next date is past now. The day found is not used later; start and end
        // are passed on unchanged.
        bool bFound = false;
        DateTime dt = start;
        while (dt <= DateTime.Now)
        {
            if (((dt.DayOfWeek == DayOfWeek.Saturday) || (dt.DayOfWeek == DayOfWeek.Sunday))
                && (string.Compare(oEntry.GetValue(), StringTable.LookupString(130620576), true) != 0))
            {
                dt = dt.AddDays(1);
                continue;
            }

            bFound = true;
            break;
        }

        if (!bFound)
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644696));
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130644696));
            return;
        }

        // Branches on the value first, then on the category. Under this value the category tests
        // are separate ifs, not else-ifs, and only the FeedImporter branch returns early. A
        // category that matches none of them ends the method with no message.
        if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130629612), true) == 0)
        {
            if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
            {
                RateFeedLoader oRateFeedLoader = new RateFeedLoader(oParent);
                oRateFeedLoader.ExportRates(start, end, EODSymbol, oEntry);
            }

            if ((string.Compare(oEntry.GetCategory(), StringTable.LookupString(130644729), true) == 0)
                || (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130644630), true) == 0)
                || (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130640862), true) == 0)
                || (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130640589), true) == 0)
                || (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130640841), true) == 0))
            {
                ScheduleDownloader oScheduleDownloader = new ScheduleDownloader(oParent);
                oScheduleDownloader.ExportSchedule(start, end, EODSymbol, oEntry);
            }

            if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130621457), true) == 0)
            {
                FeedImporter oFeedImporter = new FeedImporter(oParent);
                oFeedImporter.ExportRange(start, end, EODSymbol, oEntry);
                return;
            }
        }
        else if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130620606), true) == 0)
        {
            if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
            {
                DailyRecordImporter oDailyRecordImporter = new DailyRecordImporter(oParent);
                oDailyRecordImporter.ExportRecords(start, end, EODSymbol, oEntry);
                return;
            }
        }
        else
        {
            // Only this last branch warns about an unrecognised value, on both the console and the
            // log. Unmatched categories in the two branches above end silently.
            if ((string.Compare(oEntry.GetValue(), StringTable.LookupString(130620576), true) == 0)
                || (string.Compare(oEntry.GetValue(), StringTable.LookupString(130621495), true) == 0))
            {
                // This exporter receives the start date only; end is not passed.
                RecordExporter oRecordExporter = new RecordExporter(oParent);
                oRecordExporter.ExportRecords(start, EODSymbol, oEntry);
                return;
            }

            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644623) + oEntry.GetValue());
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130644643), oEntry.GetValue());
        }
    }

    /// <summary>
    /// Builds the entry the same way as GetEODHistoryOld, but also requires a URL, accepts five
    /// values, and skips the weekend search. It checks whether the URL names a feed item the
    /// registry lists for the value, and uses that match to choose the loader method. The loader
    /// writes to a temp file path, which is then consumed according to the scope and deleted.
    /// </summary>
    private void GetEODHistory(string EODSymbol, DateTime start, DateTime end, string strUrl, IWatchlistHost oParent, string strLordaTiaKey, string strConnectionType, string strUserID)
    {
        oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "GetEODHistory for: " + strUrl);

        // When called from HandleFeedCommand, the URL is already non-empty, so in practice this
        // test guards the symbol.
        if (string.IsNullOrEmpty(EODSymbol) || string.IsNullOrEmpty(strUrl))
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644580));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130644493));
            return;
        }

        ConfigEntry2 oEntry = new ConfigEntry2();
        oEntry.SetScope(strConnectionType);
        oEntry.SetKey(EODSymbol);
        oEntry.SetCategory(strUserID);
        oEntry.SetValue(strLordaTiaKey);

        if ((oEntry == null) || (string.IsNullOrEmpty(oEntry.GetValue())))
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644522) + EODSymbol + StringTable.LookupString(130644942));
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130644226), EODSymbol);
            return;
        }

        // A value outside the five accepted strings is rejected here, before any temp file exists,
        // so this return leaves nothing on disk.
        if ((string.Compare(oEntry.GetValue(), StringTable.LookupString(130629612), true) != 0)
            && (string.Compare(oEntry.GetValue(), StringTable.LookupString(130620606), true) != 0)
            && (string.Compare(oEntry.GetValue(), StringTable.LookupString(130640623), true) != 0)
            && (string.Compare(oEntry.GetValue(), StringTable.LookupString(130620576), true) != 0)
            && (string.Compare(oEntry.GetValue(), StringTable.LookupString(130621495), true) != 0))
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644972) + oEntry.GetValue());
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130644643), oEntry.GetValue());
            return;
        }

        // GetTempFileName creates an empty file and returns its path. The paths below that return
        // normally delete it, either in the ReportExporter branch or at the end.
        string sFileName = System.IO.Path.GetTempFileName();

        // bFound is true when the URL equals, ignoring case, the primary name of any feed item
        // listed for the entry's value. Only the first two value branches read it.
        List<ProfileNames> lsProfileNames = ExchangeRegistry.LoadFeedItems(oEntry.GetValue());
        bool bFound = false;
        foreach (ProfileNames item in lsProfileNames)
        {
            if (string.Compare(strUrl, item.GetPrimaryName(), true) == 0)
            {
                bFound = true;
                break;
            }
        }

        // For the first two values, a URL that matches a feed item uses WriteRecordsFile or
        // WriteFetchedRecords; a URL that matches none uses WriteRecordsReport or
        // WriteRecordsToFile. All four calls need the category to equal the same table string.
        // Otherwise nothing is written, and the empty temp file still goes on to the scope step.
        if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130629612), true) == 0)
        {
            if (bFound == true)
            {
                if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
                {
                    RateFeedLoader oRateFeedLoader = new RateFeedLoader(oParent);
                    oRateFeedLoader.WriteRecordsFile(strUrl, start, end, sFileName);
                }
            }
            else if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
            {
                RateFeedLoader oRateFeedLoader = new RateFeedLoader(oParent);
                oRateFeedLoader.WriteRecordsReport(strUrl, start, end, sFileName);
            }
        }
        else if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130620606), true) == 0)
        {
            if (bFound == true)
            {
                if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
                {
                    DailyRecordImporter oDailyRecordImporter = new DailyRecordImporter(oParent);
                    oDailyRecordImporter.WriteFetchedRecords(strUrl, start, end, sFileName);
                }
            }
            else if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
            {
                DailyRecordImporter oDailyRecordImporter = new DailyRecordImporter(oParent);
                oDailyRecordImporter.WriteRecordsToFile(strUrl, start, end, sFileName);
            }
        }
        else
        {
            if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130640623), true) == 0)
            {
                // This exporter takes the URL as a one-element list and no file, so the temp file
                // is deleted first, and the return skips the scope step.
                File.Delete(sFileName);
                ReportExporter oReportExporter = new ReportExporter(oParent);
                oReportExporter.Export(EODSymbol, start, new List<string>(new string[] { strUrl }), oEntry);
                return;
            }

            if ((string.Compare(oEntry.GetValue(), StringTable.LookupString(130620576), true) == 0)
                || (string.Compare(oEntry.GetValue(), StringTable.LookupString(130621495), true) == 0))
            {
                // The empty temp file is removed, and the same path is then given to
                // ExportRecordsToFile. Unlike the ReportExporter branch, control goes on to the
                // scope step and the final delete.
                File.Delete(sFileName);
                RecordExporter oRecordExporter = new RecordExporter(oParent);
                oRecordExporter.ExportRecordsToFile(strUrl, start, sFileName, oEntry);
            }
        }

        // The scope picks what reads the temp file: a script run, ZenranixWriter2, or a CSV
        // conversion. Any other scope leaves the file unused before it is deleted.
        if (string.Compare(oEntry.GetScope(), StringTable.LookupString(130624841), true) == 0)
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644866));
            ProcessLauncher.RunScriptFile(EODSymbol, sFileName, ExportMode.Script);
        }
        else if (string.Compare(oEntry.GetScope(), StringTable.LookupString(130621623), true) == 0)
        {
            ZenranixWriter2 oWriter = new ZenranixWriter2(EODSymbol);
            oWriter.ImportCsvFile(sFileName);
            oWriter.Dispose();
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644902));
        }
        else if (string.Compare(oEntry.GetScope(), StringTable.LookupString(130621863), true) == 0)
        {
            // ToUpper cannot meet a null here, because the key is the entry's value, which was
            // checked non-empty above.
            ExportWriter.ConvertCsvFile(EODSymbol, strLordaTiaKey.ToUpper(), sFileName);
        }

        // File.Delete does not throw for a missing file, so this also runs without error after the
        // RecordExporter branch has already removed it.
        File.Delete(sFileName);
    }

    /// <summary>
    /// Unlike the two history methods, this one looks the entry up in ConfigStore by the key. It
    /// refuses weekends and hours before 9 in the exchange's server time. Otherwise it writes a
    /// report or exports a file stamped with that server time, chosen by value and category.
    /// </summary>
    private void GetCurrent(string strLordaTiaKey, IWatchlistHost oParent)
    {
        oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Begin: GetCurrent");

        Logger.WriteMessage(LogLevel.Info, "Please Wait downloading server time");

        ConfigEntry2 oEntry = ConfigStore.FindEntry(strLordaTiaKey);
        // A key with no stored entry, or an entry with an empty value, is logged but not echoed to
        // the host console.
        if ((oEntry == null) || (string.IsNullOrEmpty(oEntry.GetValue())))
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130644226), strLordaTiaKey);
            return;
        }

        MarketSessionFilter oFilter = SettingsCache.GetExchangeFilter(oEntry.GetValue());
        // The local time is converted through the filter that SettingsCache holds for the entry's
        // value. Example: Monday 08:59 server time fails the hour test and Monday 09:00 passes.
        // There is no closing-hour test, so any weekday hour from 9 to 23 is accepted.
        DateTime dtServer = oFilter.ToServerTime(DateTime.Now);
        if ((dtServer.DayOfWeek == DayOfWeek.Saturday) || (dtServer.DayOfWeek == DayOfWeek.Sunday) || (dtServer.Hour < 9))
        {
            oParent.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130644756));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130644756));
            return;
        }

        // An unknown value logs a warning. A known value with a non-matching category returns with
        // no message.
        if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130629612), true) == 0)
        {
            if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
            {
                ReportWriter oReportWriter = new ReportWriter(oParent);
                oReportWriter.WriteReport(strLordaTiaKey, dtServer);
                return;
            }
        }
        else if (string.Compare(oEntry.GetValue(), StringTable.LookupString(130620606), true) == 0)
        {
            if (string.Compare(oEntry.GetCategory(), StringTable.LookupString(130629295), true) == 0)
            {
                LogExporter oLogExporter = new LogExporter(oParent);
                oLogExporter.ExportFile(strLordaTiaKey, dtServer);
                return;
            }
        }
        else
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130644643), oEntry.GetValue());
        }
    }

    /// <summary>
    /// Steps back one day at a time from now, skipping weekends, and loads each weekday's rates. It
    /// stops at the first day with more than 100 records or when the seven-day window runs out, and
    /// returns the last list loaded. Example: run on a Wednesday, it tries Wednesday, Tuesday and
    /// Monday, skips Sunday and Saturday, then tries Friday and Thursday.
    /// </summary>
    private List<DataRecord> GetNSESymbols()
    {
        List<DataRecord> lSymbols = null;
        // The loader is given this handler, not a host, as its parent; this class's
        // HandleFeedCommand has no case for ConsoleLog.
        RateFeedLoader objRateFeedLoader = new RateFeedLoader(this);

        DateTime dt = DateTime.Now;
        // DateTime.Now is read again at each test, so the loop covers now through now minus six
        // days. Any seven consecutive days contain exactly five weekdays, so at most five loads
        // run.
        while (dt > DateTime.Now.AddDays(-7))
        {
            if ((dt.DayOfWeek == DayOfWeek.Saturday) || (dt.DayOfWeek == DayOfWeek.Sunday))
            {
                dt = dt.AddDays(-1);  // 24hr period
                continue;
            }

            lSymbols = objRateFeedLoader.LoadDayRates(dt);
            // A day with 100 or fewer records does not end the search; the loop moves one more day
            // back.
            if (lSymbols.Count > 100)
            {
                break;
            }

            dt = dt.AddDays(-1);  // 24hr period
        }

        return lSymbols;
    }
}
