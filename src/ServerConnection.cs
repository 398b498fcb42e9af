/*
 * Bridges IDataExportBridge calls to a RemoteSession over TCP. Each networked call first goes
 * through EnsureConnected, which reuses a live session, dials through Connect, or returns -1 at
 * once while a failure streak is active. Order calls write fixed sequences of ints, strings and
 * doubles to the session. Query calls read values that the session pushed into commonParams
 * through the SetParameter callback. A failed connect starts a one-shot 10-second timer that calls
 * Connect again.
 */
using System;
using System.IO;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.Remoting;
using System.Management;
using System.Timers;

internal sealed class ServerConnection : IDataExportBridge
{
	/// <summary>
	/// Set by a failed Connect and cleared only by a successful one. While it is true,
	/// EnsureConnected refuses without dialing, so reconnection then depends on the retry timer.
	/// </summary>
	bool isBlocked = false;
	/// <summary>
	/// Records that the current failure streak has already had its chance to show a message box, so
	/// repeated failures, including timer retries, stay silent.
	/// </summary>
	bool firstTimeBlocked = false;
	RemoteSession apiSession = null;
	string apiHost = RemoteSession.ServerBanner;
	int apiPort = RemoteSession.DefaultPort;
	System.Timers.Timer checkTimer = null;
	/// <summary>
	/// Cache of key/value pairs filled by SetParameter. Every access locks the table itself,
	/// separately from the lock on this instance.
	/// </summary>
	Hashtable commonParams = new Hashtable();

	public ServerConnection()
		: base()
	{

	}

	// function to check if the api session is connected
	private int EnsureConnected(bool needToCheckFirstTime)
	{
		lock (this)
		{
			if (isBlocked)
				return -1;
			else
			{
				if (apiSession != null && apiSession.IsConnected())
					return 0;

				return Connect(needToCheckFirstTime);
			}
		}
	}

