/// <summary>
/// The licence kind an edition accepts: Lifetime editions take only lifetime packages.
/// </summary>
internal enum LicenseLevel
{
    Standard = 0,
    Lifetime = 1,
}
