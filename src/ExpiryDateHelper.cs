using System;

/// <summary>
/// Names a dated futures contract by its place in the monthly expiry cycle on a trading day.
/// </summary>
internal sealed class ExpiryDateHelper
{
    private ExpiryDateHelper()
    {
    }

    /// <summary>
    /// The symbol of code (symbol and expiry date in a form ScheduleParser.ParseDateToken reads)
    /// with the near, next or far suffix, counted from the first monthly expiry on or after
    /// tradeDate. Null when the date cannot be read or is none of those three expiries.
    /// </summary>
    internal static string FormatExpiryCode(string code, DateTime tradeDate)
    {
        string symbol;
        string dateText = ScheduleParser.ParseDateToken(code, out symbol);
        if (string.IsNullOrEmpty(dateText))
        {
            return null;
        }
        string[] parts = dateText.Split('-');
        int day, month, year;
        if (parts.Length != 3 || !int.TryParse(parts[0], out day) || !int.TryParse(parts[1], out month) || !int.TryParse(parts[2], out year))
        {
            return null;
        }
        DateTime expiry = new DateTime(year, month, day);

        string[] suffixes = new string[]
        {
            StringTable.LookupString(130642990),
            StringTable.LookupString(130643409),
            StringTable.LookupString(130643416)
        };
        DateTime[] expiries = ScheduleParser.FindMonthlyThursdays(tradeDate.Date);
        // This month's expiry counts until its day has passed; after that the cycle starts next
        // month.
        int index = tradeDate.Date <= expiries[tradeDate.Month - 1] ? tradeDate.Month - 1 : tradeDate.Month;
        for (int i = 0; i < suffixes.Length; i++, index++)
        {
            if (expiries[index % 12].Date == expiry)
            {
                return symbol + suffixes[i];
            }
        }
        return null;
    }
}
