/// <summary>
/// The result of a licence check. ClientTag answers Valid or Invalid where MainForm2 reads Allow or
/// Unknown, so those pairs share one value: a valid licence enables the program, and a refused one
/// leads to registration.
/// </summary>
internal enum LicenseStatus
{
    Unknown = 0,
    Invalid = 0,
    Allow = 1,
    Valid = 1,
    Expired = 2,
    None = 3,
}
