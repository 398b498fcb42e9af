/// <summary>
/// The row frequency ScheduleDownloader keeps from a downloaded schedule.
/// </summary>
internal enum ReportType
{
    Monthly = 0,
    Daily = 1,
    Hourly = 2,
}
