/// <summary>
/// One saved document entry. Category and scope start from the same lookup strings that
/// ConfigStore.SetValue passes, so an entry read without those attributes keeps these defaults.
/// </summary>
internal sealed class ConfigEntry2
{
    private string _Path;

    private string _RelName;

    private string _FileType = StringTable.LookupString(130629295);

    private string _ViewComponent = StringTable.LookupString(130624841);

    internal string GetValue()
    {
        return _Path;
    }
    internal void SetValue(string value)
    {
        _Path = value;
    }

    internal string GetKey()
    {
        return _RelName;
    }
    internal void SetKey(string value)
    {
        _RelName = value;
    }

    internal string GetCategory()
    {
        return _FileType;
    }
    internal void SetCategory(string value)
    {
        _FileType = value;
    }

    internal string GetScope()
    {
        return _ViewComponent;
    }
    internal void SetScope(string value)
    {
        _ViewComponent = value;
    }
}
