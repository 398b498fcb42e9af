using System.Collections;

/// <summary>
/// Orders RankedItems by rank, highest first.
/// </summary>
internal sealed class RankDescendingComparer : IComparer
{
    public int Compare(object x, object y)
    {
        return ((RankedItem)y).GetRank().CompareTo(((RankedItem)x).GetRank());
    }
}
