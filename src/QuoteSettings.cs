/*
 * Holds the settings for one quote source as fields behind get/set pairs that apply no checks.
 * Without a setter call, the provider is EntryKind.Yahoo, the last-updated time is one day before
 * construction, the strings are null, both flags are false and the refresh interval is 0.
 */
using System;

internal sealed class QuoteSettings
{
	private EntryKind provider = EntryKind.Yahoo;

	/// <summary>
	/// This is local time, 24 hours before the instance was created.
	/// </summary>
	private DateTime lastUpdated = DateTime.Now.AddDays(-1.0);

	private string ticker;

	private string market;

	private string currency;

	private bool enabled;

	private bool autoRefresh;

	/// <summary>
	/// Starts at 0 and is never range-checked by this class.
	/// </summary>
	private int refreshMinutes;

	internal QuoteSettings()
	{
	}

	internal string GetTicker()
	{
		return ticker;
	}

	internal void SetTicker(string value)
	{
		ticker = value;
	}

	internal string GetMarket()
	{
		return market;
	}

	internal void SetMarket(string value)
	{
		market = value;
	}

	internal string GetCurrency()
	{
		return currency;
	}

	internal void SetCurrency(string value)
	{
		currency = value;
	}

	internal EntryKind GetProvider()
	{
		return provider;
	}

	internal void SetProvider(EntryKind value)
	{
		provider = value;
	}

	internal DateTime GetLastUpdated()
	{
		return lastUpdated;
	}

	internal void SetLastUpdated(DateTime value)
	{
		lastUpdated = value;
	}

	internal bool GetEnabled()
	{
		return enabled;
	}

	internal void SetEnabled(bool value)
	{
		enabled = value;
	}

	internal bool GetAutoRefresh()
	{
		return autoRefresh;
	}

	internal void SetAutoRefresh(bool value)
	{
		autoRefresh = value;
	}

	internal int GetRefreshMinutes()
	{
		return refreshMinutes;
	}

	internal void SetRefreshMinutes(int value)
	{
		refreshMinutes = value;
	}
}
