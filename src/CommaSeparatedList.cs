/// <summary>
/// The fields of a comma-separated header line, trimmed and upper-cased, so columns are found by
/// name whatever their case.
/// </summary>
internal sealed class CommaSeparatedList
{
    private string[] items;

    internal CommaSeparatedList(string line)
    {
        items = (line ?? string.Empty).ToUpper().Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = items[i].Trim();
        }
    }

    /// <summary>
    /// The position of the field equal to name ignoring case, or -1.
    /// </summary>
    internal int IndexOfItem(string name)
    {
        return System.Array.IndexOf(items, name.Trim().ToUpper());
    }
}
