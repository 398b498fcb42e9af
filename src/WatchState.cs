/// <summary>
/// The import-folder watcher of FileImportService. Idle, the default, means no folder is watched.
/// </summary>
internal enum WatchState
{
    Idle = 0,
    Running = 1,
    Stopped = 2,
}
