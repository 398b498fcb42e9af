/// <summary>
/// Which of the next three monthly expiries a dated contract falls on; files name them in their
/// own words.
/// </summary>
internal enum ContractCode
{
    None = 0,
    NearMonth = 1,
    Current = 1,
    NextMonth = 2,
    Next = 2,
    FarMonth = 3,
    Far = 3,
}
