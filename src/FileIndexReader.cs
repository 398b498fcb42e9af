using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Indexes a price-data folder for the backfill page: one subfolder per market, one file per
/// symbol inside it.
/// </summary>
internal sealed class FileIndexReader
{
    private FileIndexReader()
    {
    }

    /// <summary>
    /// Maps each file name, without extension, to "path|market", the market being the name of the
    /// subfolder that holds the file. Files directly in folder belong to no market and are left out;
    /// of two files with one name the first found is kept.
    /// </summary>
    internal static Dictionary<String, String> LoadFileMap(String folder)
    {
        Dictionary<String, String> map = new Dictionary<String, String>();
        foreach (String marketFolder in Directory.GetDirectories(folder))
        {
            String market = Path.GetFileName(marketFolder);
            foreach (String file in Directory.GetFiles(marketFolder))
            {
                String name = Path.GetFileNameWithoutExtension(file);
                if (!map.ContainsKey(name))
                {
                    map.Add(name, file + "|" + market);
                }
            }
        }
        return map;
    }
}
