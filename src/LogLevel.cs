/// <summary>
/// Info, Warning and Error rise in severity; the kinds after them are labels in no order of severity.
/// </summary>
public enum LogLevel
{
    Info = 0,
    Warning = 1,
    Error = 2,
    Debug = 3,
    Internal = 4,
    EventProc = 5,
    System = 6,
    Success = 7
};
