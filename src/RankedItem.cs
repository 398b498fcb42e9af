/// <summary>
/// A visited address and the number of visits it has.
/// </summary>
internal sealed class RankedItem
{
    private string text;

    private int rank;

    internal RankedItem(string text)
    {
        this.text = text;
    }

    internal RankedItem(string text, int rank)
    {
        this.text = text;
        this.rank = rank;
    }

    internal string GetText()
    {
        return this.text;
    }

    internal int GetRank()
    {
        return this.rank;
    }

    internal void SetRank(int value)
    {
        this.rank = value;
    }
}
