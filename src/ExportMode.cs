/// <summary>
/// What ProcessLauncher.RunScriptFile tells the charting program about the file it imports. The
/// file writes one command line for File, AlsoIndex and AlsoAll; each caller names the mode in its
/// own words, so the eight-column exports share File's value and the exports that add open
/// interest as a ninth column share AlsoAll's.
/// </summary>
internal enum ExportMode
{
    File = 0,
    Upload = 0,
    Text = 0,
    Remote = 0,
    Feed = 0,
    Script = 0,
    Csv = 0,
    AlsoIndex = 1,
    AlsoAll = 2,
    datefmt_mdy = 2,
    Vertica = 2,
}
