using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Unpacks the zip archives the end-of-day downloaders fetch.
/// </summary>
internal sealed class ZipExtractor
{
    private ZipExtractor()
    {
    }

    /// <summary>
    /// Extracts the entries of zipFile whose names match fileFilter (all when null) into
    /// targetDir, creating it and overwriting files already there. restoreDateTime gives the
    /// files the times stored in the archive. A damaged or missing archive throws.
    /// </summary>
    internal static void ExtractArchive(string zipFile, string targetDir, string fileFilter, bool restoreDateTime)
    {
        new FastZip().ExtractZip(zipFile, targetDir, FastZip.Overwrite.Always, null, fileFilter, null, restoreDateTime);
    }
}
