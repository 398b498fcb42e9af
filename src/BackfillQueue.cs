/*
 * Collects backfill requests from the feed command path on one list and replays them to the main
 * form from a background worker that polls every 500 ms. HandleFeedCommand queues only
 * Backfill_Int events. A Shutdown event sets the stop flag that ends the worker loop. Both the
 * adding side and the taking side lock the instance. Each replayed request goes on as
 * EventKind.Backfill with its original action, sender and data.
 */
using System;

internal sealed class BackfillQueue : DataProviderBase
{
	private ThreadHost _worker;
	private bool _stop;

	private System.Collections.Generic.List<QueuedEvent> _queue = new System.Collections.Generic.List<QueuedEvent>();

	internal BackfillQueue()
	{
		if (_worker != null)
		{
			return;
		}
		// The worker starts as soon as the queue is built, so requests are processed without any
		// later start call.
		_worker = ThreadHost.Start(new ThreadHost.WorkerCallback(ProcessQueue));
	}

	public override object HandleFeedCommand(EventKind kind, int action, object sender, object data)
	{
		object result = null;
		string enterMessage = StringTable.LookupString(130659107);
		object[] enterArgs = new object[1];
		enterArgs[0] = kind;
		Logger.WriteMessage(LogLevel.Debug, enterMessage, enterArgs);

		if (kind != EventKind.Shutdown)
		{
			if (kind == EventKind.Backfill_Int)
			{
				Enqueue(kind, action, sender, data);
			}
		}
		else
		{
			// This only raises the flag. The worker notices it at its next check, at most one 500
			// ms sleep later, and then clears _worker.
			_stop = true;
		}

		string exitMessage = StringTable.LookupString(130659569);
		object[] exitArgs = new object[1];
		exitArgs[0] = kind;
		Logger.WriteMessage(LogLevel.Debug, exitMessage, exitArgs);

		return result;
	}

	private void Enqueue(EventKind kind, int action, object sender, object data)
	{
		// Adding a request first drops any queued request whose key has the same code, ignoring
		// case, so each instrument keeps only its newest request.
		lock (this)
		{
			try
			{
				QueuedEvent item = null;
				for (int index = 0; index < _queue.Count; index++)
				{
					item = _queue[index];
					object[] values = item.Tag as object[];
					// Both the queued request and the new one must carry an object array whose
					// first element is an ItemKey. Anything else throws, and the empty catch below
					// then ends the call without adding the new request.
					ItemKey queuedKey = values[0] as ItemKey;
					values = data as object[];
					ItemKey newKey = values[0] as ItemKey;
					if (string.Compare(newKey.GetCode(), queuedKey.GetCode(), true) == 0)
					{
						_queue.RemoveAt(index);
					}
				}
				item = new QueuedEvent();
				item.Kind = kind;
				item.Index = action;
				item.Value = sender;
				item.Tag = data;
				_queue.Add(item);
			}
			catch (Exception)
			{
			}
		}
	}

	private void ProcessQueue()
	{
		while (!_stop)
		{
			while (_queue.Count > 0)
			{
				if (_stop)
				{
					break;
				}
				// Taken and removed under one lock, so an Enqueue that drops a stale request
				// cannot slip in between.
				QueuedEvent item = null;
				lock (this)
				{
					item = _queue[0];
					_queue.RemoveAt(0);
				}
				if (item != null)
				{
					EventRouter.CallMainForm(EventKind.Backfill, item.Index,
						item.Value, item.Tag);
				}
			}
			System.Threading.Thread.Sleep(500);
		}
		_worker = null;
	}
}
