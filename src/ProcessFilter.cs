/// <summary>
/// One level of a WindowFinder search: the window title text and the class-name prefix a window
/// must show. A null or empty part matches every window.
/// </summary>
internal sealed class ProcessFilter
{
    private string name;
    private string value;

    internal ProcessFilter(string name, string value)
    {
        this.name = name;
        this.value = value;
    }

    /// <summary>
    /// The title text.
    /// </summary>
    internal string GetName()
    {
        return name;
    }

    /// <summary>
    /// The class-name prefix.
    /// </summary>
    internal string GetValue()
    {
        return value;
    }
}
