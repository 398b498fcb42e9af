/// <summary>
/// Which feed's symbol list GetAvailableSymbolList asks the main form for. The numbers are the
/// indexes SymbolSelectionForm sends, 0 for MCX up to 6 for Yahoo.
/// </summary>
internal enum LookupKind
{
    McxDirect = 0,
    FnoDirect = 1,
    NcdexDirect = 2,
    CurrencyDer = 3,
    Equity = 4,
    Forex = 5,
    Yahoo = 6,
    Combo = 7,
    ComboType2 = 8,
}
