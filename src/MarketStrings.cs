/// <summary>
/// Fixed texts of the Indian-market feeds: segment and instrument codes, the symbol-list request,
/// the server's reply when it has no contracts, and the symbol-mapping page's messages. They are
/// constants because the code switches on them; the segment codes and the download-config choices are
/// upper case because they are matched against upper-cased text (the choices are SettingsForm2's combo items).
/// </summary>
internal static class MarketStrings
{
    internal const string SymbolListSuffix = "&REQUEST=SYMBOLLIST";
    internal const string SymbolRequestLog = "Requesting the symbol list: {0}";
    internal const string AddInstrumentSymbolRequestStr = "ADDINSTRUMENTSYMBOL";
    internal const string NoContractRes = "RESULT=NOCONTRACT";
    internal const string ServerUnreachable = "The symbol code server is not reachable.";

    internal const string ES = "ES";
    internal const string CS = "CS";
    internal const string FS = "FS";
    internal const string IS = "IS";
    internal const string OS = "OS";
    internal const string SS = "SS";
    internal const string M = "M";
    internal const string IND = "IND";
    internal const string EQ = "EQ";
    internal const string OptionIndexType = "OPTIDX";
    internal const string OptionMiniIndexType = "OPTMINIIDX";
    internal const string OptionStockType = "OPTSTK";
    internal const string EquityCash = "NSE";
    internal const string CurrDer = "CDS";
    internal const string FnODir = "NFO";
    internal const string MCXdir = "MCX";

    internal const string NIFTY = "NIFTY";
    internal const string BANKNIFTY = "BANKNIFTY";
    internal const string M_NIFTY = "M_NIFTY";
    internal const string C_USDINR = "C_USDINR";
    internal const string C_EURINR = "C_EURINR";
    internal const string C_JPYINR = "C_JPYINR";
    internal const string Index = "INDEX";
    internal const string FnO = "FNO";
    internal const string CDS = "CDS";
    internal const string Comm = "COMM";
    internal const string FnO100K = "FNO100K";
    internal const string ComboType1 = "COMBOTYPE1";
    internal const string ComboType2 = "COMBOTYPE2";
    internal const string ComboType3 = "COMBOTYPE3";
    internal const string MissingInput = "Choose an instrument, a contract and an exchange.";
    internal const string InvalidInput = "This contract does not trade for the chosen instrument.";
    internal const string IsWrong = " is not a valid choice.";
    internal const string NotRegistered = " is not a registered instrument.";
}
