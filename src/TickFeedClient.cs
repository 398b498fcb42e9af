/*
 * Base class for a data provider that streams queued byte packets to one peer over a named pipe on
 * a background worker. The constructor creates the pipe and calls Reconnect, which starts
 * RunPipeLoop. That loop waits for the peer, marks the link Connected, runs OnConnected and
 * ResubscribeAll through RefreshSubscriptions, then writes PendingPackets in order until shutdown,
 * a failed write or a state change. HandleFeedCommand routes host events to the subclass hooks and
 * to ProcessRequest. The worker field, shared under GetSyncRoot, records whether a loop is
 * running; ClientDisconnect and Dispose raise shutdownRequested and poll until the loop clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal abstract class TickFeedClient : DataProviderBase, IDisposable {
	readonly object syncRoot = new object();
	NamedPipeServer pipe;
	/// <summary>
	/// Non-null while a RunPipeLoop thread is alive. Reconnect refuses to start a second one, and
	/// the disconnect and dispose paths wait for it to become null.
	/// </summary>
	ThreadHost worker;

	/// <summary>
	/// Serves two roles: Reconnect waits on it for the worker's start, and afterwards it wakes the
	/// queue loop from its 250 ms idle wait.
	/// </summary>
	protected ManualResetEvent ReadySignal = new ManualResetEvent(initialState:false);
	/// <summary>
	/// Packets leave from the front, so they are sent in the order added. Removal happens under
	/// GetSyncRoot, so additions should take the same lock.
	/// </summary>
	protected List<byte[]> PendingPackets = new List<byte[]>();
	protected DataLinkState connectionState;

	/// <summary>
	/// Checked by the queue loop at the top of each pass; setting it stops the loop before the next
	/// packet.
	/// </summary>
	bool shutdownRequested;

	string pipeName;
	protected string dbPath;
	protected string dbFullPath;
	protected int refreshRate;

	protected DateTime CreatedAt = DateTime.Now;

	protected abstract void HandleTick(TickMessage tick);
	protected abstract void HandleWatchlist(List<HistoryRecord> records);
	protected abstract void OnConnected();
	protected abstract void ResubscribeAll();

	#region Constructors
	// Constructor:

	internal TickFeedClient(string name) {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591204), new object[]{}); 

		pipeName = name;
		// All three callbacks passed here throw when invoked, so the pipe is only written by the
		// worker. An inbound read, a send completion or a connection callback each ends in an
		// exception.
		pipe = new NamedPipeServer(pipeName, 45000u, 45000u, CallMode.Asynchronous, new NamedPipeServer.ReceiveCallback(OnDataReceived), new NamedPipeServer.SendCallback(OnDataSent), new NamedPipeServer.ConnectCallback(OnClientConnected));

		// Construction blocks until the worker signals that it started, or for up to the 60 second
		// wait in Reconnect.
		Reconnect();

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591130), new object[]{});
	}

	#endregion

	#region HandleFeedCommand

	public override object HandleFeedCommand(EventKind kind, int requestCode, object parameter, object data) {
		object ans = null;

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591163), new object[] {kind}); 

		switch(kind) {
		// Common
		case EventKind.TickInternal: 
			// requestCode is cast to RequestCode; a value with no matching case does nothing and
			// returns null.
			ans = ProcessRequest((RequestCode)requestCode, data);
			break;

		case EventKind.TickData:
			TickMessage tick = data as TickMessage;

			if(tick != null) {
				HandleTick(tick);
			}
			break;

		// Feed control:
		case EventKind.ConfigChange:
			// Does nothing beyond logging unless the pipe is already Connected.
			RefreshSubscriptions();
			break;

		case EventKind.WatchlistChanged:
			ResubscribeAll();
			break;

		case EventKind.GetDBPath:
			ans = dbPath;
			break;

		case EventKind.SetDBPath:
			string path = data as string;

			// An empty path is only logged; it is still stored and passed to ConfigStore.GetValue.
			if(string.IsNullOrEmpty(path)) {
				Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130591040), new object[]{}); 
			}
			dbPath = path;
			dbFullPath = ConfigStore.GetValue(dbPath);
			break;

		case EventKind.Shutdown:
			Shutdown();
			break;

		// Tick
		case EventKind.AddTickWatch:
			break;
		case EventKind.DeleteTickWatch:
			break;

		// Legacy Abstract
		case EventKind.Control:
			break;
		case EventKind.StatusBarUpdate:
			break;

		default:
			break;
		}

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591102), new object[] {kind}); 

		return ans;
	}

	object ProcessRequest(RequestCode request, object state) {
		object ans = null;

		switch(request) {
		case RequestCode.Detach:
			// Blocks the caller until the worker thread has exited.
			ClientDisconnect();
			break;
		case RequestCode.Connect: 
			// Returns early without a new worker if one is still running.
			Reconnect();
			break;
		case RequestCode.GetDBName:
			ans = pipeName;
			break;
		case RequestCode.GetStatus:
			ans = connectionState;
			break;
		case RequestCode.WatchlistChanged:
			List<HistoryRecord> records = state as List<HistoryRecord>;
			if(records != null) {
				HandleWatchlist(records);
			}
			break;
		case RequestCode.SetRefreshRate:
			// Parses the text form of state, so a null state or non-numeric text throws and leaves
			// the old rate in place.
			refreshRate = int.Parse(state.ToString());
			break;
		case RequestCode.GetRefreshRate:
			ans = refreshRate;
			break;
		}

		return ans;
	}

	void OnDataReceived(uint status, byte[] data, object state) {
		Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130590982), new object[]{}); 
		throw new Exception(StringTable.LookupString(130591449));
	}

	void OnDataSent(uint status, int count, object state) {
		Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130591479), new object[]{}); 
		throw new Exception(StringTable.LookupString(130591449));
	}

	void ClientDisconnect() {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591369), new object[]{}); 

		// The flag and the Set together wake the queue loop from its idle wait, so it sees the
		// request within one pass.
		shutdownRequested = true;
		ReadySignal.Set();

		// Send a shutdown to the EH:
		pipe.Disconnect();

		// Wait for the shutdown to complete:
		while(worker != null) {
			// Polls every 500 ms. When called from the worker itself the field is already null,
			// because the worker clears it first, so the thread never waits on itself.
			shutdownRequested = true;

			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130591396), new object[]{}); 

			Thread.Sleep(millisecondsTimeout:500);
		}

		connectionState = DataLinkState.Disconnected;

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591351), new object[]{}); 
	}

	void OnClientConnected(uint status, object state) {
		// The EH should never open a connection to me, it can only close
		Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130591343), new object[]{}); 
		throw new Exception(StringTable.LookupString(130618706));
	}

	/// <summary>
	/// If no worker is running, clears the state and database path and starts one. It returns once
	/// the worker has signalled that it started, not once a peer has connected.
	/// </summary>
	void Reconnect() {
		LogLevel level = LogLevel.Info;
		string format = StringTable.LookupString(130591267);

		object[] args = new object[1];
		args[0] = pipe;

		Logger.WriteMessage(level, format, args); 

		try {
			// The check and the start happen under one lock, so two concurrent calls cannot both
			// start a worker.
			lock(GetSyncRoot()) {
				if(worker != null) {
					Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130591705), new object[] {}); 
					return;
				} 

				dbPath = null;
				dbFullPath = null;
				connectionState = DataLinkState.Uninialized;
				shutdownRequested = false;

				// Reset before the worker starts, so its ready signal can't be lost.
				ReadySignal.Reset();
				worker = ThreadHost.Start(new ThreadHost.WorkerCallback(RunPipeLoop));
			}

			// Timeout used here so that the thread doesn't run free if something goes wrong
			ReadySignal.WaitOne(millisecondsTimeout:60000);

			Thread.Sleep(millisecondsTimeout:100);
		} catch(Exception e) {
			// Any exception, including one from starting the thread, is logged and not rethrown.
			Logger.LogExceptionWithMessage(StringTable.LookupString(130591716), e);
		}

		LogLevel endLevel = LogLevel.Info;
		string endFormat = StringTable.LookupString(130591638);
		object[] endArgs = new object[1];
		endArgs[0] = pipe;

		Logger.WriteMessage(endLevel, endFormat, endArgs); 
	}

	void RunPipeLoop() {
		uint status;
		uint written;
		byte[] packet = null;

		try {
			status = 0;

			Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591631), new object[]{}); 

			// Signals Reconnect before waiting for the peer, so Reconnect returns while the
			// connection is still pending.
			ReadySignal.Set();

			// A nonzero status, including the result after 30 seconds with no peer, takes the
			// failure branch.
			status = pipe.WaitForConnectionWithTimeout(30000);

			if(status != 0) {
				LogLevel failLevel = LogLevel.Error;
				string failFormat = StringTable.LookupString(130591575);

				object[] failArgs = new object[2];
				failArgs[0] = status;
				failArgs[1] = pipe;

				Logger.WriteMessage(failLevel, failFormat, failArgs); 

				// Cleared before ClientDisconnect so its wait loop ends at once. The return below
				// still runs the finally block, which calls ClientDisconnect again.
				worker = null;

				ClientDisconnect();
				return;
			}

			connectionState = DataLinkState.Connected;
			// Runs the subclass hooks on this worker thread before any queued packet is sent.
			RefreshSubscriptions();

			LogLevel stateLevel = LogLevel.Info;
			string stateFormat = StringTable.LookupString(130623650);

			object[] stateArgs = new object[1];
			stateArgs[0] = connectionState;

			Logger.WriteMessage(stateLevel, stateFormat, stateArgs); 

			// Queue check loop:
			while(connectionState == DataLinkState.Connected) {
				packet = null;
				status = 0;
				written = 0;

				// Exit the loop when being shutdown:
				if(shutdownRequested){
					break;
				}

				// Count is read without the lock; the lock is only taken to remove the head.
				if(PendingPackets.Count > 0) {
					// Get the message:
					lock(GetSyncRoot()) {
						packet = PendingPackets[index:0];
						PendingPackets.RemoveAt(index:0);
					}

					LogLevel sendLevel = LogLevel.Info;
					string sendFormat = StringTable.LookupString(130591587);

					object[] sendArgs = new object[1];
					sendArgs[0] = packet.Length;

					Logger.WriteMessage(sendLevel, sendFormat, sendArgs); 

					written = pipe.WriteMessageWithTimeout(packet, 90000, out status);
					// Only a full write with zero status moves on to the next packet. A short
					// write or an error ends the loop, and the removed packet is not put back.
					if(written == packet.Length && status == 0) {
						continue;
					}

					LogLevel errorLevel = LogLevel.Error;
					string errorFormat = StringTable.LookupString(130591514);

					object[] errorArgs = new object[2];
					errorArgs[0] = status;
					errorArgs[1] = written;

					Logger.WriteMessage(errorLevel, errorFormat, errorArgs); 

					break;
				} 

				// Resets, then waits up to 250 ms. Even without a Set, the loop re-checks the
				// queue and the shutdown flag after that time.
				if(PendingPackets.Count <= 0) {
					ReadySignal.Reset();
					ReadySignal.WaitOne(250);
				}
			}
		} catch(Exception e) {
			Logger.LogExceptionWithMessage(StringTable.LookupString(130591956), e);
		} finally {
			// Clearing worker before ClientDisconnect lets that call return immediately rather
			// than poll for this thread.
			lock(GetSyncRoot()) {
				worker = null;
			}

			ClientDisconnect();
		}

		LogLevel endLevel = LogLevel.Info;
		string endFormat = StringTable.LookupString(130591980);

		object[] endArgs = new object[2];
		endArgs[0] = PendingPackets.Count;
		endArgs[1] = connectionState;

		Logger.WriteMessage(endLevel, endFormat, endArgs); 
	}

	#endregion

	#region Shutdown

	/// <summary>
	/// Returns the private lock object, so subclasses can guard PendingPackets with the same lock
	/// the worker uses.
	/// </summary>
	protected object GetSyncRoot() {
		return syncRoot;
	}
 
	void RefreshSubscriptions() {
		LogLevel level = LogLevel.Info;

		string format = StringTable.LookupString(130591833);
		object[] args = new object[2];
		args[0] = connectionState;
		args[1] = pipe;

		Logger.WriteMessage(level, format, args); 


		if(connectionState != DataLinkState.Connected) {
			Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571079), new object[]{}); 
			return;
		}

		// OnConnected runs before ResubscribeAll each time the link connects or the configuration
		// changes while connected.
		OnConnected();
		ResubscribeAll();

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591851), new object[]{}); 
	}

	/// <summary>
	/// Shutdown everything
	/// </summary> 
	void Shutdown() {
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130591793), new object[]{}); 

		Dispose();

		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130592215), new object[]{}); 
	}

	public void Dispose() {
		int waitCount = 0;
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130592245), new object[]{}); 

		try {
			// Errors while disposing the pipe are ignored, so the worker wait below still runs.
			pipe.Dispose();
		} catch {}

		shutdownRequested = true;

		// Wait for the ext connection thread to close down:
		while(worker != null) {
			// Sleeps one second per pass. After the 121st pass the worker's state is logged and
			// the field is cleared, so Dispose returns after about two minutes even if the thread
			// never exits.
			Thread.Sleep(millisecondsTimeout:1000);
			shutdownRequested = true;

			waitCount++;
			if(waitCount > 120) {
				int threadState = worker.GetState();

				LogLevel level = LogLevel.Warning;
				string format = StringTable.LookupString(130592232);

				object[] args = new object[1];
				args[0] = threadState;

				Logger.WriteMessage(level, format, args); 
				worker = null;
			}
		}

		connectionState = DataLinkState.Disconnected;
		Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130592190), new object[]{}); 
	}

	#endregion
}
