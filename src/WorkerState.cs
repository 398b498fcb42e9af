/// <summary>
/// The save workers of HistoryDataProvider: Running until Close asks them to stop.
/// </summary>
internal enum WorkerState
{
    Running = 0,
    Stopping = 1,
    Stopped = 2,
}