	private int Connect(bool needToCheckFirstTime)
	{
		lock (this)
		{
			Socket connection = null;
			IPAddress ip = null;
			try
			{
				// take care of IP v 6
				try
				{
					// Literal IPv4 or IPv6 hosts are used directly. If parsing or connecting
					// throws, the catch retries through DNS with the first resolved address;
					// errors there go to the outer catch.
					ip = IPAddress.Parse(apiHost);
					connection = new Socket(ip.AddressFamily, SocketType.Stream,
										   ProtocolType.Tcp);
					connection.Connect(ip, apiPort);
				}
				catch
				{
					IPHostEntry ipHost = Dns.GetHostEntry(apiHost);
					connection = new Socket(ipHost.AddressList[0].AddressFamily, SocketType.Stream,
										   ProtocolType.Tcp);
					connection.Connect(ipHost.AddressList[0], apiPort);
				}

				// SetParameter becomes the session's pair callback, which is how values later read
				// by GetParameter arrive.
				apiSession = new RemoteSession(connection, null, null, null, null, new RemoteSession.PairHandler(SetParameter));

				// Waits up to about 10 seconds (1000 passes of 10 ms) for the readiness key to
				// become non-empty, pumping window messages each pass. If the key never appears,
				// the loop ends and Connect still returns 0.
				for (int i = 0; i < 1000; i++)
				{
					Application.DoEvents();
					Thread.Sleep(10);
					string readyValue;
					lock (commonParams)
					{
						readyValue = (string)commonParams[StringTable.LookupString(130562053)];
					}
					if (!string.IsNullOrEmpty(readyValue))
					{
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure drops the session and starts a failure streak, so EnsureConnected
				// returns -1 until a retry succeeds.
				apiSession = null;
				isBlocked = true;

				// The message box appears only on the first failure of a streak, and only when the
				// caller asked for it.
				if (firstTimeBlocked == false)
				{
					firstTimeBlocked = true;
					if (needToCheckFirstTime)
					{
						MessageBox.Show(StringTable.LookupString(130562063) + apiPort + StringTable.LookupString(130562513)
									  + ex.Message, StringTable.LookupString(130562463), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				// With AutoReset false the timer fires once. If that retry also fails, this block
				// schedules the next one, so a retry runs every 10 seconds until Connect succeeds.
				checkTimer = new System.Timers.Timer(10000);
				checkTimer.AutoReset = false;
				checkTimer.Elapsed += new ElapsedEventHandler(OnRetryTimerElapsed);
				checkTimer.Start();
				return -1;
			}

			// Success ends the streak and re-arms the failure dialog for the next one.
			isBlocked = false;
			firstTimeBlocked = false;
			return 0;
		}
	}

	/// <summary>
	/// Inserts or overwrites the pair, so a repeated key keeps only its latest value.
	/// </summary>
	private void SetParameter(string key, string value)
	{
		// log the operation
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562491) + key + StringTable.LookupString(130562375) + value + StringTable.LookupString(130562420));

		Hashtable ht = commonParams; // just a temporary convenient name
		lock (ht)
		{
			if (commonParams.Contains(key))
				commonParams[key] = value;
			else
				commonParams.Add(key, value);
		}
	}

	#region IDataExportBridge Members

	/// <summary>
	/// Order frames start with int 1 and then an action int: 0 here, 1 in the Modify methods and 2
	/// in the Close methods. Then come symbol, value, type and a note, which the untagged variants
	/// send empty.
	/// </summary>
	public int PlaceOrder(string symbol, double value, int type)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(1);
		apiSession.SendInt(0);
		apiSession.Send(symbol);
		apiSession.SendDouble(value);
		apiSession.SendInt(type);
		apiSession.Send(string.Empty);
		return 0;
	}

	public int PlaceOrderWithTag(string symbol, double value, int type, string note)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(1);
		apiSession.SendInt(0);
		apiSession.Send(symbol);
		apiSession.SendDouble(value);
		apiSession.SendInt(type);
		apiSession.Send(note);
		return 0;
	}


	/// <summary>
	/// Builds a key from a table prefix and the arguments, then parses the cached value. A refused
	/// connection returns 0.0, which looks the same as a real zero.
	/// </summary>
	public double ReadDouble(string category, string name)
	{
		if (EnsureConnected(true) != 0)
			return 0.0;

		double	ret = GetDoubleParameter(StringTable.LookupString(130562428) + category + StringTable.LookupString(130648261) + name);
		if (apiSession!=null)
			apiSession .Trace(StringTable.LookupString(130562411)+ category+ StringTable.LookupString(130562363)+ name+ StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	public double ReadDouble(string name)
	{
		if (EnsureConnected(true) != 0)
			return 0.0;

		double ret = GetDoubleParameter(StringTable.LookupString(130562776) + name);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562804) + name + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));

		return ret;
	}

