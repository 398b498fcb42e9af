/// <summary>
/// Which of the next three monthly expiries a dated contract falls on.
/// </summary>
internal enum ContractCode
{
    None = 0,
    Current = 1,
    Next = 2,
    Far = 3,
}
