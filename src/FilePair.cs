/// <summary>
/// Holds two strings, set together by the two-argument constructor or left null.
/// </summary>
internal sealed class FilePair
{
    internal string first;
    internal string second;

    internal FilePair() { }

    internal FilePair(string fileName, string accessPath)
    {
        first = fileName;
        second = accessPath;
    }
}
