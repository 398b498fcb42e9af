/// <summary>
/// The kind of entry an AlertRule stands for.
/// </summary>
internal enum SeverityLevel
{
    ALARM = 0,
}
