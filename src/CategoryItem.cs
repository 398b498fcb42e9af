/// <summary>
/// Holds a text and a description; ToString returns only the text.
/// </summary>
internal sealed class CategoryItem
{
	public override string ToString()
	{
		return this.Text;
	}

	internal string Text = string.Empty;

	internal string Description = string.Empty;
}
