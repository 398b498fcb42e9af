/// <summary>
/// What an AlertRule does when a value crosses one of its limits.
/// </summary>
internal enum AlertKind
{
    NoAction = 0,
    BeepOnly = 1,
    BeepAndMsgBox = 2,
}
