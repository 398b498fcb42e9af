/// <summary>
/// The feed providers whose settings come from the server configuration.
/// </summary>
internal enum ProviderKey
{
    MCXDirect = 0,
    FnODirect = 1,
    NCDEXDirect = 2,
    CurrencyDer = 3,
    Equity = 4,
    Forex = 5,
    Yahoo = 6,
    Combo = 7,
    ComboType2 = 8,
}
