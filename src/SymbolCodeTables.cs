/*
 * Holds twelve static dictionaries, each mapping a name string to an integer code for one
 * category. None is initialised here, so each field stays null until it is assigned elsewhere.
 */
using System.Collections.Generic;

internal sealed class SymbolCodeTables
{
    internal static Dictionary<string, int> StockCodes;
    internal static Dictionary<string, int> ForexCodes;
    internal static Dictionary<string, int> CommodityCodes;
    internal static Dictionary<string, int> OptionCodes;
    internal static Dictionary<string, int> FutureCodes;
    internal static Dictionary<string, int> IndexCodes;
    internal static Dictionary<string, int> CurrencyCodes;
    internal static Dictionary<string, int> BondCodes;
    internal static Dictionary<string, int> MetalCodes;
    internal static Dictionary<string, int> EnergyCodes;
    internal static Dictionary<string, int> AgriCodes;
    internal static Dictionary<string, int> SectorCodes;
}
