/*
 * Two settings panels and a static parsing helper live here. Each panel passes UI-internal feed
 * commands through HandleFeedCommand to HandleInternalAction, which applies or validates settings;
 * a changed flag ties OnSettingChanged to ApplySettings. ScheduleParser turns instrument
 * identifiers with embedded dates into a formatted date plus a symbol through out parameters. It
 * also fetches bar history by HTTP POST, trying a second endpoint when the first returns nothing,
 * and splits the reply into HistoryRecord objects. FindMonthlyThursdays finds the last Thursday of
 * each month, then applies override dates or shifts holiday dates.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

#region SettingsPanel
/// <summary>
/// Panel whose designer setup sets only scaling, name and size; its working state is the changed
/// flag and the host reference.
/// </summary>
internal sealed class SettingsPanel : FormBase
{
    /// <summary>
    /// Receives the HandleChangeEvent notification that OnSettingChanged sends whenever a setting
    /// changes.
    /// </summary>
    private IWatchlistHost host;
    /// <summary>
    /// Set by OnSettingChanged and cleared by ApplySettings, so it is true only between a change
    /// and the next apply.
    /// </summary>
    private bool changed;
    private System.ComponentModel.IContainer components;

    internal SettingsPanel(IWatchlistHost watchlistHost)
    {
        // The host is stored before InitializeComponent runs, so any change event raised during
        // setup already has a target.
        this.host = watchlistHost;
        this.InitializeComponent();
        this.InitializeSettings();
        // Reset last so that change events raised while InitializeComponent and InitializeSettings
        // load values do not leave the panel marked as changed.
        this.changed = false;
    }

	/// <summary>
	/// Logs the event kind at Debug level on entry and on exit. Only UIInternal is dispatched, with
	/// obj2 passed on; every other kind returns null, and obj1 is ignored.
	/// </summary>
	public override object HandleFeedCommand(EventKind kind, int num, object obj1, object obj2)
	{
		object retVal = null;
		string text = StringTable.LookupString(130575689);
		object[] args = new object[] { kind };
		Logger.WriteMessage(LogLevel.Debug, text, args);
		switch (kind)
		{
			case EventKind.UIInternal:
				retVal = this.HandleInternalAction(num, obj2);
				break;
		}
		string str2 = StringTable.LookupString(130575632);
		object[] objArray2 = new object[] { kind };
		Logger.WriteMessage(LogLevel.Debug, str2, objArray2);
		return retVal;
	}

    /// <summary>
    /// num is read as an ActionKind. Init and OpenCodeDialog both apply settings and HasCheckImg
    /// answers true, all three returning a boxed bool. WriteBytes returns the validation result;
    /// any other value returns null.
    /// </summary>
    private object HandleInternalAction(int num, object obj)
    {
        object retVal = null;
        ActionKind action;
        
            action = (ActionKind)num;
           
        
        switch (action)
        {
            case ActionKind.Init:
                retVal = this.ApplySettings();
                break;
            case ActionKind.HasCheckImg:
                retVal = true;
                break;
            case ActionKind.OpenCodeDialog:
                retVal = this.ApplySettings();
                break;
            case ActionKind.WriteBytes:
                retVal = this.ValidateSettings();
                break;
        }
        return retVal;
    }

    private void InitializeSettings() { }
 
    /// <summary>
    /// Validation fails only when the error text is non-empty. In that case the text is shown in a
    /// modal OK box owned by this panel, and false is returned.
    /// </summary>
    private bool ValidateSettings() {
        bool passed = true;
        string errors = string.Empty;
        
        if (errors.Length > 0) {
            passed = false;
            System.Windows.Forms.MessageBox.Show(this, errors, StringTable.LookupString(130554364), MessageBoxButtons.OK);
        }
        
        return passed;
    }

    /// <summary>
    /// Clears the changed flag and reports success; the return value is true whether or not
    /// anything had changed.
    /// </summary>
    private bool ApplySettings()
    {
        if (this.changed)
        {
            this.changed = false;
        }
        return true;
    }

    /// <summary>
    /// Marks the panel as changed, then tells the host with HandleChangeEvent, passing this panel
    /// as obj1 and the control that raised the event as obj2.
    /// </summary>
    private void OnSettingChanged(object sender, EventArgs e)
    {
        this.changed = true;
        this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.HandleChangeEvent, this, sender);
    }

    /// <summary>
    /// Standard dispose pattern: the components container is disposed only on an explicit dispose
    /// and when it exists, before the base form releases its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// SuspendLayout and ResumeLayout(false) batch the property changes into one layout pass. The
    /// 6x13 dimensions are the font-based scaling baseline.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // SettingsPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = StringTable.LookupString(130575674);
        this.Size = new System.Drawing.Size(406, 266);
        this.ResumeLayout(false);

    }
}
#endregion

#region ScheduleParser
/// <summary>
/// 字符串相关处理函数集
/// </summary>
internal sealed class ScheduleParser
{
	/// <summary>
	/// Matched case-insensitively against the symbol in ParseRecordList; a match selects the
	/// alternate request template when a series is given.
	/// </summary>
	private static string[] specialSymbols = new string[]
	{
		StringTable.LookupString(130654268),
		StringTable.LookupString(130656049),
		StringTable.LookupString(130656037),
		StringTable.LookupString(130656043),
		StringTable.LookupString(130645962)
	};

    /// <summary>
    /// Stays null until EnsureReplacementTable first runs; ParseRecordList reads it only after that
    /// call.
    /// </summary>
    private static Hashtable replacementTable = null;

    /// <summary>
    /// Builds the table once; any later call returns at the null check. Hashtable.Add throws on a
    /// duplicate key, so every key added here must be distinct.
    /// </summary>
    internal static void EnsureReplacementTable()
    {
        if (replacementTable != null)
        {
            return;
        }

        replacementTable = new Hashtable();
        replacementTable.Add(StringTable.LookupString(130654219), StringTable.LookupString(130660570));
        replacementTable.Add(StringTable.LookupString(130656049), StringTable.LookupString(130660598));
        replacementTable.Add(StringTable.LookupString(130660581), StringTable.LookupString(130660587));
        replacementTable.Add(StringTable.LookupString(130660480), StringTable.LookupString(130660533));
        replacementTable.Add(StringTable.LookupString(130654687), StringTable.LookupString(130654252));
        replacementTable.Add(StringTable.LookupString(130660513), StringTable.LookupString(130660436));
        replacementTable.Add(StringTable.LookupString(130660423), StringTable.LookupString(130660426));
    }

    /// <summary>
    /// Tries several layouts in turn and stops at the first one that yields a date. The result is
    /// the date template filled with day, month and year, with the leading token in symbol; it
    /// returns null when nothing matches. Later layouts run on text, which an earlier branch may
    /// have already cut down to its first token.
    /// </summary>
    internal static string ParseDateToken(string text, out string symbol)
    {
        symbol = null;
        string[] parts = null;
        parts = text.Split(new char[] { ' ' });
        string date = null;
        // Space form with four tokens, e.g. "ABC 25 JAN YYYY" gives day "25", year "YYYY", symbol
        // "ABC", and month from MonthConverter. It is accepted only if that month is between 1 and
        // 12.
        if (parts.Length == 4)
        {
            // text is cut to the first token before the month check, so an out-of-range month
            // leaves the fallbacks below to work on "ABC" alone.
            text = parts[0];
            string day = parts[1];
            string monthName = parts[2];
            string year = parts[3];
            int month = MonthConverter.ParseMonthAbbreviation(monthName);
            if (month >= 1 && month <= 12)
            {
                date = string.Format(StringTable.LookupString(130660452), day, month, year);
                symbol = text;
            }
        }
        else if (parts.Length == 2)
        {
            // Two space tokens with a dashed date, e.g. "ABC 25-JAN-YYYY". Unlike the four-token
            // form, the month is not range-checked here.
            string[] dateParts = parts[1].Split(new char[] { '-' });
            if (dateParts.Length == 3)
            {
                text = parts[0];
                string day = dateParts[0];
                string monthName = dateParts[1];
                string year = dateParts[2];
                int month = MonthConverter.ParseMonthAbbreviation(monthName);
                date = string.Format(StringTable.LookupString(130660452), day, month, year);
                symbol = text;
            }
        }
        // Dash-based fallbacks run only when no space form produced a date.
        if (string.IsNullOrEmpty(date))
        {
            // Four dash tokens, e.g. "ABC-25-JAN-YYYY", split the same way as the space form,
            // again without a month range check.
            parts = text.Split(new char[] { '-' });
            if (parts.Length == 4)
            {
                text = parts[0];
                string day = parts[1];
                string monthName = parts[2];
                string year = parts[3];
                int month = MonthConverter.ParseMonthAbbreviation(monthName);
                date = string.Format(StringTable.LookupString(130660452), day, month, year);
                symbol = text;
            }
            else if (parts.Length == 2)
            {
                // Two dash tokens where the tail packs day, month and year together, e.g.
                // "ABC-25JANYYYY": the tail "25JANYYYY" (9 chars) gives year = last 4, month = the
                // 3 chars before it, day = everything before that. A tail too short for these
                // Substring calls throws, and the empty catch leaves date null.
                try
                {
                    string tail = parts[1];
                    string yearText = tail.Substring(tail.Length - 4);
                    int yearValue = 0;
                    int.TryParse(yearText, out yearValue);
                    // The tail form is accepted only for the current or the next year by the local
                    // clock, so the same input can parse differently from one year to the next.
                    if (yearValue == DateTime.Now.Year || yearValue == (DateTime.Now.Year + 1))
                    {
                        string monthName = tail.Substring(tail.Length - 7, 3);
                        int month = MonthConverter.ParseMonthAbbreviation(monthName);
                        string day = tail.Substring(0, tail.Length - 7);
                        text = parts[0];
                        date = string.Format(StringTable.LookupString(130660452), day, month, yearText);
                        symbol = text;
                    }
                }
                catch
                {
                }
            }
            // Last resort for undelimited text such as "ABC25JANYYYY" ending in the current or
            // next year. It takes the last 9 characters as DDMONYYYY, so symbol becomes "ABC".
            // Both day and month must come out positive; text shorter than 9 characters throws
            // inside the try and yields null.
            if (string.IsNullOrEmpty(date))
            {
                string thisYear = DateTime.Now.Year.ToString();
                string nextYear = ((DateTime.Now.AddYears(1)).Year).ToString();
                if (text.EndsWith(thisYear) || text.EndsWith(nextYear))
                {
                    try
                    {
                        string yearText = text.Substring(text.Length - 4, 4);
                        string dayText = text.Substring(text.Length - 9, 2);
                        string monthName = text.Substring(text.Length - 7, 3);
                        int day = 0;
                        int.TryParse(dayText, out day);
                        int month = MonthConverter.ParseMonthAbbreviation(monthName);
                        if (day > 0 && month > 0)
                        {
                            symbol = text.Substring(0, text.Length - 9);
                            date = string.Format(StringTable.LookupString(130660452), day, month, yearText);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        return date;
    }

    /// <summary>
    /// Parses option identifiers. Besides the date, symbol gets the whole-number strike and a
    /// mapped option-type code appended. The first layout splits on both spaces and dashes;
    /// anything else falls through to a three-part dash layout.
    /// </summary>
    internal static string ParseCompactDate(string text, out string symbol)
    {
        symbol = null;
        string optionType = null;
        string strike = null;
        string[] parts = null;
        parts = text.Split(new char[] { ' ', '-' });
        string date = null;
        // Six tokens "SYM DD MON YYYY TYPE STRIKE". The strike is cut at its first dot, so
        // "150.00" becomes "150"; a leading dot (index 0) is kept.
        if (parts.Length == 6)
        {
            text = parts[0];
            string day = parts[1];
            string monthName = parts[2];
            string year = parts[3];
            optionType = parts[4];
            strike = parts[5];
            int month = MonthConverter.ParseMonthAbbreviation(monthName);
            date = string.Format(StringTable.LookupString(130660452), day, month, year);
            symbol = text;
            int dot = strike.IndexOf('.');
            if (dot > 0)
            {
                strike = strike.Substring(0, dot);
            }
            // The two known type codes are matched case-insensitively and mapped to their
            // replacements. Any other type nulls the date, yet symbol still receives the strike
            // and the raw type.
            if (string.Compare(optionType, StringTable.LookupString(130643091), true) == 0)
            {
                optionType = StringTable.LookupString(130660377);
            }
            else if (string.Compare(optionType, StringTable.LookupString(130643098), true) == 0)
            {
                optionType = StringTable.LookupString(130660353);
            }
            else
            {
                date = null;
            }
            symbol += strike + optionType;
        }
        else
        {
            // Uppercasing before the split makes the case-sensitive type comparisons below
            // effectively match uppercase input. The expected shape is "SYMDDMONYYYY-STRIKE-TYPE".
            text = text.ToUpper();
            text = text.Trim();
            parts = text.Split(new char[] { '-' });
            if (parts != null && parts.Length == 3)
            {
                bool knownType = true;
                if (parts[2] == StringTable.LookupString(130643098))
                {
                    optionType = StringTable.LookupString(130660353);
                }
                else if (parts[2] == StringTable.LookupString(130643091))
                {
                    optionType = StringTable.LookupString(130660377);
                }
                else
                {
                    knownType = false;
                }
                // Unlike the six-token form, an unknown type leaves both date and symbol null.
                if (knownType)
                {
                    strike = parts[1];
                    int dot = strike.IndexOf('.');
                    if (dot > 0)
                    {
                        strike = strike.Substring(0, dot);
                    }
                    // At least 12 characters means a symbol of at least three characters before
                    // the trailing 9-character DDMONYYYY. For example, "ABC25JANYYYY" gives symbol
                    // "ABC", day "25", month from "JAN" and year "YYYY".
                    if (!string.IsNullOrEmpty(parts[0]) && parts[0].Length >= 12)
                    {
                        symbol = parts[0].Substring(0, parts[0].Length - 9);
                        string day = parts[0].Substring(parts[0].Length - 9, 2);
                        string monthName = parts[0].Substring(parts[0].Length - 7, 3);
                        string year = parts[0].Substring(parts[0].Length - 4, 4);
                        int month = MonthConverter.ParseMonthAbbreviation(monthName);
                        date = string.Format(StringTable.LookupString(130660452), day, month, year);
                        symbol += strike + optionType;
                    }
                }
            }
        }
        return date;
    }

    /// <summary>
    /// Builds a POST body from a string-table template and sends it, trying the second endpoint if
    /// the first returns null or empty. The reply is parsed into records. Without a series, the
    /// symbol is translated through the replacement table; with one, the template depends on
    /// whether the symbol is special. The method returns null rather than an empty list when no row
    /// parses.
    /// </summary>
    internal static List<HistoryRecord> ParseRecordList(string series, string symbol)
    {
        string dateStr = StringTable.LookupString(130660361);
        List<HistoryRecord> records = null;
        if (string.IsNullOrEmpty(series))
        {
            // symbol must be non-null here; ToUpper on null would throw.
            string key = symbol.ToUpper().Trim();
            EnsureReplacementTable();
            // The Hashtable indexer returns null for a missing key, so unknown symbols simply keep
            // their uppercased form.
            if (replacementTable[key] != null)
            {
                string replacement = replacementTable[key] as string;
                if (!string.IsNullOrEmpty(replacement))
                {
                    // Its output is then rewritten again by the first substitution below, so the
                    // two steps must keep this order.
                    key = replacement.Replace(StringTable.LookupString(130638751), StringTable.LookupString(130638743));
                    dateStr = StringTable.LookupString(130660765);
                }
            }
            // Restores the default template if a lookup produced null, so the Replace calls below
            // never run on null.
            if (dateStr == null)
            {
                dateStr = StringTable.LookupString(130660361);
            }
            // The same two substitutions run in the series branch, so both request forms encode
            // the symbol the same way.
            key = key.Replace(StringTable.LookupString(130638743), StringTable.LookupString(130639377));
            key = key.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
            dateStr = dateStr.Replace(StringTable.LookupString(130631435), key);
        }
        else
        {
            bool isSpecial = false;
            foreach (string special in specialSymbols)
            {
                if (string.Compare(symbol, special, true) == 0)
                {
                    isSpecial = true;
                    break;
                }
            }
            if (isSpecial)
            {
                dateStr = StringTable.LookupString(130660705);
            }
            else
            {
                dateStr = StringTable.LookupString(130661017);
            }
            dateStr = dateStr.Replace(StringTable.LookupString(130660913), series);
            symbol = symbol.Replace(StringTable.LookupString(130638743), StringTable.LookupString(130639377));
            symbol = symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
            dateStr = dateStr.Replace(StringTable.LookupString(130631435), symbol);
        }
        // Uses the second endpoint only when the first returns null or an empty string.
        string response = WebSession2.SendPost(StringTable.LookupString(130660910), dateStr, StringTable.LookupString(130661268));
        if (string.IsNullOrEmpty(response))
        {
            response = WebSession2.SendPost(StringTable.LookupString(130661241), dateStr, StringTable.LookupString(130661158));
        }
        if (!string.IsNullOrEmpty(response))
        {
            string[] rows = null;
            // Rows are split on '~' with empty entries dropped, and row 0 is skipped as a header.
            // Each data row must have exactly seven '|' fields with a "DD-MM-YYYY HH:MM" stamp
            // first. For example, "05-03-YYYY 09:15|..." gives day 5, month 3, hour 9, minute 15.
            rows = response.Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries);
            // Declared outside the loop, but each TryParse overwrites them before use, so no value
            // carries over from a rejected row.
            float open = 0f;
            float high = 0f;
            float low = 0f;
            float close = 0f;
            float volume = 0f;
            for (int i = 0; i < rows.Length; i++)
            {
                string row = rows[i];
                if (i == 0)
                {
                    continue;
                }
                string[] fields = row.Split(new char[] { '|' });
                // Every malformed piece below logs the offending text at Debug level and skips
                // just that row, so one bad row does not end the parse.
                if (fields.Length != 7)
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130635971), new object[] { row });
                    continue;
                }
                string stamp = fields[0];
                string openText = fields[1];
                string highText = fields[2];
                string lowText = fields[3];
                string closeText = fields[4];
                string volumeText = fields[5];
                fields = stamp.Split(new char[] { ' ' });
                if (fields.Length != 2)
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130655813), new object[] { stamp });
                    continue;
                }
                string datePart = fields[0];
                string timePart = fields[1];
                fields = datePart.Split(new char[] { '-' });
                if (fields.Length != 3)
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130655841), new object[] { datePart });
                    continue;
                }
                string dayText = fields[0];
                string monthText = fields[1];
                string yearText = fields[2];
                int day = 0;
                int month = 0;
                int year = 0;
                if (!int.TryParse(dayText, out day))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130655745), new object[] { dayText });
                    continue;
                }
                if (!int.TryParse(monthText, out month))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130655779), new object[] { monthText });
                    continue;
                }
                if (!int.TryParse(yearText, out year))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656195), new object[] { yearText });
                    continue;
                }
                fields = timePart.Split(new char[] { ':' });
                if (fields.Length != 2)
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656226), new object[] { timePart });
                    continue;
                }
                string hourText = fields[0];
                string minuteText = fields[1];
                int hour = 0;
                int minute = 0;
                if (!int.TryParse(hourText, out hour))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130655779), new object[] { hourText });
                    continue;
                }
                if (!int.TryParse(minuteText, out minute))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656195), new object[] { minuteText });
                    continue;
                }
                // float.TryParse uses the current culture, so the decimal separator in the reply
                // must match the machine's settings.
                if (!float.TryParse(openText, out open))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656130), new object[] { openText });
                    continue;
                }
                if (!float.TryParse(highText, out high))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656130), new object[] { highText });
                    continue;
                }
                if (!float.TryParse(lowText, out low))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656130), new object[] { lowText });
                    continue;
                }
                if (!float.TryParse(closeText, out close))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656130), new object[] { closeText });
                    continue;
                }
                if (!float.TryParse(volumeText, out volume))
                {
                    Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130656130), new object[] { volumeText });
                    continue;
                }
                // Name takes the symbol, which in the series branch is the already-substituted
                // form. Symbol is a fixed string-table value, and seconds and milliseconds are
                // always zero.
                HistoryRecord record = new HistoryRecord();
                record.SetName(symbol);
                record.SetSymbol(StringTable.LookupString(130629612));
                record.SetOpen(open);
                record.SetHigh(high);
                record.SetLow(low);
                record.SetClose(close);
                record.SetVolume(volume);
                record.SetYear((ushort)year);
                record.SetMonth((byte)month);
                record.SetDay((byte)day);
                record.SetHour((byte)hour);
                record.SetMinute((byte)minute);
                record.SetSecond((byte)0);
                record.SetMillisecond((ushort)0);
                // The list is created on the first good row only, which is why callers can receive
                // null.
                if (records == null)
                {
                    records = new List<HistoryRecord>();
                }
                records.Add(record);
            }
        }
        return records;
    }
  
	/// <summary>
	/// Returns twelve dates indexed by calendar month (January at 0), not counted from start.
	/// </summary>
	internal static DateTime[] FindMonthlyThursdays(DateTime start)
	{
		DateTime[] dates = new DateTime[12];
		// The scan runs from start up to the first day of the same month a year later, so every
		// month after the start month is covered in full. If start is past its own month's last
		// Thursday, that month's slot stays DateTime.MinValue.
		for (DateTime day = start; day < start.AddDays(1 - start.Day).AddMonths(12); day = day.AddDays(1.0))
		{
			if (day.DayOfWeek == DayOfWeek.Thursday)
			{
				// Slots start as DateTime.MinValue, so each later Thursday in a month replaces the
				// earlier one, and the slot ends on that month's last Thursday.
				if (day > dates[day.Month - 1])
				{
					dates[day.Month - 1] = day;
				}
			}
		}
		// Holidays are loaded under the same string-table key that ParseRecordList writes into
		// HistoryRecord symbols.
		List<DateLabel> holidays = ExchangeRegistry.LoadDatedValues(StringTable.LookupString(130629612));
		for (int i = 0; i < 12; i++)
		{
			bool isHoliday = false;
			DateTime date = dates[i];
			DateTime adjusted;
			// An override date wins outright, and the holiday check is skipped for that month.
			// MinValue slots are also offered to the override lookup.
			if (IntegrityChecker.TryGetOverrideDate(date, out adjusted))
			{
				dates[i] = adjusted;
			}
			else
			{
				// Compares year, month and day only, so any time component on either side is
				// ignored.
				foreach (DateLabel holiday in holidays)
				{
					if (date.Year == holiday.Stamp().Year)
					{
						if (date.Month == holiday.Stamp().Month)
						{
							if (date.Day == holiday.Stamp().Day)
							{
								isHoliday = true;
								break;
							}
						}
					}
				}
				// A holiday moves to the next day if that stays in the month; otherwise it moves
				// one day earlier. A holiday on the 25th becomes the 26th, while one on the 30th
				// of a 30-day month becomes the 29th.
				if (isHoliday)
				{
					int month = date.Month;
					date = date.AddDays(1.0);
					if (date.Month != month)
					{
						date = date.AddDays(-1.0);
						date = date.AddDays(-1.0);
					}
					dates[i] = date;
				}
			}
		}
		return dates;
	}

}
#endregion

#region ReportPanel
/// <summary>
/// Mirrors SettingsPanel in structure and behaviour, except that it writes no debug log for feed
/// commands.
/// </summary>
internal sealed class ReportPanel : FormBase
{
    private System.ComponentModel.IContainer components;
    private IWatchlistHost host;
    private bool changed;

    internal ReportPanel(IWatchlistHost watchlistHost)
    {
        this.host = watchlistHost;
        this.InitializeComponent();
        this.InitializeSettings();
        this.changed = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // ReportPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = StringTable.LookupString(130575674);
        this.Size = new System.Drawing.Size(406, 266);
        this.ResumeLayout(false);

    }

	/// <summary>
	/// Only UIInternal is dispatched, with obj2 passed on; all other kinds return null and nothing
	/// is logged.
	/// </summary>
	public override object HandleFeedCommand(EventKind kind, int num, object obj1, object obj2)
	{
		object retVal = null;
		EventKind current = kind;
		if (current == EventKind.UIInternal)
		{
			retVal = this.HandleInternalAction(num, obj2);
		}
		return retVal;
	}

    /// <summary>
    /// Same mapping as in SettingsPanel: Init and OpenCodeDialog apply, HasCheckImg answers true,
    /// WriteBytes validates, and any other value returns null.
    /// </summary>
    private object HandleInternalAction(int num, object obj)
    {
        object retVal = null;
		ActionKind requested = (ActionKind)num;
		ActionKind action = requested;
		switch (action)
		{
			case ActionKind.Init:
                retVal = this.ApplySettings();
				break;
			case ActionKind.HasCheckImg:
                retVal = true;
				break;
			case ActionKind.OpenCodeDialog:
                retVal = this.ApplySettings();
				break;
			case ActionKind.WriteBytes:
                retVal = this.ValidateSettings();
				break;
		}
        return retVal;
    }

    private void InitializeSettings()
    {

    }
 
    /// <summary>
    /// Fails only on non-empty error text, which is shown in a modal OK box owned by this panel.
    /// </summary>
    private bool ValidateSettings()
    {
        bool passed = true;
        string errors = string.Empty;
        
        if (errors.Length > 0)
        {
            passed = false;
            System.Windows.Forms.MessageBox.Show(this, errors, StringTable.LookupString(130554364), MessageBoxButtons.OK);
        }

        return passed;
    }
    
    /// <summary>
    /// Clears the changed flag and returns true in every case.
    /// </summary>
    private bool ApplySettings()
    {
        if (this.changed)
        {
            this.changed = false;
        }

        return true;
    }

    /// <summary>
    /// Marks the panel as changed and notifies the host with this panel as obj1 and the source
    /// control as obj2.
    /// </summary>
    private void OnSettingChanged(object sender, EventArgs e)
    {
        this.changed = true;
        this.host.HandleFeedCommand(EventKind.UIInternal, (int)ActionKind.HandleChangeEvent, this, sender);
    }
}
#endregion
