using System;
using System.IO;
internal static class LenToPosState
{
 /// <summary>
 /// The coder state 0 to 11: states 0 to 6 follow a literal, 7 to 11 a match or a rep.
 /// </summary>
 public struct Token
 {
  public UInt32 Value;

  public void Init()
  {
      Value = 0;
  }

  public void UpdateChar()
  {
      if (Value < 4)
          Value = 0;
      else if (Value < 10)
          Value -= 3;
      else
          Value -= 6;
  }

  public void UpdateMatch()
  {
      Value = (UInt32)(Value < 7 ? 7 : 10);
  }

  public void UpdateRep()
  {
      Value = (UInt32)(Value < 7 ? 8 : 11);
  }

  public void UpdateShortRep()
  {
      Value = (UInt32)(Value < 7 ? 9 : 11);
  }

  /// <summary>Gets whether the last packet was a literal, so the next literal is coded without a match byte.</summary>
  public bool IsCharState()
  {
      return Value < 7;
  }
 }

 /// <summary>
 /// Maps a match length to its length state.
 /// </summary>
 /// <param name="len">The match length.</param>
 /// <returns>The length state.</returns>
 public static UInt32 GetLenToPosState(UInt32 len)
 {
     // Lengths 2 to 5 map to states 0 to 3, and longer lengths map to 3. Lengths below 2 wrap to a
     // large uint and also give 3.
     UInt32 state = len - 2;

     if (state < 4)
     {
         return state;
     }
     else
     {
         return 3;
     }
 }
}


/// <summary>
/// Downloads remote files to check availability and to read dates from a listing.
/// </summary>
internal sealed class VersionDateReader
{
    public VersionDateReader()
    {
    }

    /// <summary>
    /// Determines if the remote file can be downloaded into a temporary file.
    /// </summary>
    /// <returns>A flag indicating whether the download succeeded.</returns>
    internal static bool CheckTempAccess()
    {
        bool result = false;
        string res = StringTable.LookupString(130648692);
        // GetTempFileName creates an empty file. The finally block deletes it on every path.
        string path = System.IO.Path.GetTempFileName();
        try
        {
            // Only a true result counts as access. Any exception counts as failure.
            if (WebDownloader.DownloadFile(res, path, 2))
            {
                result = true;
            }
        }
        catch
        {
            // Don't throw any Exceptions here, a failure simply means that the check did not succeed.
        }
        finally
        {
            if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
        }
        return result;
    }

    /// <summary>
    /// Downloads a listing and returns the latest date found in its third column.
    /// </summary>
    /// <returns>The latest date, or 1 January 2000 when none was read.</returns>
    internal static DateTime ReadLatestDate()
    {
        // Returned unchanged when the download fails or no line yields a date.
        DateTime latest = new DateTime(2000, 1, 1);
        string res = StringTable.LookupString(130648684);
        string path = System.IO.Path.GetTempFileName();
        FileStream fileStream = null;
        StreamReader reader = null;
        try
        {
            if (!WebDownloader.DownloadFile(res, path, 2))
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130649063), new object[0]);
                return latest;
            }
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            reader = new StreamReader(fileStream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                Logger.WriteMessage(LogLevel.Info, line, new object[0]);
                // Lines with fewer than nine fields are skipped. The date is the third field.
                string[] fields = line.Split(StringTable.LookupString(130629322).ToCharArray());
                if (fields == null || fields.Length < 9)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641348), new object[0]);
                    continue;
                }
                string dateText = fields[2];
                if (string.IsNullOrEmpty(dateText))
                {
                    continue;
                }
                dateText = dateText.Trim();
                if (dateText[0] == '"')
                {
                    dateText = dateText.Substring(1);
                }
                if (dateText[dateText.Length - 1] == '"')
                {
                    dateText = dateText.Substring(0, dateText.Length - 1);
                }
                // The date is read as month/day/year, so "03/15/2021" is 15 March 2021. Fewer than
                // three parts, or an impossible date, throws. The catch below then returns the
                // latest date found so far.
                string[] parts = dateText.Split('/');
                int year = 0;
                int month = 0;
                int day = 0;
                // A non-numeric part ends the whole scan, not just this line.
                if (!int.TryParse(parts[0], out month))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130648964), new object[] { parts[0] });
                    return latest;
                }
                if (!int.TryParse(parts[1], out day))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130648996), new object[] { parts[1] });
                    return latest;
                }
                if (!int.TryParse(parts[2], out year))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130648922), new object[] { parts[2] });
                    return latest;
                }
                DateTime date = new DateTime(year, month, day);
                if (latest < date)
                {
                    latest = date;
                }
            }
        }
        catch
        {
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
            }
            if (reader != null)
            {
                reader.Dispose();
            }
            if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
        }
        return latest;
    }
}
