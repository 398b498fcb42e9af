using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Management;

using METALIBLib;

	sealed class HostFingerprint
		{
			public static bool DetectVirtualEnvironment()
		    {
		        bool IsSpecialCase = false;
		        List<string> nics = GetEthernetAdapterNames();
		        string strMotherBoard = null;
		        string strSystemDev = null;

		        string strDiskSerialNo = GetDiskSerialNumbers();
		        string strCPUProcessorID = GetProcessorId();

		        ReadBoardIdentifiers(out strMotherBoard, out strSystemDev);

		        nics.Add(strMotherBoard);
		        nics.Add(strSystemDev);
		        nics.Add(strDiskSerialNo);
		        nics.Add(strCPUProcessorID);

		        foreach (string strFingerprintMethodResult in nics)
				{
					IsSpecialCase = ContainsVirtualToken(strFingerprintMethodResult);
					if (IsSpecialCase)
					{
						return IsSpecialCase;
					}
				}

		        Logger.WriteMessage(LogLevel.Error, "Can't find Invalid FingerPrintMethodResult. %s", IsSpecialCase);
		        return IsSpecialCase;
		    }

		    public static List<string> GetEthernetAdapterNames()
		    {
		        List<string> nicList = new List<string>();
		        try
		        {
		           
		            NetworkInterface[] AdNics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
		 
		            foreach (NetworkInterface adapter in AdNics)
		            {
		                string adNicName = adapter.Description;
		                NetworkInterfaceType _type = adapter.NetworkInterfaceType;

		                if (_type == NetworkInterfaceType.Ethernet)
		                {
		                    nicList.Add(adNicName);
		                    Logger.WriteMessage(LogLevel.Error, "NicName:%s", adNicName);
		                }
		            }

		        }
		        catch(Exception ex)
		        {
		            Logger.LogExceptionWithMessage("Error GetNics", ex);
		        }
		        Logger.WriteMessage(LogLevel.Error, "GetNics:%s", string.Join(" ", nicList.ToArray()));
		        return nicList;
		    }

		    public static string GetDiskSerialNumbers()
		    {
		        string strSerialNo="";
		        try
		        {
		            using (ManagementObjectSearcher mgHDD = new ManagementObjectSearcher("Select * from Win32_DiskDrive"))
		            using (ManagementObjectCollection colHDD = mgHDD.Get())
		            {
		                foreach (ManagementObject moHDD in colHDD)
		                {
		                    strSerialNo += moHDD["SerialNumber"].ToString().ToLower();
		                }
		            }
		        }
		        catch (Exception ex)
		        {
		            Logger.LogExceptionWithMessage("Error GetHD_Serial_No", ex);
		        }
		        Logger.WriteMessage(LogLevel.Error, "GetHD_Serial_No:%s", strSerialNo);
		        return strSerialNo;
		    }
		    public static void ReadBoardIdentifiers(out string pc_Windows_volumeID, out string pc_System_volumeID)
		    {
		        pc_Windows_volumeID = string.Empty;
		        pc_System_volumeID = string.Empty;
		        try
		        {

		            using (ManagementObjectSearcher mgVolumeID = new ManagementObjectSearcher("Select * from Win32_LogicalDisk Where Caption='C:'"))
		            using (ManagementObjectCollection moVolumeIDs = mgVolumeID.Get())
		            {
		                foreach (ManagementObject moVolume in moVolumeIDs)
		                {
		                    pc_Windows_volumeID += moVolume["VolumeSerialNumber"].ToString().ToLower();
		                    pc_System_volumeID += moVolume["ProcessorId"].ToString().ToLower();
		                }
		            }
		        }
		        catch (Exception ex)
		        {
		            Logger.LogExceptionWithMessage("Error GetWindowsFolderSerial", ex);
		        }

		        Logger.WriteMessage(LogLevel.Error, "pc_Windows_volumeID:%s" , pc_Windows_volumeID);
		        Logger.WriteMessage(LogLevel.Error, "pc_System_volumeID:%s" , pc_System_volumeID);

		    }
		    public static string GetProcessorId()
		    {
		        string ProcessorId = "";
		        try
		        {
		            using (ManagementObjectSearcher cpuInfo = new ManagementObjectSearcher("Select * from Win32_Processor"))
		            using (ManagementObjectCollection cpuInfoCollection = cpuInfo.Get())
		            {
		                foreach (ManagementObject cpu_object in cpuInfoCollection)
		                {
		                    ProcessorId += cpu_object["ProcessorId"].ToString().ToLower();
		                }
		            }
		        }
		        catch
		        {
		        }
		        Logger.WriteMessage(LogLevel.Error, "GetProcessorId:%s",  ProcessorId);
		        return ProcessorId;
		    }

		    public static bool ContainsVirtualToken(string strWord)
		    {
		        bool IsSpecialCase = false;
		        string[] SpecialCases = new string[] { "oracle", "virtual", "parallel", "vmware", "hyperv","virtio","openvpn"
					,"nordlynx","virtual","oracle","hyperv",
		            "wireguard","hilgeth","pptp","vmnet"};

		        if (string.IsNullOrEmpty(strWord))
					return false;

		        strWord = strWord.ToLower();

		        foreach (string strItem in SpecialCases)
				{
					if (strWord.IndexOf(strItem) >= 0)
		            {
		                Logger.WriteMessage(LogLevel.Error, "Special case match found: {0}, strWord: {1}", strItem, strWord);
		                IsSpecialCase = true;
		                break;
		            }
		        }

		       return IsSpecialCase;
		    }

	}
	
	
	/// <summary>
	/// Help methods for calling into ZenraNix database
	/// </summary>
	sealed class ZenranixWriter2 : IDisposable
	{
		private bool _ZenraNixInitialized = false;
		private string _ZenraNixDirectory;
		private MLWriterClass _MLWriter;
		internal ZenranixWriter2(string dir)
		{
			_ZenraNixDirectory = dir;
			if (string.IsNullOrEmpty(_ZenraNixDirectory))
				return;
			
			if (!Directory.Exists(_ZenraNixDirectory))
				Directory.CreateDirectory(_ZenraNixDirectory);
			try
			{
				MyFeed.Zenranix.MLRegistrationClass _Registration = new MyFeed.Zenranix.MLRegistrationClass();
				_Registration.SetRegistrationInfo("Contoso Analytics", "ID=YOUR_REGISTRATION_ID");
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("Invalid registration: " + ex.Message + ". Please contact Contoso Analytics.");
				return;
			}
			//instance of MLWriter object
			_MLWriter = new MLWriterClass();
			
			try
			{
				_MLWriter.OpenDirectory(_ZenraNixDirectory);
			}
			catch (Exception)
			{
				_MLWriter.CreateDirectory(_ZenraNixDirectory);
			}
			_ZenraNixInitialized = true;
		}
		internal void ImportCsvFile(string filePath)
		{
			lock (this)
			{
				if (!_ZenraNixInitialized)
				{
					Logger.WriteMessage(LogLevel.Error, "ZenraNixHelper is not initialized!");
					return;
				}
				if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
				{
					Logger.WriteMessage(LogLevel.Error, "Invalid import file!");
					return;
				}

				//open file
				using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				using (var fr = new StreamReader(fs))
				{
					try
					{
						string line;
						string lastSymbol = null;
						int count = 0;
						while ((line = fr.ReadLine()) != null)
						{
							count++;
							Logger.WriteMessage(LogLevel.Info, "parsing line %s: %s", count, line);
							//validate string
							var segs = line.Split(new char[] { ',' });
							if (segs == null || segs.Length < 8)
							{
								Logger.WriteMessage(LogLevel.Error, "Invalid line: %s", line);
								continue;
							}

							//symbol
							var symbol = segs[0];

							//date: month/day/year
							var dates = segs[2].Split(new char[] { '/' });
							if (dates == null || dates.Length != 3)
							{
								Logger.WriteMessage(LogLevel.Error, "Invalid date: %s", line);
								continue;
							}
							if (dates[1].Length < 2)
								dates[1] = "0" + dates[1];
							if (dates[0].Length < 2)
								dates[0] = "0" + dates[0];
							var dstr = string.Format("{0}{1}{2}", dates[2], dates[0], dates[1]);
							int date = 0;
							if (!int.TryParse(dstr, out date))
							{
								Logger.WriteMessage(LogLevel.Error, "Invalid date: %s", line);
								continue;
							}

							//open, close, high, low, volume, interest
							var open = 0f;
							var close = 0f;
							var high = 0f;
							var low = 0f;
							float volume = 0f, interest = 0f;
							if (!float.TryParse(segs[3], out open))
							{
								Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE OPEN: %s", line);
								continue;
							}
							if (!float.TryParse(segs[4], out close))
							{
								Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE CLOSE: %s", line);
								continue;
							}
							if (!float.TryParse(segs[5], out high))
							{
								Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE HIGH: %s", line);
								continue;
							}
							if (!float.TryParse(segs[6], out low))
							{
								Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE LOW: %s", line);
								continue;
							}
							if (!float.TryParse(segs[7], out volume))
							{
								Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE VOLUME: %s", line);
								continue;
							}
							if (segs.Length > 8 && !float.TryParse(segs[8], out interest))
							{
								Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE INTEREST: %s", line);
							}

							//save to database
							if (symbol.Length > 14)
								symbol = symbol.Substring(0, 14);
							if (string.Compare(lastSymbol, symbol, true) != 0)
							{
								if (_MLWriter.get_bSymbolExistsEx(symbol, PERIODICITY.PER_DAY))
								{
									_MLWriter.OpenSecurityByName(symbol);
								}
								else
								{
									EnsureSecurity(symbol);
								}
							}

							//write price and volume
							if (_MLWriter.get_bDateExists(date))
							{
								_MLWriter.ChangePriceFields(date, date, 0, open, close, high, low,
									volume, interest);
							}
							else
							{
								_MLWriter.AppendDataRec(date, 0, open, close,
									high, low, volume, interest);
								_MLWriter.ChangeLastPriceRecord(date, 0, open, close, high, low,
									volume, interest);
							}
							lastSymbol = symbol;
						}
					}
					catch (Exception ex)
					{
						Logger.WriteMessage(LogLevel.Error, "FAILED TO PARSE LINE");
						Logger.LogExceptionWithMessage("FAILED TO PARSE LINE", ex);
					}
					finally
					{
						fr.Close();
						fs.Close();
						fs.Dispose();
					}
				}
			}
		}
		internal List<string> ReadSymbolList()
		{
			var _MLReader = new MLReaderClass();
			List<string> symbols = new List<string>();
			
			bool opened = false;
			try
			{
				_MLReader.OpenDirectory(_ZenraNixDirectory);
				opened = true;
				
				_MLReader.ReadMaster();
				while (_MLReader.iMaRecordsLeft > 0)
				{
					var symbol = _MLReader.sMaSecSymbol;
					_MLReader.ReadMaster();
					
					symbols.Add(symbol);
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage("GetSymbolsInFile", ex);
			}
			if (opened)
			{
				_MLReader.CloseDirectory();
			}
			
			return symbols;
		}
		internal void EnsureSecurity(string symbol)
		{
			Logger.WriteMessage(LogLevel.Info, "add security...");
			if (!_MLWriter.get_bSymbolExistsEx(symbol, PERIODICITY.PER_DAY))
			{
				_MLWriter.AppendSecurity(symbol, symbol, PERIODICITY.PER_DAY);
			}
			Logger.WriteMessage(LogLevel.Info, "end of add security...");
		}
		internal int[] GetDayDates(string symbol)
		{
			var _MLReader = new MLReaderClass();
			
			bool opened = false;
			int[] res = null;
			try
			{
				_MLReader.OpenDirectory(_ZenraNixDirectory);
				opened = true;
				
				if (_MLReader.get_bSymbolExists(symbol))
				{
					_MLReader.iStartIndex = 0;
					_MLReader.OpenSecurityBySymbol(symbol);
					_MLReader.ReadDayArray();
					var seArr = _MLReader.iSeADate;
					
					//convert to int array
					res = new int[seArr.Length];
					for (int i = 0; i < res.Length; i++)
					{
						res[i] = (int)seArr.GetValue(i);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage("GetDates", ex);
			}
			if (opened)
			{
				_MLReader.CloseDirectory();
			}
			return res;
		}
		public void Dispose()
		{
			if (_ZenraNixInitialized)
			{
				_MLWriter.CloseDirectory();
				_ZenraNixInitialized = false;
			}
		}
	}