	public int ModifyOrder(string symbol, double value, int type)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(1);
		apiSession.SendInt(1);
		apiSession.Send(symbol);
		apiSession.SendDouble(value);
		apiSession.SendInt(type);
		apiSession.Send(string.Empty);
		return 0;
	}

	public int ModifyOrderWithTag(string symbol, double value, int type, string note)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(1);
		apiSession.SendInt(1);
		apiSession.Send(symbol);
		apiSession.SendDouble(value);
		apiSession.SendInt(type);
		apiSession.Send(note);
		return 0;
	}

	public double QueryValue(string category)
	{
		if (EnsureConnected(true) != 0)
			return 0.0;

		double ret = GetDoubleParameter(StringTable.LookupString(130562712) + category);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562741) + category + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));

		return ret;
	}

	public int CloseOrder(string symbol, double value, int type)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(1);
		apiSession.SendInt(2);
		apiSession.Send(symbol);
		apiSession.SendDouble(value);
		apiSession.SendInt(type);
		apiSession.Send(string.Empty);
		return 0;
	}

	public int CloseOrderWithTag(string symbol, double value, int type, string note)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(1);
		apiSession.SendInt(2);
		apiSession.Send(symbol);
		apiSession.SendDouble(value);
		apiSession.SendInt(type);
		apiSession.Send(note);
		return 0;
	}

	public double QueryQuote(string category)
	{
		if (EnsureConnected(true) != 0)
			return 0.0;

		double ret = GetDoubleParameter(StringTable.LookupString(130562654) + category);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562633) + category + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));

		return ret;
	}

	/// <summary>
	/// Sends int 0 and then all arguments joined into one string with the same separator. Numbers
	/// use the invariant culture, so a period is always the decimal mark.
	/// </summary>
	public int PlaceDetailedOrder
		 (string symbol, string expiration, string strike, string callPut,
				int optionType, string denominatorType, double denominatorValue,
				double quantity, string enterExitCode, string comment,
				string account, string strategyName, string autoClose)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(0);
		apiSession.Send(symbol + StringTable.LookupString(130640069)
				   + expiration + StringTable.LookupString(130640069)
					+ strike + StringTable.LookupString(130640069)
					+ callPut + StringTable.LookupString(130640069)
				   + optionType.ToString(CultureInfo.InvariantCulture) + StringTable.LookupString(130640069)
					+ denominatorType + StringTable.LookupString(130640069)
					+ denominatorValue.ToString(CultureInfo.InvariantCulture) + StringTable.LookupString(130640069)
					+ quantity.ToString(CultureInfo.InvariantCulture) + StringTable.LookupString(130640069)
					+ enterExitCode + StringTable.LookupString(130640069)
					+ comment + StringTable.LookupString(130640069)
					+ account + StringTable.LookupString(130640069)
					+ strategyName + StringTable.LookupString(130640069)
					+ autoClose);
		return 0;
	}

	/// <summary>
	/// The frame is int 3 followed by the given int.
	/// </summary>
	public int PlaceOrderById(int now)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(3);
		apiSession.SendInt(now);
		return 0;
	}

	public int ModifyOrderById(int now)
	{
		// Any now other than 1 suppresses the failure dialog. The method returns 0 only with a
		// live session outside a failure streak whose readiness key equals "True", the invariant
		// text of true; otherwise it returns -1.
		if (EnsureConnected(now == 1) == 0 && firstTimeBlocked == false && apiSession != null && apiSession.IsConnected())
		{
			bool result = true;
			if (GetParameter(StringTable.LookupString(130562053)) == result.ToString(CultureInfo.InvariantCulture))
				return 0;
		}

		return -1;
	}

	public int QueryInt(string category)
	{
		if (EnsureConnected(true) != 0)
			return 0;

		int ret = GetIntParameter(StringTable.LookupString(130562576) + category);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562566) + category + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	/// <summary>
	/// Empty or unparsable cached text yields 0.0. Example: "12.5" gives 12.5 on any machine,
	/// because parsing uses the invariant culture.
	/// </summary>
	public double GetDoubleParameter(string category)
	{
		if (EnsureConnected(true) != 0)
			return 0.0;

		double ret = 0.0;

		string s = GetParameter(category);
		if (s.Length == 0)
			return 0.0;

		try
		{
			ret = Convert.ToDouble(s, CultureInfo.InvariantCulture);
		}
		catch
		{ }

		return ret;
	}

	/// <summary>
	/// "7" gives 7, while "7.5" throws inside Convert.ToInt32; the exception is swallowed and the
	/// result is 0.
	/// </summary>
	public int GetIntParameter(string category)
	{
		if (EnsureConnected(true) != 0)
			return 0;

		int ret = 0;

		string s = GetParameter(category);
		if (s.Length == 0)
			return 0;

		try
		{
			ret = Convert.ToInt32(s, CultureInfo.InvariantCulture);
		}
		catch
		{ }
		return ret;
	}

	/// <summary>
	/// Reads only the local cache. An unknown key is added with an empty value and an empty string
	/// is returned until the session fills in that key.
	/// </summary>
	public string GetParameter(string category)
	{
		if (EnsureConnected(true) != 0)
			return string.Empty;

		lock (commonParams)
		{
			if (commonParams.Contains(category))
			{
				return (string)commonParams[category];
			}
			else
			{
				commonParams.Add(category, string.Empty);
				return string.Empty;
			}
		}
	}

	public double ReadQuote(string symbol, int field)
	{
		if (EnsureConnected(true) != 0)
			return 0;

		QuoteField dt = QuoteField.Unknown;
		// Codes 0, 1 and 2 map to Last, Bid and Ask. Any other code keeps Unknown, whose numeric
		// value still goes into the key.
		switch (field)
		{
			case 0: dt = QuoteField.Last; break;
			case 1: dt = QuoteField.Bid; break;
			case 2: dt = QuoteField.Ask; break;
			default: break;
		}

		double ret = GetDoubleParameter(StringTable.LookupString(130562604) + symbol + StringTable.LookupString(130648261) + (int)dt);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130563038) + symbol + StringTable.LookupString(130563053) + dt + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));

		return ret;
	}

	public int ReadInt(string symbol, string iname)
	{
		if (EnsureConnected(true) != 0)
			return 0;
		int ret = GetIntParameter(StringTable.LookupString(130562972) + symbol + StringTable.LookupString(130648261) + iname);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562954) + symbol + StringTable.LookupString(130562885) + iname + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	public string CreateRequestId()
	{
		// A new GUID, formatted with a table-supplied format string and upper-cased.
		return System.Guid.NewGuid().ToString(StringTable.LookupString(130562935)).ToUpper();
	}

	/// <summary>
	/// Calls Connect directly, because EnsureConnected would refuse while isBlocked is set.
	/// </summary>
	private void OnRetryTimerElapsed(object sender, ElapsedEventArgs e)
	{
		Connect(true);
	}

	public string QueryText(string category)
	{
		if (EnsureConnected(true) != 0)
			return string.Empty;

		var ret = GetParameter(StringTable.LookupString(130562943) + category);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562925) + category + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	public string QueryInfo(string category)
	{
		if (EnsureConnected(true) != 0)
			return string.Empty;

		string ret = GetParameter(StringTable.LookupString(130562826) + category);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130562855) + category + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	/// <summary>
	/// Shows InputDialog modally. Closing it without OK gives an empty string; otherwise it returns
	/// the already upper-cased text.
	/// </summary>
	public string GetLastMessage()
	{
		InputDialog dlg = new InputDialog();
		if (dlg.ShowDialog() != DialogResult.OK)
			return string.Empty;

		return dlg.inputBox.Text;
	}

	public double QueryNumber(string type)
	{
		if (EnsureConnected(true) != 0)
			return 0;

		double ret = GetDoubleParameter(StringTable.LookupString(130563275) + type);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130563300) + type + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));

		return ret;
	}

	public int CloseOrderById(int @as)
	{
		return @as;
	}

	public int CancelOrderById(int @as)
	{
		return @as;
	}

	/// <summary>
	/// A live session is kept and the new address is not dialed. During a failure streak this
	/// returns -1, and the new address is first tried by the retry timer.
	/// </summary>
	public int ConnectTo(string host, int port)
	{
		apiHost = host;
		apiPort = port;
		return EnsureConnected(true);
	}

	public string QueryDescription(string symbol)
	{
		if (EnsureConnected(true) != 0)
			return string.Empty;
		string ret = GetParameter(StringTable.LookupString(130563209) + symbol);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130563259) + symbol + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	public string QueryLabel(string type)
	{
		if (EnsureConnected(true) != 0)
			return string.Empty;
		string ret = GetParameter(StringTable.LookupString(130563145) + type);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130563195) + type + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	public int QueryCount(string symbol)
	{
		if (EnsureConnected(true) != 0)
			return 0;
		int ret = GetIntParameter(StringTable.LookupString(130563085) + symbol);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130563109) + symbol + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		
		return ret;
	}

	/// <summary>
	/// The frame is int 4, the text and a trailing 1; SendNotice sends the same frame with a
	/// trailing 0.
	/// </summary>
	public int SendAlert(string alert)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(4);
		apiSession.Send(alert);
		apiSession.SendInt(1);
		return 0;
	}

	public string LookupSymbol(string type)
	{
		if (EnsureConnected(true) != 0)
			return string.Empty;

		string ret = GetParameter(StringTable.LookupString(130563569) + type);
		if (apiSession != null)
			apiSession.Trace(StringTable.LookupString(130563565) + type + StringTable.LookupString(130562346) + ret + StringTable.LookupString(130562420));
		return ret;
	}

	/// <summary>
	/// Leaves the failure flags as they are, so the next call through EnsureConnected dials again.
	/// </summary>
	public int Disconnect()
	{
		lock (this)
		{
			if (apiSession != null)
				apiSession.Disconnect();

			apiSession = null;
		}
		return 0;
	}

	public int SendNotice(string alert)
	{
		if (EnsureConnected(true) != 0)
			return -1;

		apiSession.SendInt(4);
		apiSession.Send(alert);
		apiSession.SendInt(0);
		return 0;
	}

	#endregion
}
