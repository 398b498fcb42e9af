/// <summary>
/// Ordered by severity, rising from Info to Error.
/// </summary>
public enum LogLevel
{
    Info = 0,
    Warning = 1,
    Error = 2
};
