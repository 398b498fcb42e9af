/*
 * Imports comma-separated history files dropped into a configured folder and hands the parsed
 * records to the main form as backfill events. CheckImportPath reads the folder setting and starts
 * a worker running Watch, which polls that folder every two seconds. HandleFeedCommand re-runs the
 * check on a config change, stops the worker on dispose, and on auto-import does one pass through
 * ProcessImportFolder followed by DirectoryImporter. Each matching file goes to LoadProc, which
 * takes the feed, symbol and column layout from the file name and header, asks the user to confirm
 * and then calls a BaseLoader overload; afterwards the file is moved into a subfolder. Stopping
 * works through the shared fields: currentState becomes Stopped, and the stopper waits until Watch
 * clears thr.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

internal sealed class FileImportService : DataProviderBase, IDisposable {
	/// <summary>
	/// Handle of the running Watch worker. It is non-null from ThreadHost.Start until Watch sets it
	/// back to null on exit, and every stop path spins until it reads null.
	/// </summary>
	private ThreadHost thr;
	/// <summary>
	/// Starts unsignalled; each stop loop sets it together with setting currentState to Stopped.
	/// </summary>
	private ManualResetEvent state = new ManualResetEvent(false);
	/// <summary>
	/// Watch reads this at the top of each poll and ends on Stopped. Running is set before a worker
	/// starts, and Idle marks that no usable folder is configured. Dispose returns early only when
	/// this is already Stopped.
	/// </summary>
	private WatchState currentState;
	/// <summary>
	/// Folder being watched, or null when the configured path is missing. Watch and
	/// ProcessImportFolder both read it, and CheckImportPath compares it case-insensitively with
	/// the setting to decide whether anything changed.
	/// </summary>
	private string publisher;
	/// <summary>
	/// Created anew on each Watch start, on the folder in publisher, with the same file filter the
	/// scans use.
	/// </summary>
	private System.IO.FileSystemWatcher watcher;

	internal FileImportService() {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130619736), new object[0]);
		// Runs the folder check synchronously, so when a valid folder is configured its worker is
		// already started by the time the constructor returns.
		CheckImportPath(null);

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130619760), new object[0]);
	}

	/// <summary>
	/// Dispatches on act alone. page, input and output are not read, other kinds are only logged,
	/// and the result is null in every case.
	/// </summary>
	public override object HandleFeedCommand(EventKind act, int page, object input, object output) {
		object retVal = null;
		
		LogLevel logLevel = LogLevel.Debug;
		string msg = StringTable.LookupString(130619752);
		Logger.WriteMessage(logLevel, msg, new object[] { act });

		EventKind action = act;
		switch (action) {
		// CheckImportPath goes to a pool thread because it can sleep in 300 ms steps while an old
		// worker shuts down, which would otherwise block the caller.
		case EventKind.ConfigChange: {
			// Start the listener thread
			ThreadPool.QueueUserWorkItem(new WaitCallback(CheckImportPath));
			break;
		}
			
		case EventKind.Dispose: {
			// Leaves currentState Stopped, so any later Dispose call returns at once.
			Dispose();
			break;
		}
			
		case EventKind.AutoImport: {
			// One synchronous pass over the import folder, then over the subfolders of the data
			// directory. The first pass does nothing while publisher is null.
			ProcessImportFolder();
			
			DirectoryImporter.ImportDirectories(this);

			break;
		}
		}

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130619698), new object[0]);

		return retVal;
	}
	
	/// <summary>
	/// Used to load the import directory
	/// </summary>
	private void ProcessImportFolder() {
		string[] files = null;
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130620121), new object[0]);
		
		// Returns before the closing log when no folder is set or the folder has gone missing.
		if(string.IsNullOrEmpty(publisher) || !Directory.Exists(publisher)) {
			return;
		}

		try {
			string procDir = null;
			// Processed files are moved into this subfolder of the import folder; it is created on
			// first use.
			procDir = Path.Combine(publisher, StringTable.LookupString(130620155));
			if (!Directory.Exists(procDir)) {
				Directory.CreateDirectory(procDir);
			}

			// Only the top level is scanned, so files already moved into the subfolder are not
			// picked up again.
			files = Directory.GetFiles(publisher, StringTable.LookupString(130620052), SearchOption.TopDirectoryOnly );
			
			foreach(string file in files) {
				// Each file has its own try: a file whose LoadProc throws is logged and left in
				// place, and the loop goes on to the next file.
				try {
					LoadProc(file);
					
					string fileName = Path.GetFileName(file);
					string destination = Path.Combine(procDir, fileName);
					// Copy with overwrite followed by delete moves the file, replacing any earlier
					// file of the same name in the subfolder. This runs whenever LoadProc returns
					// normally, whether or not the user confirmed the import.
					File.Copy(file, destination, true);
					File.Delete(file);
				} catch(Exception ex) {
					Logger.LogExceptionWithMessage(StringTable.LookupString(130620062), ex);
				}
			}
		} catch(Exception ex) {
			// Reached when the subfolder cannot be created or the folder cannot be listed.
			Logger.LogExceptionWithMessage(StringTable.LookupString(130620062), ex);
		}
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130620095), new object[0]);
	}

	#region Path Monitor Processing
	/// <summary>
	/// Makes sure the configured import path exists and (re)starts the folder watcher for it.
	/// </summary>
	private void CheckImportPath(object obj) {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130619993), new object[0]);

		string oldPath = GetImportPath();
		// Same folder (ignoring case) with a worker already running: nothing is restarted.
		if(String.Compare(oldPath, publisher, true) == 0 && currentState == WatchState.Running) {
			Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130619983), new object[0]);
		} else if(oldPath == null || oldPath.Length == 0 || !System.IO.Directory.Exists(oldPath)) {
			Logger.Info(StringTable.LookupString(130619935), new object[0]);

			// Stops a worker still polling the previous folder, and AutoImport's use of it.
			while(thr != null) {
				// Watch ends once it reads Stopped at the top of its loop, which can take up to
				// its two-second sleep plus a second per file. It then clears thr, which ends this
				// loop.
				state.Set();
				currentState = WatchState.Stopped;
				Thread.Sleep(300);
			}
			publisher = null;

			// Idle rather than Stopped, so a later Dispose still runs its wait instead of
			// returning early.
			currentState = WatchState.Idle;
		} else {
			// A valid folder that differs from publisher, or the same folder with no worker
			// running; any old worker is stopped first.
			while(thr != null) {
				state.Set();
				Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130619963), new object[0]);
				
				currentState = WatchState.Stopped;
				Thread.Sleep(300);
			}
			
			// publisher and currentState must be set before the worker starts. Watch reads
			// publisher straight away, and a state still Stopped from the loop above would make
			// the new worker exit on its first check.
			publisher = oldPath;
			// Begin Monitoring
			currentState = WatchState.Running;
			thr = ThreadHost.Start(new ThreadHost.WorkerCallback(Watch));
		}
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130620407), new object[0]);
	}
	
	/// <summary>
	/// Worker body started by CheckImportPath. It polls publisher until currentState becomes
	/// Stopped, then clears thr so the waiting stop loops see that it has ended.
	/// </summary>
	private void Watch() {
		long retryCount = 60;
		string[] files = null;
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130620389), new object[0]);
		
		watcher = new System.IO.FileSystemWatcher(publisher);
		watcher.Filter = StringTable.LookupString(130620052);
		watcher.NotifyFilter = System.IO.NotifyFilters.FileName;
		Thread.Sleep(100);
		
		string procDir = null;

		try {
			// Same subfolder that ProcessImportFolder moves files into.
			procDir = Path.Combine(publisher, StringTable.LookupString(130620155));
			if (!Directory.Exists(procDir)) {
				Directory.CreateDirectory(procDir);
			}

			while (true) {
				try {
					// The only exit from the poll loop. The check comes before the sleep, so a
					// stop is seen within about two seconds plus one second for each file still
					// being handled.
					if (currentState == WatchState.Stopped) {
						break;
					}
					
					System.Threading.Thread.Sleep(2000);
					files = Directory.GetFiles(publisher, StringTable.LookupString(130620052), SearchOption.TopDirectoryOnly);
					// LoadProc shows modal dialogs on this worker thread, so the loop waits on the
					// user for each file; a one-second pause comes before each file.
					foreach (string file in files) {
						System.Threading.Thread.Sleep(1000);
						
						LoadProc(file);
						
						string fileName = Path.GetFileName(file);
						string destination = Path.Combine(procDir, fileName);
						File.Copy(file, destination, true);
						File.Delete(file);
					}

					retryCount++;
				} catch(Exception ex) {
					Logger.LogExceptionWithMessage(StringTable.LookupString(130620314), ex);
				}
			}
		} catch(System.Exception ex2) {
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130620335), new object[0]);
			Logger.LogExceptionWithMessage(StringTable.LookupString(130620314), ex2);
			
			MessageBox.Show(StringTable.LookupString(130620286) + ex2.Message, StringTable.LookupString(130620167));
		}
		
		// Cleared on every exit path; this is what releases the while (thr != null) loops in
		// CheckImportPath and Dispose.
		thr = null;
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130620171), new object[0]);
	}
	#endregion

	#region loading from CSV
	/// <summary>
	/// Reads a file from the import folder
	/// </summary>
	/// <param name="file">complete filename</param>
	private void LoadProc(string file) {
		// Reason shown in the error dialog; it stays empty when the file name fits neither naming
		// pattern.
		string failStr = String.Empty;
		string parkName = null;
		string symbol = null;
		// Column positions found in the header, where -1 means not found. The first seven serve
		// the full layout and the last three the simple layout.
		int dateIdx = -1;
		int useIdx = -1;
		int rateidx = -1;
		int compIdx = -1;
		int subIdx = -1;
		int groupIdx = -1;
		int childIdx = -1;
		int categoryIdx = -1;
		int paxIdx = -1;

		LogLevel logLevel = LogLevel.Debug;
		string message = StringTable.LookupString(130620200);
		
		Logger.WriteMessage(logLevel, message, new object[] { file });
		
		ImportMode type = ImportMode.None;
		
		#region Validate the parameters
		if (string.IsNullOrEmpty(file)) {
			return;
		}
		
		// Opened before the try, so a file that cannot be opened throws out of LoadProc with no
		// dialog, and the callers' catch blocks leave it in the folder.
		System.IO.StreamReader input = new System.IO.StreamReader(file);
		#endregion
		
		try {
			#region Get the type of file we are looking at
			
			string temp = Path.GetFileName(file);
			// A name ending in either of two looked-up endings has a fixed four characters cut off
			// before it is split on dots.
			if(temp.ToLower().EndsWith(StringTable.LookupString(130620617)) == true || temp.ToLower().EndsWith(StringTable.LookupString(130620658)) == true)
				temp = temp.Substring(0, temp.Length - 4);
			
			// A name with one dot gives two parts (feed and symbol), and a name with no dot gives
			// one part (simple layout). Any other count fails unless the prefix check below
			// matches.
			string[] shortFile = temp.Split('.');
			#endregion
			
			if(shortFile.Length == 2 || temp.ToLower().StartsWith(StringTable.LookupString(130620647))) {
				List<string> parks = ExchangeRegistry.GetFeedNames();
				
				bool parkFound = false;
				
				if(shortFile.Length == 2) {
					parkName = shortFile[0];
					symbol = shortFile[1].Trim().ToUpper();
				}
				
				if(temp.ToLower().StartsWith(StringTable.LookupString(130620647))) {
					// A prefixed name carries a two-character code at positions 5 and 6 and the
					// symbol from position 7 on. For a ten-character name, the symbol is the last
					// three characters.
					string option = temp.Substring(5,2);
					
					option = option.ToUpper();
					
					// An unrecognised code leaves parkName as it was: the first dot part if the
					// name also had exactly one dot, otherwise null, which fails the lookup.
					if (option == StringTable.LookupString(130620651)) {
						parkName = StringTable.LookupString(130620606);
					} else if (option == StringTable.LookupString(130620562) || option == StringTable.LookupString(130620549)) {
						parkName = StringTable.LookupString(130629612);
					} else if (option == StringTable.LookupString(130620556)) {
						parkName = StringTable.LookupString(130620576);
					} else if (option == StringTable.LookupString(130620599)) {
						parkName = StringTable.LookupString(130621495);
					}
					
					symbol = temp.Substring(7).ToUpper();
				}
				
				// The first feed in list order wins if it equals parkName ignoring case, or if
				// parkName starts with it (case-sensitive). parkName then takes that feed's
				// spelling, so ABC2 with a feed ABC becomes ABC.
				foreach(string name in parks) {
					if(parkName != null && (String.Compare(name, parkName, true) == 0 || parkName.StartsWith(name))) {
						parkFound = true;
						parkName = name;
						break;
					}
				}
				
				if(!parkFound) {
					failStr = StringTable.LookupString(130620586);
				} else {
					#region read the header record for the filename type
					// Only the first line is read here; BaseLoader reopens the file and skips that
					// line.
					string headerRecord = input.ReadLine();
					CommaSeparatedList upperHeader = new CommaSeparatedList(headerRecord);
					
					LogLevel logLevel2 = LogLevel.Debug;
					string message2 = StringTable.LookupString(130620491);
					object[] input2 = new object[1];
					input2[0] = headerRecord;
					Logger.WriteMessage(logLevel2, message2, input2);
					
					dateIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620515));
					useIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620436));
					rateidx = upperHeader.IndexOfItem(StringTable.LookupString(130620441));
					compIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620418));
					subIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620471));
					groupIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620473));
					childIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620461));
					
					LogLevel logLevel3 = LogLevel.Debug;
					string message3 = StringTable.LookupString(130620887);
					object[] input3 = new object[7];
					input3[0] = dateIdx;
					input3[1] = useIdx;
					input3[2] = rateidx;
					input3[3] = compIdx;
					input3[4] = subIdx;
					input3[5] = groupIdx;
					input3[6] = childIdx;
					Logger.WriteMessage(logLevel3, message3, input3);
					
					// All seven columns must be present, or the file fails with the same reason
					// given for a bad simple header.
					if (dateIdx < 0 || useIdx < 0 || rateidx < 0 || compIdx < 0 || subIdx < 0 || groupIdx < 0 || childIdx < 0) {
						failStr = StringTable.LookupString(130620825);
					} else {
						type = ImportMode.Full;
						symbol = SymbolMap.GetDisplayName(symbol);
					}
					#endregion
				}
			} else if (shortFile.Length == 1) {
				// read the header record for the filename type
				string headerRecord = input.ReadLine();
				// An empty file gives a null header, so this branch throws at the Split below at
				// the latest, and the file stays where it is.
				CommaSeparatedList upperHeader = new CommaSeparatedList(headerRecord);

				LogLevel logLevel4 = LogLevel.Debug;
				string message4 = StringTable.LookupString(130620491);
				object[] input4 = new object[1];
				input4[0] = headerRecord;
				Logger.WriteMessage(logLevel4, message4, input4);

				// read the CSV fields to set indexes to the correct location
				string[] items = headerRecord.Split(',');
				// Counted with a plain comma split: the header needs at least three fields before
				// its columns are looked up.
				if (items.Length < 3)
					failStr = StringTable.LookupString(130620825);
				else {
					dateIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620851));
					categoryIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620832));
					paxIdx = upperHeader.IndexOfItem(StringTable.LookupString(130620752));

					// A column whose upper-cased name starts with the looked-up text overrides the
					// IndexOfItem result; with several such columns, the last one wins.
					for (int i = 0; i < items.Length; ++i) {
						if (items[i].ToUpper().StartsWith(StringTable.LookupString(130620737)))
							paxIdx = i;
					}
					LogLevel logLevel5 = LogLevel.Debug;
					string message5 = StringTable.LookupString(130620790);
					object[] input5 = new object[3];
					input5[0] = dateIdx;
					input5[1] = categoryIdx;
					input5[2] = paxIdx;
					Logger.WriteMessage(logLevel5, message5, input5);

					if (dateIdx < 0 || categoryIdx < 0 || paxIdx < 0) {
						failStr = StringTable.LookupString(130620825);
					}
					else {
						type = ImportMode.Simple;
						parkName = StringTable.LookupString(130629612);
						symbol = shortFile[0].Trim().ToUpper();
						symbol = SymbolMap.GetDisplayName(symbol);
					}
				}
			}
		} finally {
			// The reader is closed before any dialog appears, so the file is not held open while
			// the user decides.
			input.Dispose();
		}

		if(type == ImportMode.None) {
			#region Show an Error form
			// Reached for a name that fits no pattern, an unknown feed or a header lacking
			// columns.
			FileInfoDialog myFail = new FileInfoDialog(file, failStr);

			myFail.ShowDialog();

			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130620688), new object[0]);
			#endregion
		} else {
			// A non-empty result from ResolveByKind replaces the symbol shown in the dialog.
			string oldsymbol = DateCodeResolver.ResolveByKind(symbol, parkName);
			if(!string.IsNullOrEmpty(oldsymbol)) {
				symbol = oldsymbol;
			}

			#region Show an Import form
			// The dialog starts with the parsed symbol and feed. Cancelling it skips loading, but
			// the caller still moves the file.
			if(type == ImportMode.Full) {

				SelectionDialog myImp1 = new SelectionDialog(file);
				myImp1.SetInputText(symbol);
				myImp1.SelectItem(parkName);

				if(myImp1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					// The user's choices replace the parsed values. GetChosenName (the market)
					// goes in as importsymbol and GetValue (the symbol) as importpark.
					BaseLoader(myImp1.GetChosenName(), myImp1.GetValue(), file, dateIdx, useIdx, rateidx, compIdx, subIdx, groupIdx, childIdx);
				}
			}
			#endregion

			#region Show an Import form
			if(type == ImportMode.Simple) {
				SelectionDialog myImp2 = new SelectionDialog(file);
				myImp2.SetInputText(symbol);
				myImp2.SelectItem(parkName);

				if(myImp2.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					// Arguments go in the same order as in the full-layout call above.
					BaseLoader(myImp2.GetChosenName(), myImp2.GetValue(), file, dateIdx, categoryIdx, paxIdx);
				}
			}
			#endregion
		}
	}

	/// <summary>
	/// Loads the rows of a file whose header holds all seven columns
	/// </summary>
	private void BaseLoader(string importsymbol, string importpark, string file, int dateIdx, int useIdx, int rateidx, int compIdx, int subIdx, int groupIdx, int childIdx) {
		string[] items = null;

		List<HistoryRecord> rates = new List<HistoryRecord>();

		LogLevel logLevel = LogLevel.Debug;
		string message = StringTable.LookupString(130620734);
		object[] input = new object[2];
		input[0] = importsymbol;
		input[1] = importpark;
		Logger.WriteMessage(logLevel, message, input);

		StreamReader strRdr = new StreamReader(file);

		string tempCert = String.Empty;

		try {
			string line = string.Empty;
			// we have to read past the header since we already know how it looks
			strRdr.ReadLine();

			while ((line = strRdr.ReadLine()) != null) {
				// Empty fields are kept, so the header indexes line up with each row.
				items = line.Split(',');

				// An index past the end of a short row throws here and is caught below, so only
				// that row is skipped.
				try {
					string rawdate = items[dateIdx];
					string rawuse = items[useIdx];
					string rawrate = items[rateidx];
					string rawcomp = items[compIdx];
					string rawsub = items[subIdx];
					string rawgroup = items[groupIdx];
					string rawchild = items[childIdx];

					rawdate = rawdate.Trim();
					rawuse = rawuse.Trim();
					rawrate = rawrate.Trim();
					rawcomp = rawcomp.Trim();
					rawsub = rawsub.Trim();
					rawgroup = rawgroup.Trim();
					rawchild = rawchild.Trim();

					int fromNumDay = 0;
					int fromMonth = 0;
					int fromYear = 0;

					// The date is day-month-year split on hyphens, with the month given as a name
					// that GetMonthNumber matches by its first three letters; anything other than
					// three parts is rejected.
					items = rawdate.Split('-');
					if (items.Length != 3) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621120) + rawdate, new object[0]);
						continue;
					}

					tempCert = items[0].Trim();
					if (!Int32.TryParse(tempCert, out fromNumDay)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621155) + rawdate, new object[0]);
						continue;
					}

					tempCert = items[1].Trim().ToUpper();
					fromMonth = GetMonthNumber(tempCert);
					if (fromMonth < 1) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621060) + rawdate, new object[0]);
						continue;
					}

					tempCert = items[2].Trim();
					// A two-digit year gets a looked-up prefix added before parsing; years of any
					// other length are parsed as they stand.
					if (tempCert.Length == 2)
						tempCert = StringTable.LookupString(130621975) + tempCert;
					if (!Int32.TryParse(tempCert, out fromYear)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621115) + rawdate, new object[0]);
						continue;
					}

					int fromHour = 0;
					int fromMin = 0;
					int fromSec = 0;

					// The time must be exactly hour:minute:second, each part an integer.
					items = rawuse.Split(':');
					if (items.Length != 3) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621023) + rawuse, new object[0]);
						continue;
					}

					tempCert = items[0].Trim();
					if (!Int32.TryParse(tempCert, out fromHour)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621054) + rawuse, new object[0]);
						continue;
					}

					tempCert = items[1].Trim();
					if (!Int32.TryParse(tempCert, out fromMin)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130620946) + rawuse, new object[0]);
						continue;
					}

					tempCert = items[2].Trim();
					if (!Int32.TryParse(tempCert, out fromSec)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130620983) + rawuse, new object[0]);
						continue;
					}

					float fromComp = 0;
					float fromSub = 0;
					float fromGroup = 0;
					float fromChild = 0;
					float fromRate = 0;

					// float.TryParse uses the current culture here, so the accepted decimal
					// separator depends on the machine settings.
					if (!float.TryParse(rawrate, out fromRate)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130620968) + rawrate, new object[0]);
						continue;
					}
					if (!float.TryParse(rawcomp, out fromComp)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621386) + rawcomp, new object[0]);
						continue;
					}
					if (!float.TryParse(rawsub, out fromSub)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621332) + rawsub, new object[0]);
						continue;
					}
					if (!float.TryParse(rawgroup, out fromGroup)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621367) + rawgroup, new object[0]);
						continue;
					}
					if (!float.TryParse(rawchild, out fromChild)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621264) + rawchild, new object[0]);
						continue;
					}

					HistoryRecord mfResponse = new HistoryRecord();
					mfResponse.SetName(importpark);
					mfResponse.SetSymbol(importsymbol);

					// Values are not range-checked. In the default unchecked context the casts
					// keep only the low bits, so an hour of 300 is stored as 44.
					mfResponse.SetYear((ushort)fromYear);
					mfResponse.SetMonth((byte)fromMonth);
					mfResponse.SetDay((byte)fromNumDay);

					mfResponse.SetHour((byte)fromHour);
					mfResponse.SetMinute((byte)fromMin);
					mfResponse.SetSecond((byte)fromSec);

					mfResponse.SetMillisecond((ushort)0);
					mfResponse.SetSequence((ushort)0);

					// Column mapping: rate to open, comp to high, sub to low, group to close and
					// child to volume; the average stays 0.
					mfResponse.SetOpen(fromRate);
					mfResponse.SetHigh(fromComp);
					mfResponse.SetLow(fromSub);
					mfResponse.SetClose(fromGroup);
					mfResponse.SetVolume(fromChild);
					mfResponse.SetAverage(0f);

					// Records from this layout carry 60 in the token; those from the simple layout
					// carry 1.
					mfResponse.SetToken(60u);

					rates.Add(mfResponse);
				} catch(Exception ex) {
					Logger.LogExceptionWithMessage(StringTable.LookupString(130621302), ex);
				}
			}
		} finally {
			strRdr.Dispose();
		}

		if(rates.Count == 0)
			return;

		object[] PreQue = new object[3];

		// The key takes importpark as code and importsymbol as group. The payload is the key, 1u
		// and the record list.
		ItemKey myOpt = new ItemKey();
		myOpt.SetCode(importpark);
		myOpt.SetGroup(importsymbol);

		PreQue[0] = myOpt;
		PreQue[1] = 1u;
		PreQue[2] = rates;

		LogLevel logLevel2 = LogLevel.Debug;
		string message2 = StringTable.LookupString(130621206);
		object[] input2 = new object[1];
		input2[0] = rates.Count;
		Logger.WriteMessage(logLevel2, message2, input2);

		// Unlike DirectoryImporter, which uses BeginCallMainForm, this calls CallMainForm, passing
		// 1 and this service.
		EventRouter.CallMainForm(EventKind.Backfill_Int, 1, this, PreQue);
	}

	/// <summary>
	/// Loads the rows of a file with a date/time, a value and a volume column
	/// </summary>
	private void BaseLoader(string importsymbol, string importpark, string file, int dateIndex, int catIndex, int paxIndex) {
		string line = null;
		string[] items = null;

		List<HistoryRecord> rates = new List<HistoryRecord>();

		LogLevel logLevel = LogLevel.Debug;
		string message = StringTable.LookupString(130621246);
		object[] input = new object[2];
		input[0] = importsymbol;
		input[1] = importpark;
		Logger.WriteMessage(logLevel, message, input);

		StreamReader strRdr = new StreamReader(file);

		string tempDate = String.Empty;
		string tempCat = String.Empty;
		string tempPax = String.Empty;

		try {
			// we have to read past the header since we already know how it looks
			strRdr.ReadLine();

			while ((line = strRdr.ReadLine()) != null) {
				items = line.Split(',');

				try {
					tempDate = items[dateIndex];
					tempCat = items[catIndex];
					tempPax = items[paxIndex];

					tempDate = tempDate.Trim();
					tempCat = tempCat.Trim();
					tempPax = tempPax.Trim();

					// Exactly three space-separated tokens are required, so a date without a
					// marker, or with doubled spaces, is rejected.
					string[] dateTokens = tempDate.Split(' ');
					if (dateTokens == null || dateTokens.Length != 3) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617539) + tempDate, new object[0]);
						continue;
					}

					tempDate = dateTokens[0];
					string realTime = dateTokens[1];
					string realAM = dateTokens[2];

					// Month comes first, then day, then year. The year is taken as written, with
					// none of the two-digit expansion the full loader does.
					string[] dateNumbers = tempDate.Split('/');
					if (dateNumbers == null || dateNumbers.Length != 3) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617539) + tempDate, new object[0]);
						continue;
					}

					int realMonth = 0;
					int realDay = 0;
					int realYear = 0;

					// Int32.Parse throws on bad text; the catch turns that into a logged skip of
					// the row.
					try {
						realMonth = Int32.Parse(dateNumbers[0]);
						realDay = Int32.Parse(dateNumbers[1]);
						realYear = Int32.Parse(dateNumbers[2]);
					} catch {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617539) + tempDate, new object[0]);
						continue;
					}

					string[] hourMinutes = realTime.Split(':');
					if (hourMinutes.Length != 3) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617539) + tempDate, new object[0]);
						continue;
					}

					int realHour = 0;
					int realMinute = 0;
					int realSecond = 0;

					if (!Int32.TryParse(hourMinutes[0].Trim(), out realHour)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617492) + tempDate, new object[0]);
						continue;
					}
					if (!Int32.TryParse(hourMinutes[1].Trim(), out realMinute)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617481) + hourMinutes[1].Trim(), new object[0]);
						continue;
					}
					if (!Int32.TryParse(hourMinutes[2].Trim(), out realSecond)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617504) + hourMinutes[2].Trim(), new object[0]);
						continue;
					}

					// Adds 12 only when the marker matches the looked-up text ignoring case and
					// the hour is below 12, so 3:15:00 becomes 15:15:00. An hour of 12 is kept
					// under either marker.
					if (String.Compare(realAM, StringTable.LookupString(130617435), true) == 0 && realHour < 12)
						realHour = 12 + realHour;

					float realPax = 0;
					float realValue = 0;

					if (!float.TryParse(tempCat, out realValue)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621367) + tempCat, new object[0]);
						continue;
					}
					if (!float.TryParse(tempPax, out realPax)) {
						Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130621264) + tempPax, new object[0]);
						continue;
					}

					HistoryRecord mfResponse = new HistoryRecord();
					mfResponse.SetName(importpark);
					mfResponse.SetSymbol(importsymbol);

					mfResponse.SetYear((ushort)realYear);
					mfResponse.SetMonth((byte)realMonth);
					mfResponse.SetDay((byte)realDay);

					mfResponse.SetHour((byte)realHour);
					mfResponse.SetMinute((byte)realMinute);
					mfResponse.SetSecond((byte)realSecond);

					mfResponse.SetMillisecond((ushort)0);
					mfResponse.SetSequence((ushort)0);

					// The single value fills open, high, low and close; the other parsed column
					// becomes the volume.
					mfResponse.SetOpen(realValue);
					mfResponse.SetHigh(realValue);
					mfResponse.SetLow(realValue);
					mfResponse.SetClose(realValue);
					mfResponse.SetVolume(realPax);
					mfResponse.SetAverage(0f);
					mfResponse.SetToken(1u);

					rates.Add(mfResponse);
				} catch(Exception ex) {
					Logger.LogExceptionWithMessage(StringTable.LookupString(130621302), ex);
				}
			}
		} finally {
			strRdr.Dispose();
		}

		// A file with no valid rows sends nothing.
		if(rates.Count == 0)
			return;

		object[] PostloadQue = new object[3];

		ItemKey myOpt = new ItemKey();
		myOpt.SetCode(importpark);
		myOpt.SetGroup(importsymbol);

		PostloadQue[0] = myOpt;
		PostloadQue[1] = 1u;
		PostloadQue[2] = rates;

		LogLevel logLevel2 = LogLevel.Debug;
		string message2 = StringTable.LookupString(130621206);
		object[] input2 = new object[1];
		input2[0] = rates.Count;
		Logger.WriteMessage(logLevel2, message2, input2);

		EventRouter.CallMainForm(EventKind.Backfill_Int, 1, this, PostloadQue);
	}
	#endregion

	#region smaller methods

	/// <summary>
	/// Maps a month name to 1–12 by its first three characters after trimming and upper-casing, so
	/// "  abcdef" is compared as "ABC". Null, empty, shorter than three or unmatched text gives -1,
	/// which BaseLoader treats as a bad row.
	/// </summary>
	private int GetMonthNumber(string si) {
		int month = -1;

		if (!string.IsNullOrEmpty(si)) {
			si = si.Trim().ToUpper();
			if(si.Length >=3)
			{
				if (si.Length > 3)
					si = si.Substring(0, 3);

				if (si == StringTable.LookupString(130617410))
					month = 1;
				else if (si == StringTable.LookupString(130617460))
					month = 2;
				else if (si == StringTable.LookupString(130617470))
					month = 3;
				else if (si == StringTable.LookupString(130617440))
					month = 4;
				else if (si == StringTable.LookupString(130617450))
					month = 5;
				else if (si == StringTable.LookupString(130617372))
					month = 6;
				else if (si == StringTable.LookupString(130617350))
					month = 7;
				else if (si == StringTable.LookupString(130617352))
					month = 8;
				else if (si == StringTable.LookupString(130617394))
					month = 9;
				else if (si == StringTable.LookupString(130617380))
					month = 10;
				else if (si == StringTable.LookupString(130617390))
					month = 11;
				else if (si == StringTable.LookupString(130617808))
					month = 12;
			}
		}

		return month;
	}
	
	/// <summary>
	/// Returns the configured import folder
	/// </summary>
	private string GetImportPath() {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617818), new object[0]);

		// Read again on every check, so a changed setting is picked up by the next ConfigChange.
		string sendPath = AccountProvider.GetStringF();

		LogLevel logLevel = LogLevel.Debug;
		string msg = StringTable.LookupString(130617846);
		object[] input = new object[1];
		input[0] = sendPath;
		Logger.WriteMessage(logLevel, msg, input);

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617833), new object[0]);

		return sendPath;
	}
	
	private void Stop() {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617733), new object[0]);
		
		Dispose();
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617786), new object[0]);
	}

	/// <summary>
	/// Sets Stopped before waiting so that Watch exits on its next check. It then polls once a
	/// second, logging an error each time, until Watch clears thr; with no worker it returns at
	/// once. A repeat call returns immediately because the state is already Stopped.
	/// </summary>
	public void Dispose() {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617691), new object[0]);

		if(currentState == WatchState.Stopped)	//We are already stopped
			return;
		
		currentState = WatchState.Stopped;
		while(thr != null) {
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130617721), new object[0]);
			
			state.Set();
			currentState = WatchState.Stopped;
			Thread.Sleep(1000);
		}
		
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130617650), new object[0]);
	}

	#endregion
}
