/*
 * Polls a quote service on a timer for two lists: the current profile's saved watchlist entries
 * and a set of world indices loaded from XML storage. Timer events advance two tick counters; when
 * one reaches its limit, UpdateWatchlist or UpdateIndices downloads a response into a temp file
 * through a session from LoginService, parses it into the TrackRecords of a TickMessage and sends
 * that message to the main form through EventRouter. Response lines are matched to records by
 * position, so the record order, the symbol order in the request URL and the order of
 * watchlistCodes must stay the same. The watchlist state is shared across concurrent timer calls,
 * with a lock on this object guarding pendingUpdates and the rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;

internal sealed class WatchlistUpdater : DataProviderBase, IDisposable
{
	/// <summary>
	/// Built from its own template with the same symbol list as watchlistRequestUrl, whenever
	/// RebuildWatchlist rebuilds.
	/// </summary>
	private string detailRequestUrl;

	/// <summary>
	/// URL that UpdateWatchlist downloads; it is replaced only when RebuildWatchlist detects a
	/// change.
	/// </summary>
	private string watchlistRequestUrl;

	/// <summary>
	/// Null means BuildIndexRequest must run before the next index download; Initialize resets it
	/// to null.
	/// </summary>
	private string indexRequestUrl;

	/// <summary>
	/// Null when there are no entries, which makes UpdateWatchlist skip the download.
	/// </summary>
	private TickMessage watchlistMessage = null;

	private TickMessage indexMessage = null;

	/// <summary>
	/// Maps each entry group to a boxed bool holding the open state last seen. A group missing from
	/// the map, or one whose state flips, forces a rebuild.
	/// </summary>
	private Hashtable marketOpenStates = new Hashtable();

	/// <summary>
	/// Holds at most 300 items, trimmed by LoadEntries.
	/// </summary>
	private List<ItemKey> entries = null;

	/// <summary>
	/// Parallel to the items of watchlistMessage. ParseWatchlistFile reads it by line index to
	/// check that a response line belongs to the expected code.
	/// </summary>
	private List<string> watchlistCodes = new List<string>();

	/// <summary>
	/// Minute of the clock at the last rebuild; -1 forces the next update to rebuild.
	/// </summary>
	private int lastRebuildMinute = -1;

	/// <summary>
	/// Number of UpdateWatchlist calls in progress, changed only under the lock on this object.
	/// </summary>
	private int pendingUpdates = 0;

	private bool entriesChanged = false;

	/// <summary>
	/// Timer ticks between watchlist downloads.
	/// </summary>
	private int refreshInterval;

	private string profileName;

	private bool includeClosedMarkets = false;

	/// <summary>
	/// Records that the closed-market setting has already forced one rebuild since the last
	/// Initialize.
	/// </summary>
	private bool includeClosedApplied = false;

	/// <summary>
	/// Number of timer ticks currently inside UpdateWatchlist; a tick that finds more than 2 does
	/// nothing but count.
	/// </summary>
	private int activeTicks = 0;

	private int indexTicks = 0;

	/// <summary>
	/// Ticks between index downloads.
	/// </summary>
	private int indexRefreshTicks = 3600;

	/// <summary>
	/// Starts high, so the first timer tick downloads unless refreshInterval is above 1000.
	/// </summary>
	private int watchlistTicks = 1000;

	/// <summary>
	/// Chooses between two-field response lines and nine-field lines that carry a date and time.
	/// </summary>
	private bool useShortFormat = false;

	/// <summary>
	/// Cap on watchlist symbols while settings.GetEnabled() is false.
	/// </summary>
	private int maxUnregisteredSymbols = 1;
	/// <summary>
	/// Loads settings, the profile and its entries so the first timer tick has a list to work on.
	/// </summary>
	internal WatchlistUpdater()
	{
		this.Initialize();
	}
	/// <summary>
	/// Dispatches feed events. A Refresh sets both counters far above their limits, so the next
	/// Timer event downloads both lists. GetWatchlist returns entries only if the main form answers
	/// with QuoteSettings, otherwise null.
	/// </summary>
	public override object HandleFeedCommand(EventKind kind, int index, object sender, object data)
	{
		object result = null;
		switch (kind)
		{
			case EventKind.Timer:
				this.OnTimerTick();
				break;
			case EventKind.ConfigChange:
				this.Initialize();
				break;
			case EventKind.Refresh:
				this.indexTicks = 100000;
				this.watchlistTicks = 10000;
				break;
			case EventKind.GetWatchlist:
			{
				object response = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, null, null);
				QuoteSettings settings = response as QuoteSettings;
				if (settings != null)
				{
					result = this.entries;
				}
				break;
			}
			case EventKind.Dispose:
				this.Dispose();
				break;
		}
		return result;
	}

	/// <summary>
	/// Rereads settings and reloads entries. Clearing includeClosedApplied lets the next rebuild
	/// apply the closed-market setting again.
	/// </summary>
	protected void Initialize()
	{
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130560520), new object[0]);
		this.includeClosedApplied = false;
		this.includeClosedMarkets = AccountProvider.GetFlagB();
		int interval = FeedSettings.GetRefreshInterval();
		if (interval <= 0)
		{
			interval = 60;
		}
		// The timeout must divide the refresh interval evenly or 6 is used: with an interval of
		// 60, a timeout of 10 is kept, while 7 gives 60 % 7 = 4 and falls back to 6.
		this.refreshInterval = FeedSettings.GetTimeoutInterval();
		if (this.refreshInterval <= 0 || interval % this.refreshInterval != 0)
		{
			this.refreshInterval = 6;
		}
		this.profileName = NameStore.GetCurrentName();
		// Without a current profile, the first stored section is taken; if none exists, a default
		// section with one entry is created and made current.
		if (string.IsNullOrEmpty(this.profileName))
		{
			List<string> sections = NameStore.ListSections();
			if (sections.Count > 0)
			{
				this.profileName = sections[0];
				NameStore.SetCurrentName(this.profileName);
			}
			else
			{
				this.profileName = StringTable.LookupString(130663918);
				NameStore.CreateSection(this.profileName);
				NameStore.AddEntry(this.profileName, StringTable.LookupString(130654219), StringTable.LookupString(130629612));
				NameStore.SetCurrentName(this.profileName);
			}
		}
		this.LoadEntries(this.profileName);
		// A null URL makes the next UpdateIndices rebuild the index request.
		this.indexRefreshTicks = 3600;
		this.indexRequestUrl = null;
	}

	/// <summary>
	/// A null or empty result becomes an empty list. Longer lists lose items from the front, so 305
	/// stored entries keep the last 300. Setting entriesChanged and lastRebuildMinute to -1 makes
	/// the next update rebuild.
	/// </summary>
	protected void LoadEntries(string profileName)
	{
		List<ItemKey> list = NameStore.LoadEntries(profileName);
		if (list == null || list.Count == 0)
		{
			list = new List<ItemKey>();
		}
		while (list.Count > 300)
		{
			list.RemoveAt(0);
		}
		this.entries = list;
		this.entriesChanged = true;
		this.lastRebuildMinute = -1;
	}

	/// <summary>
	/// Returns whether the message and URLs were rebuilt. A rebuild happens when entries changed,
	/// when the closed-market setting is first applied, or when any group's open state differs from
	/// the last one seen.
	/// </summary>
	protected bool RebuildWatchlist()
	{
		bool changed = this.entriesChanged;
		string shortTemplate = StringTable.LookupString(130561139);
		string requestTemplate = StringTable.LookupString(130561067);
		string symbolList = null;
		QuoteSettings settings = null;
		// Repeats the main form call with no delay until it returns QuoteSettings, so this method
		// blocks until one is available.
		do
		{
			object response = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
			settings = (response as QuoteSettings);
		}
		while (settings == null);
		settings.GetEnabled();
		if (this.entries == null || this.entries.Count == 0)
		{
			this.watchlistMessage = null;
		}
		else
		{
			if (this.includeClosedMarkets && !this.includeClosedApplied)
			{
				changed = true;
				this.includeClosedApplied = true;
			}
			// Clearing the states makes every group look new, so the loop below marks the message
			// changed.
			if (this.entriesChanged)
			{
				this.marketOpenStates.Clear();
			}
			foreach (ItemKey current in this.entries)
			{
				bool isOpen = false;
				// Only groups with a session filter get a state; other groups stay absent and
				// count as closed when records are built.
				MarketSessionFilter session = SettingsCache.GetExchangeFilter(current.GetGroup());
				if (session != null)
				{
					isOpen = session.IsOpenNow();
					if (this.marketOpenStates[current.GetGroup()] == null)
					{
						changed = true;
						this.marketOpenStates[current.GetGroup()] = isOpen;
					}
					else if (isOpen != (bool)this.marketOpenStates[current.GetGroup()])
					{
						changed = true;
						this.marketOpenStates[current.GetGroup()] = isOpen;
					}
				}
			}
			if (changed)
			{
				// A fresh message and code list are built, so records from the last rebuild never
				// mix with the new ones.
				this.watchlistMessage = new TickMessage();
				this.watchlistMessage.SetItems(new List<TrackRecord>());
				this.watchlistCodes = new List<string>();
				int count = 0;
				foreach (ItemKey entry in this.entries)
				{
					TrackRecord record = new TrackRecord();
					// A group missing from the map yields false through the as/?? pair.
					bool marketOpen = this.marketOpenStates[entry.GetGroup()] as bool? ?? false;
					if (this.includeClosedMarkets || marketOpen)
					{
						record.ShortTitle(entry.GetGroup());
						record.Title(entry.GetCode());
						// The separator goes before each symbol after the first, so the list reads
						// symbol, separator, symbol.
						if (symbolList != null)
						{
							symbolList += StringTable.LookupString(130640332);
						}
						// With the cap at 1 and three open entries, only the first entry gets into
						// the request and the message.
						if (!settings.GetEnabled() && count >= this.maxUnregisteredSymbols)
						{
							break;
						}
						string symbol = entry.GetCode();
						// Excluded symbols get a prefix and skip the group-specific shaping below.
						if (ExclusionFilter.IsExcluded(entry.GetGroup(), symbol))
						{
							symbol = StringTable.LookupString(130661942) + symbol;
						}
						else
						{
							string group = entry.GetGroup();
							if (group != null)
							{
								// For this group a 12-character code keeps its first 9 characters,
								// then gets the suffix unless it already ends with it.
								if (group == StringTable.LookupString(130629612))
								{
									symbol = ((symbol.Length > 9) ? symbol.Substring(0, 9) : symbol);
									if (!symbol.EndsWith(StringTable.LookupString(130631069)))
									{
										symbol += StringTable.LookupString(130631069);
									}
								}
								else if (group == StringTable.LookupString(130620606))
								{
									if (!symbol.EndsWith(StringTable.LookupString(130640982)))
									{
										symbol += StringTable.LookupString(130640982);
									}
								}
								else if (group == StringTable.LookupString(130661950))
								{
									symbol = ((symbol.Length > 9) ? symbol.Substring(0, 9) : symbol);
								}
							}
						}
						// These two replacements apply to every symbol, excluded or not, before it
						// joins the list.
						symbol = symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
						symbol = symbol.Replace(StringTable.LookupString(130638743), StringTable.LookupString(130639377));
						symbolList += symbol;
						// The title, first set to the raw code, becomes the display name mapped
						// from the upper-cased code.
						record.Title(SymbolMap.GetDisplayName(record.Title().ToUpper()));
						this.watchlistMessage.GetItems().Add(record);
						this.watchlistCodes.Add(entry.GetCode());
						count++;
					}
				}
				if (this.useShortFormat)
				{
					// Both templates have the same placeholder, which is replaced by the whole
					// symbol list.
					this.watchlistRequestUrl = shortTemplate.Replace(StringTable.LookupString(130561461), symbolList);
				}
				else
				{
					this.watchlistRequestUrl = requestTemplate.Replace(StringTable.LookupString(130561461), symbolList);
				}
				this.detailRequestUrl = StringTable.LookupString(130561455).Replace(StringTable.LookupString(130561461), symbolList);
			}
		}
		// Cleared even when the list is empty, so an empty list does not force a rebuild on every
		// call.
		this.entriesChanged = false;
		return changed;
	}

	/// <summary>
	/// Builds indexMessage and indexRequestUrl from the stored index list, marking the message as
	/// WorldIndicesLTP. Null entries are skipped but still count toward i.
	/// </summary>
	private void BuildIndexRequest()
	{
		string symbolList = string.Empty;
		string requestTemplate = StringTable.LookupString(130561067);
		List<ProfileNames> indices = XmlEntryStorage.LoadEntries();
		this.indexMessage = new TickMessage();
		this.indexMessage.SetItems(new List<TrackRecord>());
		this.indexMessage.SetSource(TickDataKind.WorldIndicesLTP);
		QuoteSettings settings = null;
		do
		{
			object response = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
			settings = (response as QuoteSettings);
		}
		while (settings == null);
		for (int i = 0; i < indices.Count; i++)
		{
			TrackRecord record = new TrackRecord();
			ProfileNames index = indices[i];
			if (index != null)
			{
				// Without enabled settings, only positions 0 and 1 are used.
				if (!settings.GetEnabled() && i >= 2)
				{
					break;
				}
				if (i != 0)
				{
					symbolList += StringTable.LookupString(130640332);
				}
				// Notes keeps the display name and Title the short name, which also forms the
				// request symbol.
				record.Notes(index.GetDisplayName());
				record.Title(index.GetShortName());
				string symbol = index.GetShortName();
				symbol = symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
				symbolList += symbol;
				this.indexMessage.GetItems().Add(record);
			}
		}
		this.indexRequestUrl = requestTemplate.Replace(StringTable.LookupString(130561461), symbolList);
	}

	/// <summary>
	/// Both counters rise on every tick, even when the tick is skipped, so work is due once the
	/// busy ticks finish.
	/// </summary>
	private void OnTimerTick()
	{
		this.watchlistTicks++;
		this.indexTicks++;
		if (this.activeTicks > 2)
		{
			return;
		}
		if (this.watchlistTicks >= this.refreshInterval)
		{
			this.activeTicks++;
			// On failure the error is logged and rethrown, and watchlistTicks is not reset, so the
			// next tick tries again; activeTicks is always decremented in finally.
			try
			{
				this.UpdateWatchlist();
				this.watchlistTicks = 0;
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130561398), ex);
				throw ex;
			}
			finally
			{
				this.activeTicks--;
			}
		}
		// The index counter is reset before the download, so a failed index update waits a full
		// period.
		if (this.indexTicks >= this.indexRefreshTicks)
		{
			this.indexTicks = 0;
			this.UpdateIndices();
		}
	}

	/// <summary>
	/// Downloads and parses the watchlist, then sends the message to the main form. Nothing happens
	/// until StartupState reports it is available.
	/// </summary>
	protected void UpdateWatchlist()
	{
		IAccountRegistrar registrar = null;
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130561388), new object[]
		{
			this.pendingUpdates
		});
		if (!StartupState.IsAvailable())
		{
			return;
		}
		Monitor.Enter(this);
		try
		{
			this.pendingUpdates++;
		}
		finally
		{
			Monitor.Exit(this);
		}
		try
		{
		DateTime now = DateTime.Now;
		// Rebuilds when the clock's minute field differs from the last rebuild or entries changed.
		// Only the minute field is compared, so calls exactly one hour apart count as the same
		// minute.
		if (now.Minute != this.lastRebuildMinute || this.entriesChanged)
		{
			Monitor.Enter(this);
			try
			{
				// Only a call that finds itself alone rebuilds; concurrent calls reuse the current
				// message.
				if (this.pendingUpdates == 1)
				{
					this.RebuildWatchlist();
					this.lastRebuildMinute = DateTime.Now.Minute;
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		if (this.watchlistMessage != null && this.watchlistMessage.GetItems().Count != 0)
		{
			// Without a session, no download happens this time.
			registrar = LoginService.AcquireSession(false);
			if (registrar != null)
			{
				string tempFile = Path.GetTempFileName();
				try
				{
					// The byte count works as a refresh counter: it rises by 1 after each
					// successful refresh, and the info message is logged only if it grew between
					// this snapshot and the main form call.
					long byteCount = this.watchlistMessage.GetByteCount();
					this.watchlistMessage.SetTimestamp(DateTime.Now);
					registrar.DownloadPage(this.watchlistRequestUrl, StringTable.LookupString(130640935), tempFile, true);
					this.ParseWatchlistFile(tempFile);
					EventRouter.CallMainForm(EventKind.WatchlistRefresh, -1, this, this.watchlistMessage);
					if (byteCount < this.watchlistMessage.GetByteCount())
					{
						Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130561340), new object[0]);
					}
					this.watchlistMessage.SetByteCount(this.watchlistMessage.GetByteCount() + 1L);
				}
				catch (Exception ex)
				{
					Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561743), new object[]
					{
						ex.Message,
						ex.StackTrace
					});
				}
				finally
				{
					try
					{
						if (File.Exists(tempFile))
						{
							File.Delete(tempFile);
						}
					}
					catch (Exception deleteError)
					{
						Logger.LogExceptionWithMessage(StringTable.LookupString(130561770), deleteError);
					}
				}
			}
		}
		}
		finally
		{
			// The decrement happens even when the update fails, so a failure cannot stop every
			// later rebuild.
			Monitor.Enter(this);
			try
			{
				this.pendingUpdates--;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130561690), new object[]
		{
			this.pendingUpdates
		});
	}

	/// <summary>
	/// Parses one response line per record, by position. Every record's alert flag is cleared
	/// first, so only records updated from this file end up flagged. Returns false only when a
	/// price is over 100000; UpdateWatchlist ignores the result.
	/// </summary>
	private bool ParseWatchlistFile(string originalFileName)
	{
		FileStream fileStream = null;
		StreamReader streamReader = null;
		bool result = true;
		foreach (TrackRecord item in this.watchlistMessage.GetItems())
		{
			item.HasAlert(false);
		}
		try
		{
			fileStream = new FileStream(originalFileName, FileMode.Open, FileAccess.Read);
			streamReader = new StreamReader(fileStream);
			string line = null;
			int index = 0;
			// Each skipped line still advances index, keeping lines and records aligned; a line
			// that throws is caught below without advancing it, so the next line is matched to the
			// same record.
			while ((line = streamReader.ReadLine()) != null)
			{
				try
				{
					line = line.Trim();
					Logger.WriteMessage(LogLevel.Info, line, new object[0]);
					string[] fields = line.Split(StringTable.LookupString(130629322).ToCharArray());
					if (this.useShortFormat)
					{
						if (fields == null || fields.Length < 2)
						{
							Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641348), new object[0]);
							index++;
							continue;
						}
					}
					else
					{
						// Full-format lines need 9 fields: a month/day/year date in field 2 and an
						// hour:minute time in field 3 whose last two characters are a suffix.
						if (fields == null || fields.Length < 9)
						{
							Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641348), new object[0]);
							index++;
							continue;
						}
						string dateText = fields[2];
						string timeText = fields[3];
						dateText = dateText.Trim(new char[]
						{
							' ',
							'"'
						});
						timeText = timeText.Trim(new char[]
						{
							' ',
							'"'
						});
						string[] dateParts = dateText.Split(new char[]
						{
							'/'
						});
						if (dateParts.Length != 3)
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561706), new object[]
							{
								dateText
							});
							index++;
							continue;
						}
						int month = 0;
						int day = 0;
						int year = 0;
						if (!int.TryParse(dateParts[0], out month))
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561609), new object[]
							{
								dateText
							});
							index++;
							continue;
						}
						if (!int.TryParse(dateParts[1], out day))
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561647), new object[]
							{
								dateText
							});
							index++;
							continue;
						}
						if (!int.TryParse(dateParts[2], out year))
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561539), new object[]
							{
								dateText
							});
							index++;
							continue;
						}
						string[] timeParts = timeText.Split(new char[]
						{
							':'
						});
						if (timeParts.Length != 2)
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561574), new object[]
							{
								timeText
							});
							index++;
							continue;
						}
						int hour = 0;
						int minute = 0;
						int length = timeParts[1].Length;
						// A time part of "45" plus a two-character suffix gives minute text "45"
						// and the suffix. A part shorter than two characters throws, and the
						// per-line catch logs it.
						string minuteText = timeParts[1].Substring(0, length - 2);
						string suffix = timeParts[1].Substring(length - 2, 2);
						if (!int.TryParse(timeParts[0], out hour))
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561989), new object[]
							{
								timeText
							});
							index++;
							continue;
						}
						if (!int.TryParse(minuteText, out minute))
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130562023), new object[]
							{
								timeText
							});
							index++;
							continue;
						}
						// The first suffix maps hour 12 to 0, the second adds 12 to hours below
						// 12, so 3 becomes 15; any other suffix skips the line.
						if (string.Compare(suffix, StringTable.LookupString(130561926), true) == 0)
						{
							if (hour >= 12)
							{
								hour -= 12;
							}
						}
						else if (string.Compare(suffix, StringTable.LookupString(130649150), true) == 0)
						{
							if (hour < 12)
							{
								hour += 12;
							}
						}
						else
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130562023), new object[]
							{
								timeText
							});
							index++;
							continue;
						}
						DateTime quoteTime = new DateTime(year, month, day, hour, minute, 0);
						// The market's current time is UTC plus 330 minutes. Only the day of the
						// month is compared, so a quote dated on another day skips its line.
						DateTime marketNow = DateTime.UtcNow.AddMinutes(330.0);
						if (quoteTime.Day != marketNow.Day)
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561929), new object[]
							{
								dateText,
								timeText
							});
							index++;
							continue;
						}
					}
					// More lines than records makes this throw, and the per-line catch logs it.
					TrackRecord record = this.watchlistMessage.GetItems()[index];
					string priceText = null;
					string changeText = null;
					if (this.useShortFormat)
					{
						priceText = fields[0].Trim().ToLower();
						changeText = fields[1].Trim();
					}
					else
					{
						priceText = fields[1].Trim().ToLower();
						changeText = fields[8].Trim();
						// Field 0, stripped of quotes and carets and cut at the first dot, must
						// begin the expected code; otherwise the line is skipped and the record
						// keeps its alert flag cleared.
						string symbolPrefix = fields[0];
						if (!string.IsNullOrEmpty(symbolPrefix))
						{
							symbolPrefix = symbolPrefix.Trim(new char[]
							{
								'"',
								'^'
							});
							symbolPrefix = symbolPrefix.Split(new char[]
							{
								'.'
							})[0];
							string code = this.watchlistCodes[index];
							if (!code.StartsWith(symbolPrefix))
							{
								index++;
								continue;
							}
						}
					}
					float price = 0f;
					float change = 0f;
					// The price styles allow no sign or group separator. A price such as "-1.5" fails
					// to parse, leaves 0, and that 0 is still stored below.
					if (!float.TryParse(priceText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out price))
					{
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670443), new object[0]);
					}
					if (!float.TryParse(changeText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out change))
					{
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670348), new object[0]);
					}
					// An oversized price stops the whole parse, leaving the following records as
					// they are.
					if (price > 100000.0)
					{
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130561876), new object[0]);
						result = false;
						return result;
					}
					// A rise of more than 10% is rejected: a stored 200 and a new 225 give 12.5%,
					// so the old price stays. A drop of any size is accepted, since its percent is
					// negative.
					if (record.CurrentPrice() > 0f)
					{
						float percent = (price - record.CurrentPrice()) * 100f / record.CurrentPrice();
						if (percent <= 10.0)
						{
							record.CurrentPrice(price);
							record.LatestValue(change);
						}
						else
						{
							Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130670368), new object[]
							{
								record.CurrentPrice(),
								price
							});
						}
					}
					else
					{
						record.CurrentPrice(price);
						record.LatestValue(change);
					}
					// Marks this record as updated by the current response.
					record.HasAlert(true);
					index++;
				}
				catch (Exception ex)
				{
					Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561870), new object[]
					{
						ex.Message,
						ex.StackTrace
					});
				}
			}
		}
		catch (WebException ex2)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561870), new object[]
			{
				ex2.Message,
				ex2.StackTrace
			});
		}
		catch (NotSupportedException ex3)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561870), new object[]
			{
				ex3.Message,
				ex3.StackTrace
			});
		}
		catch (Exception ex4)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561870), new object[]
			{
				ex4.Message,
				ex4.StackTrace
			});
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream.Dispose();
			}
			if (streamReader != null)
			{
				streamReader.Dispose();
			}
		}
		return result;
	}

	/// <summary>
	/// Needs a session before anything else; the index request is built on first use after
	/// Initialize. Errors are logged and the temp file is deleted in every case.
	/// </summary>
	private void UpdateIndices()
	{
		IAccountRegistrar registrar = null;
		registrar = LoginService.AcquireSession(false);
		if (registrar == null)
		{
			return;
		}
		if (this.indexRequestUrl == null)
		{
			this.BuildIndexRequest();
		}
		if (this.indexMessage == null || this.indexMessage.GetItems().Count == 0)
		{
			return;
		}
		string tempFile = Path.GetTempFileName();
		try
		{
			this.indexMessage.SetTimestamp(DateTime.Now);
			registrar.DownloadPage(this.indexRequestUrl, StringTable.LookupString(130640935), tempFile);
			this.ParseIndexFile(tempFile);
			EventRouter.CallMainForm(EventKind.WatchlistRefresh, -1, this, this.indexMessage);
			// Raising the byte count marks one more successful index refresh.
			this.indexMessage.SetByteCount(this.indexMessage.GetByteCount() + 1L);
		}
		catch (Exception ex)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130561814), new object[]
			{
				ex.Message,
				ex.StackTrace
			});
		}
		finally
		{
			try
			{
				if (File.Exists(tempFile))
				{
					File.Delete(tempFile);
				}
			}
			catch (Exception deleteError)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130561825), deleteError);
			}
		}
	}

	/// <summary>
	/// Parses one nine-field line per index record by position, with no date check. Field 1 is the
	/// price, 2 a quoted date, 4 the time and 5 to 7 open, high and low. Shorter lines advance
	/// index; any exception ends the whole parse in the outer catch.
	/// </summary>
	private void ParseIndexFile(string originalFileName)
	{
		FileStream fileStream = null;
		StreamReader streamReader = null;
		try
		{
			fileStream = new FileStream(originalFileName, FileMode.Open, FileAccess.Read);
			streamReader = new StreamReader(fileStream);
			string line = null;
			int index = 0;
			while ((line = streamReader.ReadLine()) != null)
			{
				line = line.Trim();
				Logger.WriteMessage(LogLevel.Info, line, new object[0]);
				string[] fields = line.Split(StringTable.LookupString(130629322).ToCharArray());
				if (fields == null || fields.Length < 9)
				{
					Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641348), new object[0]);
					index++;
				}
				else
				{
					TrackRecord record = this.indexMessage.GetItems()[index];
					string priceText = null;
					string dateText = null;
					string timeText = null;
					priceText = fields[1].Trim();
					dateText = fields[2].Trim();
					timeText = fields[4].Trim();
					string openText = fields[5].Trim();
					string highText = fields[6].Trim();
					string lowText = fields[7].Trim();
					float price = 0f;
					float open = 0f;
					float high = 0f;
					float low = 0f;
					// Parsing here uses the invariant culture. A failure leaves 0 and that 0 is
					// stored.
					float.TryParse(priceText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out price);
					// Drops the first and last character, the quotes around the date. A field
					// shorter than two characters throws and ends the parse.
					dateText = dateText.Substring(1, dateText.Length - 2);
					float.TryParse(openText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out open);
					float.TryParse(highText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out high);
					float.TryParse(lowText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out low);
					record.CurrentPrice(price);
					record.OpenValue(open);
					record.HighValue(high);
					record.LowValue(low);
					// Tag holds the date and time joined by a separator string.
					object label = dateText + StringTable.LookupString(130640069) + timeText;
					record.Tag(label);
					index++;
				}
			}
		}
		catch (WebException ex)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130549957), new object[]
			{
				ex.Message,
				ex.StackTrace
			});
		}
		catch (NotSupportedException ex2)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130549957), new object[]
			{
				ex2.Message,
				ex2.StackTrace
			});
		}
		catch (Exception ex3)
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130549957), new object[]
			{
				ex3.Message,
				ex3.StackTrace
			});
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream.Dispose();
			}
			if (streamReader != null)
			{
				streamReader.Dispose();
			}
		}
	}

	/// <summary>
	/// Has no body, so the Dispose event releases nothing.
	/// </summary>
	public void Dispose()
	{
	}
}
