/// <summary>
/// Stand-in for the always-running consumer the main form hands ticks, backfills, setting changes
/// and Dispose to, and switches off with Disable (bx.Session). Its own code is not part of this
/// project, so it takes those commands and does nothing with them.
/// </summary>
internal sealed class SessionHost : DataProviderBase
{
}
