/// <summary>
/// One link read from the downloaded resource list: the address to open, and the one to open
/// instead when the first is empty.
/// </summary>
internal sealed class PageInfo
{
    internal PageInfo()
    {
    }

    internal string Url { get; set; }

    internal string FallbackUrl { get; set; }
}
