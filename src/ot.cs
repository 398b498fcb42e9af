using System;
using System.Collections.Generic;

/// <summary>
/// The feed dispatcher: consumers subscribe with an ItemBinding, and every WatchlistRefresh message
/// a feed sends to the main form is handed to each of them as TickData on the feed's own thread,
/// with the binding's TickDataKind as the code.
/// </summary>
internal sealed class ot : DataProviderBase
{
    /// <summary>
    /// The date this build stops working unless the licence is a lifetime package. It is fixed in
    /// the code, so no file date or setting moves it.
    /// </summary>
    internal static DateTime dxj = new DateTime(2027, 8, 1);

    private List<ItemBinding> bindings = new List<ItemBinding>();

    /// <summary>
    /// SubscribeWatch adds the binding in data; UnsubscribeWatch drops every binding of the data
    /// binding's target; WatchlistRefresh delivers data to the bindings held when it arrives.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        ItemBinding binding = data as ItemBinding;
        switch (kind)
        {
            case EventKind.SubscribeWatch:
                lock (this.bindings)
                {
                    this.bindings.Add(binding);
                }
                break;
            case EventKind.UnsubscribeWatch:
                lock (this.bindings)
                {
                    this.bindings.RemoveAll(b => b.GetTarget() == binding.GetTarget());
                }
                break;
            case EventKind.WatchlistRefresh:
                ItemBinding[] current;
                lock (this.bindings)
                {
                    current = this.bindings.ToArray();
                }
                foreach (ItemBinding b in current)
                {
                    b.GetTarget().HandleFeedCommand(EventKind.TickData, (int)b.GetKind(), sender, data);
                }
                break;
        }
        return null;
    }
}
