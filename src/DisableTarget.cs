/// <summary>
/// The service a Disable command sent to the main form switches off, given as its index.
/// </summary>
internal enum DisableTarget
{
    Session = 0,
}
