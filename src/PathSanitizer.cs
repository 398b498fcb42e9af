using System.IO;

/// <summary>
/// Makes names usable as file names.
/// </summary>
internal static class PathSanitizer
{
    /// <summary>
    /// Replaces every character a file name may not hold with '_'; null stays null.
    /// </summary>
    internal static string ReplaceInvalidChars(string name)
    {
        if (name == null)
        {
            return null;
        }
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return name;
    }
}
