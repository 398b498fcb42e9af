internal enum CommandArgs
{
    Backfill = 0,
    Work = 1,
}
