/*
 * Extends WebClient so each request it creates gets a timeout in milliseconds, 60000 unless one is
 * given, and adds static helpers that download a string with retries. In the helpers Timeout is in
 * seconds and Retry is the total number of attempts. Each failure uses up one attempt and is
 * followed by a one second pause, and null comes back when every attempt fails or Retry starts at
 * zero or below.
 */
using System;
using System.Net;
using System.Threading;

public sealed class RetryWebClient : WebClient
{
    int _timeOut;
    public RetryWebClient() : this(60000)
    {
    }
    public RetryWebClient(int Timeout)
    {
        SetTimeout(Timeout);
    }

    public int GetTimeout()
    {
        return _timeOut;
    }
    public void SetTimeout(int value)
    {
        _timeOut = value;
    }

    /// <summary>
    /// WebClient calls this for every request, so the instance timeout applies to each of them.
    /// </summary>
    protected override WebRequest GetWebRequest(Uri address)
    {
        WebRequest r = base.GetWebRequest(address);
        if (r != null)
        {
            r.Timeout = GetTimeout();
        }
        return r;
    }

    public static string DownloadStringWithRetry(string Url, int Retry, int Timeout)
    {
        string resp = null;
        while (Retry > 0)
        {
            try
            {
                RetryWebClient ma = new RetryWebClient(Timeout * 1000);
                resp = ma.DownloadString(Url);
            }
            catch 
            {
                Retry--;
                Thread.Sleep(1000);
                continue;
            }
            break;
        }
        return resp;
    }

    public static string DownloadStringNoCache(string Url, int Retry, int Timeout)
    {
        string resp = null;
        while (Retry > 0)
        {
            try
            {
                RetryWebClient ma = new RetryWebClient(Timeout * 1000);
                // NoCacheNoStore means the response is neither read from nor stored in a cache.
                // Example: Retry 3 and Timeout 30 allow three attempts of 30000 ms each.
                ma.CachePolicy = new System.Net.Cache.RequestCachePolicy (System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                resp = ma.DownloadString(Url);
            }
            catch
            {
                Retry--;
                Thread.Sleep(1000);
                continue;
            }
            break;
        }
        return resp;
    }

    public static bool TryDownloadLong(string Url, int Retry, int Timeout, out long value)
    {
        string resp = RetryWebClient.DownloadStringWithRetry(Url, Retry, 45);
        // A null or non-numeric response gives false and a value of 0.
        bool ret = long.TryParse(resp, out value);
        return ret;
    }
}
