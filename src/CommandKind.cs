/// <summary>
/// The code of EventKind.NinjaTraderCommand: the settings page's Connect button sends StartTake and
/// its Disconnect button StopTake.
/// </summary>
internal enum CommandKind
{
    StartTake = 0,
    StopTake = 1,
}
