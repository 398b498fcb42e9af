/// <summary>
/// Build-time settings of this edition.
/// </summary>
internal static class ConstantTable
{
    /// <summary>
    /// The edition id ClientTag.ProductId starts with: 0 is the base product.
    /// </summary>
    internal static int Option05 = 0;
}
