/*
 * Writes intraday price bars into a chart-data directory through the COM MLWriterClass, after
 * registering the writer library and, when that fails, trying to import a registry file. The
 * constructor maps a bar length in minutes to an INTERVAL and calls StartZenranix, which
 * registers, opens or creates the directory, and leaves a second writer, WriterOpen, holding it
 * open until Dispose. Each write method takes lock(this), opens the directory on writer, opens the
 * security or creates it through AddSecurity, writes, and closes the directory in finally.
 * CompareDates orders HistoryRecord lists so the replace methods can find the first and last day
 * to delete before they append.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using METALIBLib;

internal sealed class ZenranixWriter : IDisposable
{
	private string Path;
	/// <summary>
	/// Used for every open, write and close cycle; StartZenranix leaves its directory closed, and
	/// each write method closes it again before returning.
	/// </summary>
	private MLWriterClass writer;
	/// <summary>
	/// Second writer that keeps the directory open from StartZenranix until Dispose; no data is
	/// written through it.
	/// </summary>
	private MLWriterClass WriterOpen;
	/// <summary>
	/// Set while a write holds the directory open; only
	/// WriteIntradayBatch(List&lt;SensorConfig&gt;) reads it, outside the lock, and skips its whole
	/// batch when it is set.
	/// </summary>
	private bool WriteInProgress;
	/// <summary>
	/// Bar interval used for every security lookup, creation and open; set once in the constructor.
	/// </summary>
	private INTERVAL MyInterval = INTERVAL.MD_INTRADAY;

	internal ZenranixWriter(string path, int interval )
	{
		Path = path;
		int xx = interval;
		// Only the listed minute counts map to their own interval; any other value, such as 0, 4
		// or 45, falls back to MD_INTRADAY, the same as 1.
		switch (xx)
		{
			case 1:
				MyInterval =  INTERVAL.MD_INTRADAY;
				break;
			case 2:
				MyInterval =  INTERVAL.MD_INTRADAY2;
				break;
			case 3:
				MyInterval =  INTERVAL.MD_INTRADAY3;
				break;
			case 5:
				MyInterval = INTERVAL.MD_INTRADAY5;
				break;
			case 6:
				MyInterval = INTERVAL.MD_INTRADAY6;
				break;
			case 10:
				MyInterval = INTERVAL.MD_INTRADAY10;
				break;
			case 15:
				MyInterval = INTERVAL.MD_INTRADAY15;
				break;
			case 20:
				MyInterval = INTERVAL.MD_INTRADAY20;
				break;
			case 30:
				MyInterval = INTERVAL.MD_INTRADAY30;
				break;
			case 60:
				MyInterval = INTERVAL.MD_INTRADAY60;
				break;
			default:
			   MyInterval = INTERVAL.MD_INTRADAY;
				break;
		}

		// Registration and directory setup run inside the constructor, so an exception from them,
		// for example from CreateDirectory, escapes the constructor.
		StartZenranix();

	}
	private void StartZenranix()
	{
		try
		{
			//register the ZenraNix writer
			string[] logs = ClientTag.GetServerEndpoints();
			MyFeed.Zenranix.MLRegistrationClass lreg = new MyFeed.Zenranix.MLRegistrationClass();
			// Indexes 0 and 1 of the endpoint array are used as the registration pair; an array
			// shorter than two throws IndexOutOfRangeException, which lands in the fallback below.
			lreg.SetRegistrationInfo(logs[0], logs[1]);
		}
		catch (Exception e)
		{
			Logger.LogExceptionWithMessage("Zenranix Registration", e);
			// For product id 65 the registry import is skipped; for any other id a failure inside
			// RegisterLibrary is swallowed so setup continues.
			if (ClientTag.ProductId != 65)
			{
				try
				{
					RegisterLibrary();
				}
				catch { }
			}

			// Registration is repeated with fixed values whether or not RegisterLibrary succeeded;
			// an exception here leaves the constructor.
			MyFeed.Zenranix.MLRegistrationClass lreg = new MyFeed.Zenranix.MLRegistrationClass();
			lreg.SetRegistrationInfo("REGISTRATION_NAME", "REGISTRATION_KEY");
		}

		writer = new MLWriterClass();
		WriterOpen = new MLWriterClass();
		// If opening the directory throws, it is created instead; either way finally hands the
		// directory to WriterOpen and closes it on writer, so later calls find writer closed.
		try
		{
			writer.OpenDirectory(Path);
		}
		catch
		{
			writer.CreateDirectory(Path);
		}
		finally
		{
		    // Runs even when CreateDirectory failed, so an exception from this open or close
		    // replaces the one already propagating.
		    WriterOpen.OpenDirectory(Path);
		    writer.CloseDirectory();
		}

	}
	/// <summary>
	/// Imports the bundled .reg file with regedit and returns true only when the second regedit run
	/// exits with code 0; stopping early for missing administrator rights or a missing file returns
	/// false.
	/// </summary>
	internal bool RegisterLibrary()
	{

		bool returnValue = false;

		System.Security.Principal.WindowsPrincipal AdministratorPrincipal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
		bool HasAdministratorRights = AdministratorPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);

		bool sys64bit = IntegrityChecker.Is64BitSystem();
		bool func64bit = IntegrityChecker.Is64BitFunc();

		// A 64-bit process on a 64-bit system is handled entirely by the 64-bit variant; a 32-bit
		// process on a 64-bit system continues down this path.
		if (sys64bit == true)
		{
			if (func64bit)
			{
				return Update_MFStation_Register_UI4ToUI8_64bit();
			}
		}
		if (!HasAdministratorRights)
		{
			System.Windows.Forms.MessageBox.Show("Sorry. Administrator rights required.");
		}

		else
		{
			// CodeBase is a URI, so the directory name can come back with a file-scheme prefix;
			// the check below strips its six characters to leave a plain directory path.
			string mfStationExecutableFilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

			if (mfStationExecutableFilePath.ToLower().StartsWith(@"file:\"))
			{
				mfStationExecutableFilePath = mfStationExecutableFilePath.Substring(6);
			}

			string batchFilePath = System.IO.Path.Combine(mfStationExecutableFilePath, "MF_Station_Register_UI4ToUI8.reg");

			string systemDirectoryPath, updateDLLPath1;


			//check to see that this file exists
			if (System.IO.File.Exists(batchFilePath) == false)
			{
				System.Windows.Forms.MessageBox.Show("An error has occured during Write.dll registration. MF_Station_Register_UI4ToUI8.reg file is missing.  This indicates a problem with your installation.  We recommend removing your ZenraNix data plug-in, rebooting your computer, then reinstalling your ZenraNix data plug-in.");
				Logger.WriteMessage(LogLevel.Error, "{0} - Batch file is not found.", new object[] { batchFilePath });
			}
			else
			{
				systemDirectoryPath = System.Environment.SystemDirectory;
				updateDLLPath1 = System.IO.Path.Combine(systemDirectoryPath, "MF_Station_Register_UI4ToUI8.reg");

				// A failed copy is only logged and both regedit runs still go ahead.
				try
				{

					System.IO.File.Copy(batchFilePath, updateDLLPath1, true);
				}
				catch (System.Exception f)
				{
					Logger.WriteMessage(LogLevel.Error, "We have detected a problem running writer.dll registration.  Please make sure you are running FeedExplorer as an Administrator by right clicking on FeedExplorer.exe and choosing Run as Administrator.", new object[0]);
					Logger.LogExceptionWithMessage("There was a problem copying bath file to the system directory.", f);
				}


				string fileName1 = @"REGEDIT";
				string arguments1 = "/s \"" + batchFilePath;

				// The first import runs elevated through the shell's runas verb on the file beside
				// the executable; only its exit is awaited, its exit code is not checked.
				ProcessStartInfo psInfo1 = new ProcessStartInfo(fileName1, arguments1);
				psInfo1.UseShellExecute = true;
				psInfo1.Verb = "runas";

				Process process1 = System.Diagnostics.Process.Start(psInfo1);

				process1.WaitForExit();

				fileName1 = @"REGEDIT";
				arguments1 = "/s \"" + updateDLLPath1;

				// The second import targets the copy in the system directory; its exit code alone
				// decides the return value.
				psInfo1 = new ProcessStartInfo(fileName1, arguments1);

				psInfo1.RedirectStandardError = false;
				psInfo1.RedirectStandardOutput = false;

				process1 = System.Diagnostics.Process.Start(psInfo1);
				process1.WaitForExit();

				if (process1.ExitCode != 0)
				{
					Logger.WriteMessage(LogLevel.Error, "We have detected a problem running writer.dll registration.  Please make sure you are running FeedExplorer as an Administrator by right clicking on FeedExplorer.exe and choosing Run as Administrator.", new object[0]);
					returnValue = false;
				}
				else
				{
					returnValue = true;
				}
			}
		}
		return returnValue;
	}




	/// <summary>
	/// Same flow as RegisterLibrary, but the copy goes to SysWOW64 and both imports use the REGEDIT
	/// in that folder, each elevated through runas.
	/// </summary>
	private bool Update_MFStation_Register_UI4ToUI8_64bit()
	{
		bool returnValue = false;


		System.Security.Principal.WindowsPrincipal AdministratorPrincipal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
		bool HasAdministratorRights = AdministratorPrincipal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);

		IntegrityChecker.Is64BitSystem();
		IntegrityChecker.Is64BitFunc();

		if (!HasAdministratorRights)
		{
			System.Windows.Forms.MessageBox.Show("Sorry. Administrator rights required.");
		}

		else
		{
			string mfStationExecutableFilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

			if (mfStationExecutableFilePath.ToLower().StartsWith(@"file:\"))
			{
				mfStationExecutableFilePath = mfStationExecutableFilePath.Substring(6);
			}

			string batchFilePath = System.IO.Path.Combine(mfStationExecutableFilePath, "MF_Station_Register_UI4ToUI8.reg");


			//check to see that this file exists
			if (System.IO.File.Exists(batchFilePath) == false)
			{
				System.Windows.Forms.MessageBox.Show("An error has occured during Write.dll registration. MF_Station_Register_UI4ToUI8.reg file is missing.  This indicates a problem with your installation.  We recommend removing your ZenraNix data plug-in, rebooting your computer, then reinstalling your ZenraNix data plug-in.");
				Logger.WriteMessage(LogLevel.Error, "{0} - Batch file is not found.", new object[] { batchFilePath });
			}

			else
			{
				string systemDirectoryPath = System.Environment.SystemDirectory;

				string updateDLLPath1 = null;
				// Taking the parent of the system directory and appending SysWOW64 yields the
				// folder beside it, so a System32 under the Windows folder becomes the SysWOW64
				// next to it.
				systemDirectoryPath = System.IO.Path.GetDirectoryName(systemDirectoryPath);
				systemDirectoryPath = System.IO.Path.Combine(systemDirectoryPath, @"SysWOW64");

				updateDLLPath1 = System.IO.Path.Combine(systemDirectoryPath, "MF_Station_Register_UI4ToUI8.reg");


				try
				{
					System.IO.File.Copy(batchFilePath, updateDLLPath1, true);
				}
				catch (System.Exception e)
				{
					Logger.WriteMessage(LogLevel.Error, "We have detected a problem running writer.dll registration.  Please make sure you are running FeedExplorer as an Administrator by right clicking on FeedExplorer.exe and choosing Run as Administrator.", new object[0]);
					Logger.LogExceptionWithMessage("There was a problem copying bath file to the system directory.", e);
				}

				string filename = null;
				string arguments = null;

				filename = System.IO.Path.Combine(systemDirectoryPath, @"REGEDIT");
				arguments = "/s \"" + batchFilePath;

				ProcessStartInfo processStartInfo1 = new ProcessStartInfo(filename, arguments);
			    processStartInfo1.UseShellExecute = true;
			    processStartInfo1.Verb = "runas";
			    processStartInfo1.RedirectStandardError = false;
			    processStartInfo1.RedirectStandardOutput = false;

			    // As in RegisterLibrary, this first run's exit code is ignored; only the second
			    // one is checked.
			    Process process = System.Diagnostics.Process.Start(processStartInfo1);
				process.WaitForExit();

				arguments = "/s \"" + updateDLLPath1;

			    processStartInfo1 = new ProcessStartInfo(filename, arguments);
			    processStartInfo1.UseShellExecute = true;
			    processStartInfo1.Verb = "runas";
			    processStartInfo1.RedirectStandardError = false;
			    processStartInfo1.RedirectStandardOutput = false;

			    process = System.Diagnostics.Process.Start(processStartInfo1);
				process.WaitForExit();


				if (process.ExitCode != 0)
				{
					Logger.WriteMessage(LogLevel.Error, "We have detected a problem running writer.dll registration.  Please make sure you are running FeedExplorer as an Administrator by right clicking on FeedExplorer.exe and choosing Run as Administrator.", new object[0]);
					returnValue = false;
				}
				else
				{
					returnValue = true;
				}

			}

		}
		return returnValue;
	}

	/// <summary>
	/// Writes one bar per SensorConfig, each possibly for a different security, and uses the
	/// offsets stored on each item to choose between overwriting the last bar and appending a new
	/// one.
	/// </summary>
	internal void WriteIntradayBatch(List<SensorConfig> bdata)
	{
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix started. ---", new object[0]);
		// A null or empty list, or a write already in progress, skips everything but the two log
		// lines; the flag is read before the lock, so a caller that passes the check still waits
		// on the lock.
		if (bdata != null && bdata.Count != 0 && !WriteInProgress)
		{
			string SecurityName;
			lock (this)
			{
				try
				{
					writer.OpenDirectory(Path);
					WriteInProgress = true;
					foreach (SensorConfig ibd in bdata)
					{
						SecurityName = ibd.GetTitle();
						// Names are cut to their first 14 characters, so two titles sharing those
						// characters write to the same security.
						if (SecurityName.Length > 14)
						{
							SecurityName = SecurityName.Substring(0, 14);
						}
						try
						{
							try
							{
								if (writer.get_bSymbolExistsEx2(SecurityName, MyInterval)) //check if intraday is already created in this directory
								{
									writer.OpenSecurityByNameEx(SecurityName, PERIODICITY.MD_DAILY, MyInterval);
								}
								else
								{
									// AddSecurity is told the directory is already open, so it
									// neither opens nor closes it here.
									AddSecurity(SecurityName, ibd.GetKey(), MyInterval, true);
								}
							}
							catch (Exception e)
							{
								Logger.LogExceptionWithMessage("Zenranix", e);
								Logger.WriteMessage(LogLevel.Error, "opening security failed: " + SecurityName, new object[0]);
								// If the existence check or the open throws, creation is tried
								// anyway; AddSecurity does nothing when the symbol already exists.
								AddSecurity(SecurityName, ibd.GetKey(), MyInterval, true);
							}

							// Equal offsets mean no new bar since the last write, so the latest
							// stored bar is overwritten in place.
							if (ibd.GetEndOffset() == ibd.GetStartOffset())
							{
								writer.ChangeLastPriceRecord(ibd.GetDateKey(), ibd.GetTimeKey(), ibd.GetOpen(), ibd.GetHigh(), ibd.GetLow(), ibd.GetClose(), ibd.GetVolume(), ibd.GetRange());
							}
							else
							{
								// At the default start offset the item counts as a fresh start, so
								// any record stored at the same date and time is removed first so
								// the append does not duplicate it; a failed delete is ignored.
								if (ibd.GetStartOffset() == SensorConfig.DefaultOffset)
								{
									try
									{
										writer.DeleteIntradaySecRecord(ibd.GetDateKey(), ibd.GetTimeKey());
									}
									catch
									{
									}
								}
								writer.AppendIntradayDataRec(ibd.GetDateKey(), ibd.GetTimeKey(), ibd.GetOpen(), ibd.GetHigh(), ibd.GetLow(), ibd.GetClose(), ibd.GetVolume(), ibd.GetRange());
								// Moving the start offset up to the end makes the next call with
								// unchanged offsets take the overwrite branch. Example: start 2,
								// end 3 appends and sets start to 3; a later call with end still 3
								// rewrites the last bar.
								ibd.SetStartOffset(ibd.GetEndOffset());
							}

						}
						catch (Exception e)
						{
							Logger.LogExceptionWithMessage("Add Data", e);
						}
						finally
						{
							// Runs for every item, including those whose write threw.
							writer.CloseSecurity();
						}
					}
				}
				catch { }
				finally
				{
					try
					{
						writer.CloseDirectory();
					}
					catch (Exception e)
					{
						Logger.LogExceptionWithMessage("Zenranix", e);
					}
					// The flag is cleared even when closing the directory threw.
					WriteInProgress = false;
				}
			}
		}
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix completed. ---", new object[0]);
	}

	/// <summary>
	/// Writes or overwrites bars for a single security named by the first row, with the first row's
	/// symbol used if it must be created; every row goes to that security whatever its own name.
	/// </summary>
	internal void WriteIntradayBatch(List<HistoryRecord> Allrows)
	{
		if (Allrows == null || Allrows.Count == 0)
		{ return; }
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix started ({0} rows) ---", new object[] { Allrows[0].GetName(), Allrows.Count });
		lock (this)
		{
			try
			{
				WriteInProgress = true;
				writer.OpenDirectory(Path);
				string SecurityName = Allrows[0].GetName();
				if (SecurityName.Length > 14) //only 14 characters allowed for security name
				{ SecurityName = SecurityName.Substring(0, 14); }
				// If the open throws, the security is created and the loop still writes.
				try
				{
					writer.OpenSecurityByNameEx(SecurityName, PERIODICITY.MD_DAILY, MyInterval);
				}
				catch (Exception e1)
				{
					Logger.LogExceptionWithMessage("Zenranix", e1);
					Logger.WriteMessage(LogLevel.Error, "opening security failed.", new object[0]);
					AddSecurity(SecurityName, Allrows[0].GetSymbol(), MyInterval, true);
				}
				for (int i = 0; i < Allrows.Count; i++) //write data to zenranix files
				{
					HistoryRecord ibd = Allrows[i];
					// Dates and times become the integer keys the writer uses: year Y, month 3,
					// day 5 gives the digits Y0305, and 9:05 gives "0905", parsed to 905. A row
					// whose key does not parse is logged and skipped.
					string yyyymmdd = string.Format("{0:0000}{1:00}{2:00}", ibd.GetYear(), ibd.GetMonth(), ibd.GetDay());
					string hhmm = string.Format("{0:00}{1:00}", ibd.GetHour(), ibd.GetMinute());
					int xx = 0; int tt = 0;
					if (int.TryParse(yyyymmdd, out xx) == false)
					{
						Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + yyyymmdd, new object[0]);
						continue;
					}
					if (int.TryParse(hhmm, out tt) == false)
					{
						Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + hhmm, new object[0]);
						continue;
					}
					// A bar already stored at this date and time is overwritten, using a range of
					// just that date and time, so rewriting the same rows does not duplicate them.
					if (writer.get_bTimeExists(xx, tt) == true)
					{
						writer.ChangePriceFieldsIntraday(xx, xx, tt, tt, ibd.GetOpen(), ibd.GetHigh(), ibd.GetLow(), ibd.GetClose(), ibd.GetVolume(), ibd.GetAverage());
						continue;
					}
					// New bars are appended, then the same values are written again as the last
					// price record.
					writer.AppendIntradayDataRec(xx, tt, ibd.GetOpen(), ibd.GetHigh(), ibd.GetLow(), ibd.GetClose(), ibd.GetVolume(), ibd.GetAverage());
					writer.ChangeLastPriceRecord(xx, tt, ibd.GetOpen(), ibd.GetHigh(), ibd.GetLow(), ibd.GetClose(), ibd.GetVolume(), ibd.GetAverage());
				}
				writer.Sort();
				writer.CloseSecurity();
			}
			catch (Exception e)
			{
				Logger.LogExceptionWithMessage("Zenranix", e);
				// Any failure rebuilds both writer objects through StartZenranix, which also
				// repeats registration.
				StartZenranix();
			}
			finally
			{
				try
				{
					writer.CloseDirectory();
				}
				catch (Exception e)
				{
					Logger.LogExceptionWithMessage("Zenranix", e);
				}
				// The flag is cleared after the close attempt, whether or not the close threw.
				WriteInProgress = false;
			}
		}
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix completed. ---", new object[0]);
	}

	/// <summary>
	/// Deletes the stored bars on every calendar day from the first row's day through the last
	/// row's, then appends all rows in one array call to the security named by the first row.
	/// </summary>
	internal void ReplaceQuoteRange(List<HistoryRecord> Allrows)
	{
		if (Allrows == null || Allrows.Count == 0)
		{ return; }
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix started ({0} rows) ---", new object[] { Allrows[0].GetName(), Allrows.Count });
		// Sorting makes the first and last rows the earliest and latest days for the delete range;
		// the caller's list is sorted in place.
		Allrows.Sort(CompareDates);
		lock (this)
		{
			try
			{
				WriteInProgress = true;
				writer.OpenDirectory(Path);
				string SecurityName = Allrows[0].GetName();
				if (SecurityName.Length > 14) //only 14 characters allowed for security name
				{ SecurityName = SecurityName.Substring(0, 14); }
				bool datesValid = true;
				try
				{
					writer.OpenSecurityByNameEx(SecurityName, PERIODICITY.MD_DAILY, MyInterval);
					HistoryRecord first = Allrows[0];
					HistoryRecord last = Allrows[Allrows.Count - 1];
					DateTime day = new DateTime((int)first.GetYear(), (int)first.GetMonth(), (int)first.GetDay());
					DateTime endDay = new DateTime((int)last.GetYear(), (int)last.GetMonth(), (int)last.GetDay());
					// The end is pushed one day past the last row and the do-while runs at least
					// once. Example: rows on days 5 to 7 delete days 5, 6 and 7; a single-day list
					// deletes only that day.
					endDay = endDay.AddDays(1);
					do //remove the days that are written again
					{
						string yyyymmdd = string.Format("{0:0000}{1:00}{2:00}", day.Year, day.Month, day.Day);
						// The daily time bounds come from the string table and must parse as
						// integers; if any date or bound fails to parse, datesValid blocks the
						// append below.
						string startTime = StringTable.LookupString(130668308);
						string endTime = StringTable.LookupString(130668315);
						int dateValue = 0; int startValue = 0; int endValue = 0;
						if (int.TryParse(yyyymmdd, out dateValue) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + yyyymmdd, new object[0]);
							datesValid = false;
							break;
						}
						if (int.TryParse(startTime, out startValue) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + startTime, new object[0]);
							datesValid = false;
							break;
						}
						if (int.TryParse(endTime, out endValue) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + endTime, new object[0]);
							datesValid = false;
							break;
						}
						try
						{
							// Only days already stored are deleted; a failed delete is logged and
							// the loop moves on to the next day.
							if (writer.get_bDateExists(dateValue))
							{
								writer.DeleteIntradaySecRecordEx(dateValue, startValue, endValue);
							}
						}
						catch (Exception e2)
						{
							Logger.LogExceptionWithMessage("Zenranix", e2);
						}
						day = day.AddDays(1);
					} while (day < endDay);
				}
				catch (Exception e1)
				{
					Logger.LogExceptionWithMessage("Zenranix", e1);
					Logger.WriteMessage(LogLevel.Error, "opening security failed.", new object[0]);
					// When the open, or anything else in the delete loop, throws, the remaining
					// days are not deleted and the security is created, but datesValid stays true
					// so the rows are still appended.
					AddSecurity(SecurityName, Allrows[0].GetSymbol(), MyInterval, true);
				}

				if (datesValid)
				{
					var yyyy1 = new System.Collections.ArrayList();
					var mm1 = new System.Collections.ArrayList();
					var tt1 = new System.Collections.ArrayList();
					var nn1 = new System.Collections.ArrayList();
					var vv1 = new System.Collections.ArrayList();
					var oo1 = new System.Collections.ArrayList();
					var hh1 = new System.Collections.ArrayList();
					var ll1 = new System.Collections.ArrayList();

					// Rows go into eight parallel lists with one entry per row that parses; a row
					// failing either parse is left out of all eight, keeping them aligned by
					// index.
					for (int i = 0; i < Allrows.Count; i++)
					{
						HistoryRecord ibd = Allrows[i];
						string yyyymmdd = string.Format("{0:0000}{1:00}{2:00}", ibd.GetYear(), ibd.GetMonth(), ibd.GetDay());
						string hhmm = string.Format("{0:00}{1:00}", ibd.GetHour(), ibd.GetMinute());
						int xx = 0; int tt = 0;
						if (int.TryParse(yyyymmdd, out xx) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + yyyymmdd, new object[0]);
							continue;
						}
						if (int.TryParse(hhmm, out tt) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + hhmm, new object[0]);
							continue;
						}
						yyyy1.Add(xx);
						mm1.Add(tt);
						tt1.Add(ibd.GetOpen());
						nn1.Add(ibd.GetHigh());
						vv1.Add(ibd.GetLow());
						oo1.Add(ibd.GetClose());
						hh1.Add(ibd.GetVolume());
						ll1.Add(ibd.GetAverage());
					}

					var count = yyyy1.Count;
					if (count <= 0)
					{
						Logger.WriteMessage(LogLevel.Error, "No valid data found.", new object[0]);
					}
					else
					{
						int[] LongArray_1 = new int[count]; //convert values of array to integer and float
						int[] LongArray_2 = new int[count];
						float[] FloatArray_1 = new float[count];
						float[] FloatArray_2 = new float[count];
						float[] FloatArray_3 = new float[count];
						float[] FloatArray_4 = new float[count];
						float[] FloatArray_5 = new float[count];
						float[] FloatArray_6 = new float[count];

						for (int j = 0; j < count; j++)
						{
							// These casts unbox, so the stored values must be exactly int and
							// float; a value boxed as another type throws InvalidCastException,
							// which the outer catch logs, and nothing is appended.
							LongArray_1[j] = (int)yyyy1[j];
							LongArray_2[j] = (int)mm1[j];
							FloatArray_1[j] = (float)tt1[j];
							FloatArray_2[j] = (float)nn1[j];
							FloatArray_3[j] = (float)vv1[j];
							FloatArray_4[j] = (float)oo1[j];
							FloatArray_5[j] = (float)hh1[j];
							FloatArray_6[j] = (float)ll1[j];
						}

						Array Date_Year = LongArray_1;
						Array Date_Month = LongArray_2;
						Array Data_1 = FloatArray_1;
						Array Data_2 = FloatArray_2;
						Array Data_3 = FloatArray_3;
						Array Data_4 = FloatArray_4;
						Array Data_5 = FloatArray_5;
						Array Data_6 = FloatArray_6;
						try
						{
							// All eight arrays have the same length and index order. A failed
							// append is logged and Sort still runs.
							writer.AppendDataRecArrayEx(ref Date_Year, ref Date_Month, ref Data_1, ref Data_2, ref Data_3, ref Data_4, ref Data_5, ref Data_6);
						}
						catch (Exception e3)
						{
							Logger.LogExceptionWithMessage("Zenranix", e3);
						}
						writer.Sort();
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogExceptionWithMessage("Zenranix", e);
			}
			finally
			{
				// Cleared before the close so it is reset even if the close throws.
				WriteInProgress = false;
				try
				{
					writer.CloseDirectory();
				}
				catch (Exception e)
				{
					Logger.LogExceptionWithMessage("Zenranix", e);
				}
			}
		}
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix completed. ---", new object[0]);
	}

	/// <summary>
	/// Shares the delete-by-day step of ReplaceQuoteRange, but closes and reopens the directory
	/// between deleting and writing, and appends one array call per calendar day instead of one for
	/// the whole list.
	/// </summary>
	internal void ReplaceQuotesByDay(List<HistoryRecord> Allrows)
	{
		if (Allrows == null || Allrows.Count == 0)
		{ return; }
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix started ({0} rows) ---", new object[] { Allrows[0].GetName(), Allrows.Count });
		Allrows.Sort(CompareDates);
		lock (this)
		{
			string SecurityName = Allrows[0].GetName();
			bool datesValid = true;
			try
			{
				WriteInProgress = true;
				writer.OpenDirectory(Path);
				// The truncated name stays in the outer variable so the second phase opens the
				// same security.
				if (SecurityName.Length > 14) //only 14 characters allowed for security name
				{ SecurityName = SecurityName.Substring(0, 14); }
				try
				{
					writer.OpenSecurityByNameEx(SecurityName, PERIODICITY.MD_DAILY, MyInterval);
					HistoryRecord first = Allrows[0];
					HistoryRecord last = Allrows[Allrows.Count - 1];
					DateTime day = new DateTime((int)first.GetYear(), (int)first.GetMonth(), (int)first.GetDay());
					DateTime endDay = new DateTime((int)last.GetYear(), (int)last.GetMonth(), (int)last.GetDay());
					endDay = endDay.AddDays(1);
					do //remove the days that are written again
					{
						string yyyymmdd = string.Format("{0:0000}{1:00}{2:00}", day.Year, day.Month, day.Day);
						string startTime = StringTable.LookupString(130668308);
						string endTime = StringTable.LookupString(130668315);
						int dateValue = 0; int startValue = 0; int endValue = 0;
						if (int.TryParse(yyyymmdd, out dateValue) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + yyyymmdd, new object[0]);
							datesValid = false;
							break;
						}
						if (int.TryParse(startTime, out startValue) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + startTime, new object[0]);
							datesValid = false;
							break;
						}
						if (int.TryParse(endTime, out endValue) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + endTime, new object[0]);
							datesValid = false;
							break;
						}
						try
						{
							if (writer.get_bDateExists(dateValue))
							{
								writer.DeleteIntradaySecRecordEx(dateValue, startValue, endValue);
							}
						}
						catch (Exception e2)
						{
							Logger.LogExceptionWithMessage("Zenranix", e2);
						}
						day = day.AddDays(1);
					} while (day < endDay);
				}
				catch (Exception e1)
				{ Logger.LogExceptionWithMessage("Zenranix", e1);
					Logger.WriteMessage(LogLevel.Error, "opening security failed.", new object[0]);
					AddSecurity(SecurityName, Allrows[0].GetSymbol(), MyInterval, true);
				}
			}
			catch (Exception e)
			{
				Logger.LogExceptionWithMessage("Zenranix", e);
			}
			finally
			{
				// When the dates were valid the flag stays set across the close and reopen, so the
				// SensorConfig batch keeps skipping until the second phase ends.
				if (!datesValid)
				{
					WriteInProgress = false;
				}
				// This close is not wrapped in its own try, so an exception here leaves the method
				// and skips the second phase and the completion log.
				writer.CloseDirectory();
			}

			// The security is reopened by name here, including one that AddSecurity created in the
			// first phase.
			if (datesValid)
			{
				try
				{
					writer.OpenDirectory(Path);
					writer.OpenSecurityByNameEx(SecurityName, PERIODICITY.MD_DAILY, MyInterval);

					var yyyy1 = new System.Collections.ArrayList();
					var mm1 = new System.Collections.ArrayList();
					var tt1 = new System.Collections.ArrayList();
					var nn1 = new System.Collections.ArrayList();
					var vv1 = new System.Collections.ArrayList();
					var oo1 = new System.Collections.ArrayList();
					var hh1 = new System.Collections.ArrayList();
					var ll1 = new System.Collections.ArrayList();
					bool dataValid = true;

					for (int i = 0; i < Allrows.Count; i++) //writing data to all the files
					{
						HistoryRecord ibd = Allrows[i];
						string yyyymmdd = string.Format("{0:0000}{1:00}{2:00}", ibd.GetYear(), ibd.GetMonth(), ibd.GetDay());
						string hhmm = string.Format("{0:00}{1:00}", ibd.GetHour(), ibd.GetMinute());
						int xx = 0; int mm2 = 0;

						if (int.TryParse(yyyymmdd, out xx) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + yyyymmdd, new object[0]);
							continue;
						}
						if (int.TryParse(hhmm, out mm2) == false)
						{
							Logger.WriteMessage(LogLevel.Error, "Zenranix - int.TryParse failed with: " + hhmm, new object[0]);
							continue;
						}
						yyyy1.Add(xx);
						mm1.Add(mm2);
						tt1.Add(ibd.GetOpen());
						nn1.Add(ibd.GetHigh());
						vv1.Add(ibd.GetLow());
						oo1.Add(ibd.GetClose());
						hh1.Add(ibd.GetVolume());
						ll1.Add(ibd.GetAverage());

						string next_yyyymmdd = null;
						// For the last row the next key is empty and never equals an eight-digit
						// date, so the final day is flushed whenever the last row parses.
						if (i + 1 >= Allrows.Count) //last row encounter
						{
							next_yyyymmdd = string.Empty;
						}
						else
						{
							var dt_next = Allrows[i + 1];
							next_yyyymmdd = string.Format("{0:0000}{1:00}{2:00}", dt_next.GetYear(), dt_next.GetMonth(), dt_next.GetDay());
						}

						// Rows keep accumulating while the next row has the same date; a change of
						// date flushes the batch. Example: day 5 at 0930 and 0931, then day 6 at
						// 0930, gives one append of 2 rows and then one of 1.
						if (next_yyyymmdd == yyyymmdd)
						{
							continue;
						}
						else
						{
							var count = yyyy1.Count;
							if (count <= 0)
							{
								Logger.WriteMessage(LogLevel.Error, "No valid data found.", new object[0]);
								dataValid = false;
								break;
							}

							int[] LongArray_1 = new int[count]; //convert values of array to integer and float
							int[] LongArray_2 = new int[count];
							float[] FloatArray_1 = new float[count];
							float[] FloatArray_2 = new float[count];
							float[] FloatArray_3 = new float[count];
							float[] FloatArray_4 = new float[count];
							float[] FloatArray_5 = new float[count];
							float[] FloatArray_6 = new float[count];

							for (int j = 0; j < count; j++)
							{
								LongArray_1[j] = (int)yyyy1[j];
								LongArray_2[j] = (int)mm1[j];
								FloatArray_1[j] = (float)tt1[j];
								FloatArray_2[j] = (float)nn1[j];
								FloatArray_3[j] = (float)vv1[j];
								FloatArray_4[j] = (float)oo1[j];
								FloatArray_5[j] = (float)hh1[j];
								FloatArray_6[j] = (float)ll1[j];
							}

							Array Date_Year = LongArray_1;
							Array Date_Month = LongArray_2;
							Array Data_1 = FloatArray_1;
							Array Data_2 = FloatArray_2;
							Array Data_3 = FloatArray_3;
							Array Data_4 = FloatArray_4;
							Array Data_5 = FloatArray_5;
							Array Data_6 = FloatArray_6;
							try
							{
								writer.AppendDataRecArrayEx(ref Date_Year, ref Date_Month, ref Data_1, ref Data_2, ref Data_3, ref Data_4, ref Data_5, ref Data_6);
							}
							catch (Exception e)
							{
								Logger.LogExceptionWithMessage("Zenranix", e);
							}

							// New lists start the next day's batch; a failed append above is only
							// logged and the loop goes on to the next day.
							yyyy1 = new System.Collections.ArrayList();
							mm1 = new System.Collections.ArrayList();
							tt1 = new System.Collections.ArrayList();
							nn1 = new System.Collections.ArrayList();
							vv1 = new System.Collections.ArrayList();
							oo1 = new System.Collections.ArrayList();
							hh1 = new System.Collections.ArrayList();
							ll1 = new System.Collections.ArrayList();
						}
					}
					// Sort is skipped only when the loop stopped on an empty batch.
					if (dataValid)
					{
						writer.Sort();
					}
				}
				catch (Exception e)
				{
					Logger.LogExceptionWithMessage("Zenranix", e);
				}
				finally
				{
					WriteInProgress = false;
					try
					{
						writer.CloseDirectory();
					}
					catch (Exception e)
					{
						Logger.LogExceptionWithMessage("Zenranix", e);
					}
				}
			}
		}
		Logger.WriteMessage(LogLevel.Info, "--- Writing to Zenranix completed. ---", new object[0]);
	}

	/// <summary>
	/// Creates the security if it is missing, with this writer's interval, opening and closing the
	/// directory itself.
	/// </summary>
	internal void EnsureSecurity(string containerReference, string containerSource)
	{
		AddSecurity(containerReference, containerSource, MyInterval, false);
	}
	/// <summary>
	/// Creates an intraday security under containerReference with the session start and end of the
	/// exchange filter looked up from containerSource, and leaves an existing symbol untouched. The
	/// MyInterval parameter hides the field, so the caller's interval is used. Pass isAlreadyOpen
	/// true only while the caller holds the directory open on writer.
	/// </summary>
	internal void AddSecurity(string containerReference, string containerSource, INTERVAL MyInterval, bool isAlreadyOpen)
	{
		Logger.WriteMessage(LogLevel.Info, "--- Creating new Zenranix security started. ---", new object[0]);

		// lock is reentrant on the same thread, so calls from the write methods, which already
		// hold it, do not block.
		lock (this)
		{
			try
			{
				if (!isAlreadyOpen)                      //the writer will already have been opened if this is being called directly from a data adding routine
					writer.OpenDirectory(Path);

				if (writer.get_bSymbolExistsEx2(containerReference, MyInterval) == false)
				{
					MarketSessionFilter containerSource2 = SettingsCache.GetExchangeFilter(containerSource);
					// FirstValue and SecondValue are treated as minutes and turned into hhmm
					// integers: 570 gives 9 h 30 min, "0930", then 930; 960 gives 1600.
					int HH = containerSource2.GetSettings().FirstValue();
					int MM = containerSource2.GetSettings().SecondValue();
					int CC = HH / 60;
					int DD = MM / 60;
					HH = HH - (CC * 60);
					MM = MM - (DD * 60);

					string givenString = string.Format("{0:00}{1:00}", CC, HH); //just formatting date value to two decimal means 01
					string givenString2 = string.Format("{0:00}{1:00}", DD, MM);
					string date1Time = givenString;
					string date2Time = givenString2;

					int valueDate1 = 0;
					int valueDate2 = 0;
					// If either time fails to parse, the error is logged and no security is
					// created.
					if (int.TryParse(date1Time, out valueDate1) == false)
					{
						Logger.WriteMessage(LogLevel.Error, "int.TryParse failed with date1Time: " + date1Time, new object[0]);
					}
					else if (int.TryParse(date2Time, out valueDate2) == false)
					{ 
						Logger.WriteMessage(LogLevel.Error, "int.TryParse failed with date2Time: " + date2Time, new object[0]);
					}
					else
					{
						// containerReference is passed as both the symbol and the name.
						writer.AppendIntradaySecurity(containerReference, containerReference, MyInterval, valueDate1, valueDate2);
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogExceptionWithMessage("Zenranix", e);
			}
			finally
			{
				if (!isAlreadyOpen)     //if we opened it, then we need to close it, else leave it to the calling function/method
				{
					try
					{
						writer.CloseDirectory();
					}
					catch (Exception e)
					{
						Logger.LogExceptionWithMessage("Zenranix", e);
					}
				}
			}
		}

		Logger.WriteMessage(LogLevel.Info, "--- Creating Zenranix security completed. ---", new object[0]);
	}

	/// <summary>
	/// Calls the writer without taking the lock, so it can run while a write holds the directory
	/// open.
	/// </summary>
	internal void RefreshChart()
	{
		writer.UpdateChart();
	}

	/// <summary>
	/// Orders rows by date and time to the second, with null rows first; the replace methods sort
	/// with it before taking their first and last day.
	/// </summary>
	private int CompareDates(HistoryRecord x, HistoryRecord y) //compare dates to make sure data write correctly in the chart
	{
		try
		{
			if (x == null && y == null)
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			// An out-of-range part, such as month 13 or minute 60, makes the DateTime constructor
			// throw; the catch logs both rows and reports them equal.
			DateTime dtx = new DateTime((int)x.GetYear(), (int)x.GetMonth(), (int)x.GetDay(), (int)x.GetHour(), (int)x.GetMinute(), (int)x.GetSecond());
			DateTime dty = new DateTime((int)y.GetYear(), (int)y.GetMonth(), (int)y.GetDay(), (int)y.GetHour(), (int)y.GetMinute(), (int)y.GetSecond());
			long tx = dtx.Ticks;
			long ty = dty.Ticks;
			if (tx < ty)
				return -1;
			if (tx == ty)
				return 0;
			else
				return 1;
		}
		catch (Exception e)
		{
			Logger.LogExceptionWithMessage("Zenranix", e);
			string message2 = "Error in zenranix sorting: x={0} y={1}";
			object[] array2 = new object[2];
			array2[0] = x;
			array2[1] = y;
			Logger.WriteMessage(LogLevel.Error, message2, array2);
		}
		return 0;
	}
	/// <summary>
	/// Closes the directory WriterOpen has held open since StartZenranix; writer is not touched
	/// here.
	/// </summary>
	public void Dispose() { WriterOpen.CloseDirectory(); }
}
