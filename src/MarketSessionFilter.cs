using System;
using System.Collections.Generic;

using MyFeed.Utils;

/// <summary>
/// The trading session of the named exchange: open from the first to the second minute of the day of
/// the ValueTriplet, both inclusive, in the exchange's own time, which is UTC plus the third value
/// in minutes. Weekends and the listed holidays are closed; a listed special session opens a
/// weekend day.
/// </summary>
internal sealed class MarketSessionFilter
{
    private ValueTriplet settings;

    private ExchangeType exchange;

    private List<DateLabel> holidays;

    private List<DateLabel> specialSessions;

    internal MarketSessionFilter(string name, ValueTriplet settings, ExchangeType exchange, List<DateLabel> holidays, List<DateLabel> specialSessions)
    {
        this.settings = settings;
        this.exchange = exchange;
        this.holidays = holidays;
        this.specialSessions = specialSessions;
    }

    internal ValueTriplet GetSettings()
    {
        return this.settings;
    }

    internal ExchangeType GetExchange()
    {
        return this.exchange;
    }

    /// <summary>
    /// Turns a local time into the exchange's time.
    /// </summary>
    internal DateTime ToServerTime(DateTime localTime)
    {
        return localTime.ToUniversalTime().AddMinutes(this.settings.ThirdValue());
    }

    internal bool IsOpenNow()
    {
        return this.IsOpenAt(DateTime.Now);
    }

    /// <summary>
    /// serverTime tells that time is already in the exchange's time; otherwise it is local time.
    /// </summary>
    internal bool IsOpenAt(DateTime time, bool serverTime = false)
    {
        if (!serverTime)
        {
            time = this.ToServerTime(time);
        }
        bool weekend = time.DayOfWeek == DayOfWeek.Saturday || time.DayOfWeek == DayOfWeek.Sunday;
        if ((weekend && !IsListed(this.specialSessions, time)) || IsListed(this.holidays, time))
        {
            return false;
        }
        int minute = time.Hour * 60 + time.Minute;
        return minute >= this.settings.FirstValue() && minute <= this.settings.SecondValue();
    }

    private static bool IsListed(List<DateLabel> days, DateTime time)
    {
        return days != null && days.Exists(day => day.Stamp().Date == time.Date);
    }
}
