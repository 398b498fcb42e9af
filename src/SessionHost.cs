/// <summary>
/// Stand-in for the always-running consumer the main form hands ticks, backfills, setting changes
/// and Dispose to, and switches off with Disable (DisableTarget.Session). What it does with them
/// cannot be worked out from its callers and no class of the program takes that place, so it takes
/// those commands and does nothing with them.
/// </summary>
internal sealed class SessionHost : DataProviderBase
{
}
