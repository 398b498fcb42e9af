/*
 * Builds CSV files of daily exchange records fetched from a server. ExportRecords downloads a
 * comma-separated symbol list for the configured exchange. It fetches each symbol's records
 * through FetchRecords into a temporary file, hands that file to one of three upload paths chosen
 * by the config scope, then deletes it. ExportRecordsToFile does the same for one symbol into a
 * file the caller names, and keeps it. FetchRecords downloads one dated text file, decompressing
 * it when it arrives as bytes, and turns each valid line into a DataRecord. Both exporters wait
 * for the main form's quote settings, whose market is passed to FetchRecords.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class RecordExporter
{
	/// <summary>
	/// The host receives console log lines for each parsed symbol and each upload request.
	/// </summary>
	internal RecordExporter(IWatchlistHost parent)
	{
		this.host = parent;
	}

	/// <summary>
	/// config.GetValue() gives the exchange name and config.GetScope() the upload path; destination
	/// is passed to the chosen uploader unchanged.
	/// </summary>
	internal void ExportRecords(DateTime date, string destination, ConfigEntry2 config)
	{
		// GetTempFileName creates an empty file on disk, so the null-config return deletes it
		// before any download happens.
		string path = Path.GetTempFileName().ToString();
		new ProcessLauncher();
		StreamWriter streamWriter = new StreamWriter(path);
		if (config == null)
		{
			streamWriter.Dispose();
			File.Delete(path);
			return;
		}
		string symbolList = null;
		// The exchange match ignores case through ToUpper; the same value is upper-cased again for
		// the HTTP converter.
		string exchange = config.GetValue().ToUpper();
		if (exchange == "MCX")
		{
			symbolList = WebDownloader.DownloadString(ServerLocator.GetServerUrl() + "MCXFilesInUpdate");
		}
		else if (exchange == "NCDEX")
		{
			symbolList = WebDownloader.DownloadString(ServerLocator.GetServerUrl() + "NCDEXFilesInUpdate");
		}
		char[] separators = new char[1];
		separators[0] = ',';
		string[] symbols = symbolList.Split(separators);
		QuoteSettings settings = null;
		// Asks the main form for registration info until it returns a QuoteSettings, with no retry
		// limit or delay, so this blocks until one arrives.
		do
		{
			object result = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, null, null);
			settings = (result as QuoteSettings);
		}
		while (settings == null);
		// Symbols with no records are only logged and skipped; the rest append rows to the one
		// shared temporary file.
		foreach (string symbol in symbols)
		{
			List<DataRecord> list = this.FetchRecords(settings.GetMarket(), symbol, date, config.GetValue());
			if (list == null || list.Count == 0)
			{
				Logger.WriteMessage(LogLevel.Error, "SPOT MCXFNOMasterCollector : Spot Data for Symbol {0} Not Call", new object[]
				{
					symbol
				});
			}
			else
			{
				this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Parsed Data for Symbol " + symbol + " From File, Count :[ " + list.Count.ToString());
				Logger.WriteMessage(LogLevel.Info, "SPOT MCXFNOMasterCollector : Parsed Data for Symbol {0} From File, Count {1}", new object[]
				{
					symbol,
					list.Count
				});
				foreach (DataRecord record in list)
				{
					// The date is month/day/year without padding, so 3 November 2009 becomes
					// 11/3/2009.
					string dateText = string.Concat(new string[]
					{
						record.GetTimestamp().Month.ToString(),
						"/",
						record.GetTimestamp().Day.ToString(),
						"/",
						record.GetTimestamp().Year.ToString()
					});
					// Columns are symbol, name, date, low, open, high, close, volume; low comes
					// before open, and changing this order changes the file every uploader
					// receives.
					string value = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", new object[]
					{
						record.GetSymbol(),
						record.GetName(),
						dateText,
						record.GetLow(),
						record.GetOpen(),
						record.GetHigh(),
						record.GetClose(),
						record.GetVolume()
					});
					streamWriter.WriteLine(value);
				}
			}
		}
		// The writer must be flushed and closed before the uploaders open the same path.
		streamWriter.Flush();
		streamWriter.Dispose();
		// Scope is compared ignoring case; an unmatched scope uploads nothing, and the file is
		// still deleted below.
		if (string.Compare(config.GetScope(), "Retrive", true) == 0)
		{
			this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Remote Upload Request for Type TCP - Call");
			ProcessLauncher.RunScriptFile(destination, path, ExportMode.Remote);
		}
		else if (string.Compare(config.GetScope(), "FTP", true) == 0)
		{
			this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Remote Upload Request for Type TCP - Call");
			ZenranixWriter2 writer = new ZenranixWriter2(destination);
			writer.ImportCsvFile(path);
			writer.Dispose();
		}
		else if (string.Compare(config.GetScope(), "HTTP", true) == 0)
		{
			ExportWriter.ConvertCsvFile(destination, config.GetValue().ToUpper(), path);
		}
		File.Delete(path);
	}

	/// <summary>
	/// Writes one symbol's rows to filePath, creating or overwriting it even when no records are
	/// found; this file is not deleted afterwards.
	/// </summary>
	internal void ExportRecordsToFile(string symbol, DateTime date, string filePath, ConfigEntry2 config)
	{
		// The market is fetched once and kept in a static field shared by all instances, so later
		// calls skip the main-form wait.
		if (string.IsNullOrEmpty(RecordExporter.cachedMarket))
		{
			QuoteSettings settings = null;
			do
			{
				object result = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, null, null);
				settings = (result as QuoteSettings);
			}
			while (settings == null);
			RecordExporter.cachedMarket = settings.GetMarket();
		}
		StreamWriter streamWriter = new StreamWriter(filePath);
		List<DataRecord> list = this.FetchRecords(RecordExporter.cachedMarket, symbol, date, config.GetValue());
		if (list == null || list.Count == 0)
		{
			Logger.WriteMessage(LogLevel.Error, "SPOT MCXFNOMasterCollector : Spot Data for Symbol {0} Not Call", new object[]
			{
				symbol
			});
		}
		else
		{
			this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, "Parsed Data for Symbol " + symbol + " From File, Count :[ " + list.Count.ToString());
			Logger.WriteMessage(LogLevel.Info, "SPOT MCXFNOMasterCollector : Parsed Data for Symbol {0} From File, Count {1}", new object[]
			{
				symbol,
				list.Count
			});
		}
		// FetchRecords never returns null, so an empty list simply writes no rows and leaves an
		// empty file.
		foreach (DataRecord record in list)
		{
			string dateText = string.Concat(new string[]
			{
				record.GetTimestamp().Month.ToString(),
				"/",
				record.GetTimestamp().Day.ToString(),
				"/",
				record.GetTimestamp().Year.ToString()
			});
			string value = string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", new object[]
			{
				record.GetSymbol(),
				record.GetName(),
				dateText,
				record.GetLow(),
				record.GetOpen(),
				record.GetHigh(),
				record.GetClose(),
				record.GetVolume()
			});
			streamWriter.WriteLine(value);
		}
		streamWriter.Flush();
		streamWriter.Dispose();
	}

	/// <summary>
	/// Returns an empty list for any exchange other than MCX or NCDEX, and returns whatever lines
	/// parsed before an exception stopped the loop.
	/// </summary>
	private List<DataRecord> FetchRecords(string market, string symbol, DateTime date, string exchange)
	{
		string url = ServerLocator.GetServerUrl() + "MCXFNOUpdate";
		string fileName = null;
		List<DataRecord> list = new List<DataRecord>();
		string upperExchange = exchange.ToUpper();
		if (upperExchange == "MCX")
		{
			url = ServerLocator.GetServerUrl() + "MCXFNOUpdate";
		}
		else if (upperExchange == "NCDEX")
		{
			url = ServerLocator.GetServerUrl() + "MCXFNOUpdate";
		}
		else
		{
			return list;
		}
		// The file name is yyyyMMdd.txt, so 3 November 2009 gives 20091103.txt; it fills
		// placeholder {2} in the server address, after market {0} and symbol {1}.
		fileName = string.Format("{0}{1:00}{2:00}.txt", date.Year, date.Month, date.Day);
		url = string.Format(url, market, symbol, fileName);
		WebFeedClient client = WebFeedClient.GetClient(EntryKind.MCXDirect);
		object response = client.RequestObject(url, "EOD");
		string content = null;
		// A string response is used as is; a byte array is decompressed with PayloadCodec and read
		// as ASCII text.
		if (response is string)
		{
			content = (response as string);
		}
		if (response is byte[])
		{
			byte[] data = response as byte[];
			data = PayloadCodec.Decompress(data);
			content = System.Text.Encoding.ASCII.GetString(data);
		}
		// Splitting on both CR and LF with empty entries removed handles either line ending.
		string[] lines = content.Split(new char[]
		{
			'\r',
			'\n'
		}, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			foreach (string line in lines)
			{
				if (!string.IsNullOrEmpty(line))
				{
					string[] fields = line.Split(new char[]
					{
						','
					});
					// A line needs seven fields: name, seconds, open, high, low, close and
					// quantity. An optional eighth field holds open interest.
					if (fields.Length < 7)
					{
						Logger.WriteMessage(LogLevel.Info, "SPOT MCXFNOMasterCollector : Skipping Line as Invalid FileLine Parsing:{0}", new object[]
						{
							line
						});
					}
					else
					{
						// The first field fills both the symbol and the name of the record.
						string name = fields[0];
						long seconds = 0L;
						float open = -1f;
						float high = -1f;
						float low = -1f;
						float close = -1f;
						float quantity = -1f;
						float openInterest = 0f;
						// Fields are parsed in order and the first failure logs the line and drops
						// it, so the -1 defaults are never stored.
						if (!long.TryParse(fields[1], out seconds))
						{
							LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse Time From FileLine:{0}", new object[]
							{
								line
							});
						}
						else if (!float.TryParse(fields[2], out open))
						{
							LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse Time From FileLine:{0}", new object[]
							{
								line
							});
						}
						else if (!float.TryParse(fields[3], out high))
						{
							LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse High From FileLine:{0}", new object[]
							{
								line
							});
						}
						else if (!float.TryParse(fields[4], out low))
						{
							LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse Low From FileLine:{0}", new object[]
							{
								line
							});
						}
						else if (!float.TryParse(fields[5], out close))
						{
							LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse Close From FileLine:{0}", new object[]
							{
								line
							});
						}
						else if (!float.TryParse(fields[6], out quantity))
						{
							LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse Qty From FileLine:{0}", new object[]
							{
								line
							});
						}
						else
						{
							// Open interest is optional: a bad eighth field is logged but the
							// record is kept, because TryParse leaves openInterest at 0 on
							// failure.
							if (fields.Length > 7 && !float.TryParse(fields[7], out openInterest))
							{
								LogFileWriter.WriteFormat("SPOT MCXFNOMasterCollector : Failed To Parse OI From FileLine:{0}", new object[]
								{
									line
								});
							}
							// The second field counts seconds from midnight on 1 January 2010;
							// 86400 gives 2 January 2010 00:00:00.
							DateTime dateTime = new DateTime(2010, 1, 1, 0, 0, 0);
							dateTime = dateTime.AddSeconds((double)seconds);
							DataRecord record = new DataRecord();
							record.SetSymbol(name);
							record.SetName(name);
							record.SetClose(close);
							record.SetOpen(open);
							record.SetHigh(high);
							record.SetLow(low);
							// Quantity and open interest are truncated to int, so 1500.7 stores
							// 1500; open interest goes into the day-count slot.
							record.SetVolume((int)quantity);
							record.SetDayCount((int)openInterest);
							record.SetTimestamp(dateTime);
							list.Add(record);
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			Logger.LogExceptionWithMessage("SPOT MCXFNOMasterCollector : Error While Parsing the File !!!", ex);
		}
		return list;
	}

	/// <summary>
	/// Receives console log messages; set once in the constructor.
	/// </summary>
	private IWatchlistHost host;

	/// <summary>
	/// Market from the quote settings, cached for every instance; null until the first
	/// ExportRecordsToFile call sets it.
	/// </summary>
	private static string cachedMarket;
}
