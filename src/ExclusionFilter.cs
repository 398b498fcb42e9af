/*
 * Decides whether a symbol counts as excluded. A null or empty symbol never does; for one
 * looked-up exchange, matched case-insensitively, seven looked-up symbols match exactly. Otherwise
 * the symbol is compared case-insensitively with mappings cached in _VendorMappings. Any exception
 * is logged and gives false.
 */
using System;
using System.Collections.Generic;

internal sealed class ExclusionFilter
{
    private static List<ProfileNames> _VendorMappings;

    static ExclusionFilter()
    {
    }

    /// <summary>
    /// Do not update
    /// </summary>
    internal static bool IsExcluded(string exchange, string symbol)
    {
        try
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return false;
            }
            if (string.Compare(exchange, StringTable.LookupString(130629612), true) == 0)
            {
                if (symbol == StringTable.LookupString(130654219) || symbol == StringTable.LookupString(130660480) ||
                    symbol == StringTable.LookupString(130660581) || symbol == StringTable.LookupString(130660423) ||
                    symbol == StringTable.LookupString(130660513) || symbol == StringTable.LookupString(130654687) ||
                    symbol == StringTable.LookupString(130656049))
                {
                    return true;
                }
            }

            // Loaded on first use and kept for later calls; a null result leaves the field null,
            // so loading is tried again on the next call.
            if (_VendorMappings == null)
            {
                _VendorMappings = XmlEntryStorage.LoadEntries();
            }

            if (_VendorMappings == null)
            {
                return false;
            }

            string unmappedSymbol;
            foreach (ProfileNames map in _VendorMappings)
            {
                // The first character of each short name is dropped before comparing, so a short
                // name "XABC" matches the symbol "abc".
                unmappedSymbol = map.GetShortName().Substring(1);
                if (string.Compare(symbol, unmappedSymbol, true) == 0)
                {
                    return true;
                }
            }
        }
        catch (Exception err)
        {
            Logger.LogExceptionWithMessage("DoNotUpdate", err);
        }
        return false;
    }
}
