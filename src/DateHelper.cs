/*
 * Stateless static helpers used in date and field parsing. TrimQuotes strips at most one double
 * quote from each end of a string. FormatDate writes a DateTime as a zero-padded month and day
 * followed by the year. ParseMonthNumber turns a month word into 1 to 12 by matching its first
 * three letters. The methods do not call one another, and the constructor does nothing.
 */
using System;

internal sealed class DateHelper
{
    public DateHelper()
    { }

    /// <summary>
    /// Removes a leading and a trailing double quote.
    /// </summary>
    /// <param name="inS"></param>
    /// <returns></returns>
    internal static string TrimQuotes(string inS)
    {
        // Null and empty input come back unchanged, and this check also keeps inS[0] from
        // throwing.
        if (string.IsNullOrEmpty(inS))
        {
            return inS;
        }

        if (inS[0] == '"')
        {
            inS = inS.Substring(1);
        }

        // The length check covers a lone quote character, which is empty after the first
        // Substring. Only one quote goes from each end, so two quotes on both sides of x leave one
        // quote on each side.
        if (inS.Length > 0 && inS[inS.Length - 1] == '"')
        {
            inS = inS.Substring(0, inS.Length - 1);
        }

        return inS;
    }

    /// <summary>
    /// Formats a date as MM/DD/YYYY.
    /// </summary>
    /// <param name="D"></param>
    /// <returns></returns>
    internal static string FormatDate(DateTime D)
    {
        string strMonth, strDay, strYear;
        strMonth = D.Month.ToString();
        strDay = D.Day.ToString();
        strYear = D.Year.ToString();

        // Only month and day are padded to two digits; month 3 and day 7 give "03/07/" followed by
        // the year, and the year is written with no padding.
        if (strMonth.Length < 2) { strMonth = "0" + strMonth; }
        if (strDay.Length < 2) { strDay = "0" + strDay; }

        string s = strMonth + "/" + strDay + "/" + strYear;
        return s;
    }

    internal static int ParseMonthNumber(string inString)
    {
        // Stays -1 for null, empty, or fewer than three characters after trimming, and for any
        // unmatched prefix.
        int retValue = -1;
        if (!string.IsNullOrEmpty(inString))
        {
            inString = inString.Trim().ToUpper();
            if (inString.Length >= 3)
            {
                // After trimming and upper-casing, only the first three letters count, so
                // "september", " Sep " and "SEPT" all give 9, while "Sextant" gives -1.
                if (inString.Length > 3) { inString = inString.Substring(0, 3); }
                switch (inString)
                {
                    case ("JAN"):
                        retValue = 1;
                        break;
                    case ("FEB"):
                        retValue = 2;
                        break;
                    case ("MAR"):
                        retValue = 3;
                        break;
                    case ("APR"):
                        retValue = 4;
                        break;
                    case ("MAY"):
                        retValue = 5;
                        break;
                    case ("JUN"):
                        retValue = 6;
                        break;
                    case ("JUL"):
                        retValue = 7;
                        break;
                    case ("AUG"):
                        retValue = 8;
                        break;
                    case ("SEP"):
                        retValue = 9;
                        break;
                    case ("OCT"):
                        retValue = 10;
                        break;
                    case ("NOV"):
                        retValue = 11;
                        break;
                    case ("DEC"):
                        retValue = 12;
                        break;
                    default:
                        retValue = -1;
                        break;
                }
            }
        }

        return retValue;
    } // ParseMonthNumber
} // DateHelper
