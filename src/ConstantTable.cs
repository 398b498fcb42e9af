/// <summary>
/// Build-time settings of this edition.
/// </summary>
internal static class ConstantTable
{
    /// <summary>
    /// The edition id ClientTag.ProductId starts with. No edition is built in here, so it is 0.
    /// </summary>
    internal static int Option05 = 0;
}
