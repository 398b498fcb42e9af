/// <summary>
/// One entry of a combo box: the name it shows and the value it stands for.
/// </summary>
internal sealed class ChoiceItem
{
    internal string Name { get; set; }

    internal string Value { get; set; }

    /// <summary>
    /// The combo box shows the name.
    /// </summary>
    public override string ToString()
    {
        return this.Name;
    }
}
