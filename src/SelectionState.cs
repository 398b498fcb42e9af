/// <summary>
/// Holds a name and an array of names. SetNames keeps the caller's array reference, not a copy.
/// </summary>
internal sealed class SelectionState
{
    // NAME
    private string _sName;

    private string[] _target;

    internal string GetName()
    {
        return _sName;
    }
    internal void SetName(string value)
    {
        _sName = value;
    }

    internal string[] GetNames()
    {
        return _target;
    }
    internal void SetNames(string[] value)
    {
        _target = value;
    }
}
