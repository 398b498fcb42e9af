using System;
using System.IO;
using System.Threading;

/// <summary>
/// Downloads over HTTP through RetryWebClient. Each failed attempt uses up one try and waits one
/// second; failures are not thrown but reported as empty text or false.
/// </summary>
internal static class WebDownloader
{
    /// <summary>
    /// One attempt. Returns empty text when it fails.
    /// </summary>
    internal static string DownloadString(string url)
    {
        return DownloadStringWithRetry(url, 1);
    }

    /// <summary>
    /// Up to retries attempts of 60 seconds each. Returns empty text when all fail.
    /// </summary>
    internal static string DownloadStringWithRetry(string url, int retries)
    {
        return RetryWebClient.DownloadStringWithRetry(url, retries, 60) ?? string.Empty;
    }

    /// <summary>
    /// Saves the download at path, with up to retries attempts. Returns true once one succeeds.
    /// </summary>
    internal static bool DownloadFile(string url, string path, int retries)
    {
        while (retries > 0)
        {
            try
            {
                using (RetryWebClient client = new RetryWebClient())
                {
                    client.DownloadFile(url, path);
                }
                return true;
            }
            catch
            {
                retries--;
                Thread.Sleep(1000);
            }
        }
        return false;
    }

    /// <summary>
    /// Saves downloaded text as its local copy. A save that fails for want of access is ignored, so
    /// the caller still uses the text it downloaded.
    /// </summary>
    internal static void SaveLocalCopy(string path, string text)
    {
        try
        {
            File.WriteAllText(path, text);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
