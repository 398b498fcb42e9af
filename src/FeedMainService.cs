/*
 * Exposes the feed service operations by passing each call and its client address straight to one
 * shared FeedHost and returning its result. The Single instance mode means every client call
 * reaches this one object, and so the same host.
 */
using System;
using System.ServiceModel;
using AceWCFFeed;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
internal sealed class FeedMainService : IFeedMain {

	FeedHost host;

	internal FeedMainService(FeedHost feedHost) {
		host = feedHost;
	}

	public string Connect(string clientAddress) {
		string ans = null;

		ans = host.RegisterSubscriber(clientAddress);

		return ans;
	}

	public AceWCFFeed.FeedData GetFeedData(string clientAddress) {
		AceWCFFeed.FeedData ans = null;

		ans = host.GetFeedData(clientAddress);

		return ans;
	}

	public void InitiateBackfill(string clientAddress, string ticker, string resolution, uint start, DateTime end) {
		host.RequestBackfill(clientAddress, ticker, resolution, start, end);
	}

	public bool Disconnect(string clientAddress) {
		bool ans = false;

		ans = host.RemoveSubscriber(clientAddress);

		return ans;
	}
}
