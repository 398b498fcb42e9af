namespace AceWCFFeed
{
    /// <summary>
    /// What a FeedData holds. None, the default, is live ticks (and the failure answer).
    /// </summary>
    public enum FeedCommandType
    {
        None = 0,
        SatisfyBackfillRequest = 1,
    }
}
