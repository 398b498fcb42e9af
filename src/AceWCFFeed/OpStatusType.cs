namespace AceWCFFeed
{
    /// <summary>
    /// Whether a FeedData call worked. Success is the default, which answers that set no status
    /// carry.
    /// </summary>
    public enum OpStatusType
    {
        Success = 0,
        Failure = 1,
    }
}
