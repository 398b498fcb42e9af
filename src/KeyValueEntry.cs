/// <summary>
/// A key and its value, such as a user name and password.
/// </summary>
internal sealed class KeyValueEntry
{
    internal KeyValueEntry(string key, string value)
    {
        this.Key = key;
        this.Value = value;
    }

    internal string Key { get; private set; }

    internal string Value { get; private set; }
}
