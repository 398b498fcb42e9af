using System;
using System.Net;
using System.IO;

/// <summary>
/// The Yahoo class is used to authenticate against Yahoo
/// </summary>
sealed internal class LoginService : Authenticator , IAccountRegistrar
{
    /// <summary>
    /// when we login to a Yahoo site, store the cookies here
    /// simplifies access and allows us to access them later
    /// </summary>
    private CookieCollection sessionCookies;

    private CookieCollection jsonCookies;

    /// <summary>
    /// proxy created from the proxy settings
    /// </summary>
    private WebProxy proxy;

    /// <summary>
    /// proxy config
    /// </summary>
    private ProxySettings proxySettings;

    /// <summary>
    /// track the last date/time that a valid login occurred
    /// this is so we don't have to log in constantly
    /// </summary>
    private DateTime lastLogin = new DateTime();

    /// <summary>
    /// the length of one hour in ticks
    /// </summary>
    private static long oneHourTicks = 0;

    /// <summary>
    /// we have already done logins to Yahoo
    /// use the authenticated information for future connections
    /// </summary>
    private static LoginService session = null;

    /// <summary>
    /// our cached Yahoo object is stored here
    /// it is used when we don't need to relogin
    /// </summary>
    private static LoginService cachedInstance = null;

    /// <summary>
    /// the cached time zone offset in seconds
    /// </summary>
    private static int timeZoneOffset = 0;

    /// <summary>
    /// initial timeout is 12 seconds for web requests to Yahoo
    /// </summary>
    private static int defaultTimeout = 12000;

    /// <summary>
    /// tracking of timeout is used for increasing the wait
    /// when connections to Yahoo are unavailable or failing
    /// </summary>
    private static int currentTimeout = 12000;

    /// <summary>
    /// count of failed logins, prevents us from logging in again after a failure
    /// </summary>
    private static int failedLogins = 0;

    /// <summary>
    /// this is a random counter we use to adding to the URL
    /// when retrying a web request.  This is a fancy way to retry
    /// a HTTP request
    /// </summary>
    private static int requestCounter = 0;

    // =====================================================================
    //  initialize the object
    // =====================================================================
    static LoginService()
    {
        // The difference of two times one hour apart is 36,000,000,000 ticks (10,000,000 per
        // second × 3600).
        oneHourTicks = new DateTime(2009, 1, 1, 2, 1, 1).Ticks - new DateTime(2009, 1, 1, 1, 1, 1).Ticks;
        Random rand = new Random();
        // The counter starts at a random value from 0 to 32766, so suffixed URLs differ from those
        // sent in an earlier run.
        requestCounter = rand.Next(32767);
    }

    // =====================================================================
    /// <summary>
    /// initialize the connection
    /// </summary>
    internal LoginService()
    {
        // The proxy is built once per instance. Each request uses it only while the settings
        // report it enabled.
        proxySettings = AccountProvider.LoadProxyConfig();
        proxy = proxySettings.CreateProxy();
    }

    // =====================================================================
    /// <summary>
    /// get the last login date-time for the object
    /// </summary>
    internal DateTime GetLoginTime()
    {
        return lastLogin;
    }

    // =====================================================================
    /// <summary>
    /// set the date/time the object was last logged into
    /// </summary>
    /// <param name="argLastLogin">the date-time to be set</param>
    internal void SetLoginTime(DateTime argLastLogin)
    {
        lastLogin = argLastLogin;
    }

    // =====================================================================
    /// <summary>
    /// set the cookies for the connection, so we don't need to login again
    /// </summary>
    /// <param name="argCookies">the cookies for authentication</param>
    internal static void StartSession(CookieCollection argCookies)
    {
        // Replaces any current session. The login time is set to now, so AcquireSession reuses
        // these cookies for the next 20 hours.
        session = new LoginService();
        session.sessionCookies = argCookies;
        session.SetLoginTime(DateTime.Now);
    }

    // =====================================================================
    /// <summary>
    /// get the Yahoo connection object
    /// </summary>
    internal static LoginService GetInstance()
    {
        // An active session always wins. Otherwise one shared instance is created on first use; it
        // has no cookies, so its requests go out unauthenticated.
        if (session != null)
        {
            return session;
        }
        else if (cachedInstance == null)
        {
            cachedInstance = new LoginService();
        }
        return cachedInstance;
    }

    // =====================================================================
    /// <summary>
    /// actually perform the Yahoo login, this grabs the authentication data
    /// only when it's needed.
    /// </summary>
    /// <param name="argForce">is it a forced login?</param>
    internal static LoginService AcquireSession(bool argForce)
    {
        // Locking the type makes all logins run one at a time, since they share the static session
        // and failure count.
        lock (typeof(LoginService))
        {
            KeyValueEntry user;
            string userName;
            string password;

            // don't do the login again if we have already logged in
            // this saves requests to Yahoo which may look strange
            if (session != null && argForce == false)
            {
                DateTime now = DateTime.Now;
                // The reuse window is 20 × oneHourTicks, i.e. 20 hours. An older session, or any
                // call with argForce, goes on to a fresh login.
                if (now.Ticks - session.GetLoginTime().Ticks < oneHourTicks * 20)
                {
                    return session;
                }
            }

            // if we have failed too many times previously, send an error message back
            if (failedLogins > 0)
            {
                EventRouter.CallMainForm(EventKind.DoYahooLogin, -1, null, null);
                return null;
            }

            // The new instance is stored in session before the credentials are checked. Every
            // failure path below sets session back to null.
            session = new LoginService();

            user = AccountProvider.GetPrimaryEntry();
            userName = user.Key;
            password = user.Value;

            try
            {
                // Missing stored credentials count as a failed login, so later calls stop trying
                // until TryLogin succeeds.
                if ((userName == null) || (password == null))
                {
                    EventRouter.CallMainForm(EventKind.DoYahooLogin, -1, null, null);
                    session = null;
                    failedLogins++;
                }
                else if (session.ValidateCredentials(userName, password) == false)
                {
                    EventRouter.CallMainForm(EventKind.DoYahooLogin, -1, null, null);
                    session = null;
                    failedLogins++;
                }
                else
                {
                    session.SetLoginTime(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                // A login that throws also counts as a failure.
                Logger.WriteMessage(LogLevel.Error, "Yahoo Connection fails - DoLogin");
                Logger.WriteMessage(LogLevel.Error, ex);
                session = null;
                failedLogins++;
            }
        }

        // Returns null after any failure; a new login is stored only after ValidateCredentials
        // returns true.
        return session;
    }

    // =====================================================================
    /// <summary>
    /// this is another metho d for performing a login to an account
    /// </summary>
    /// <param name="argUserName">the username for the account</param>
    /// <param name="argPassword">the password for the account</param>
    /// <param name="argForce">boolean of true if we force to use the provided username/password</param>
    internal static bool TryLogin(string argUserName, string argPassword, bool argForce)
    {
        bool lLogin = false;

        Logger.WriteMessage(LogLevel.Info, "Attempting Login to Yahoo Website Manually");

        LoginService lYahoo = new LoginService();

        try
        {
            // With argForce the credentials are not sent to the site. They are accepted and saved
            // as given, and the new session holds no cookies.
            if (argForce == false)
            {
                lLogin = lYahoo.ValidateCredentials(argUserName, argPassword);
            }
            else
            {
                lLogin = true;
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage("Attempting Login to Yahoo Website Manually", ex);
        }

        if (lLogin == false)
        {
            // A failed manual login also clears a session that was still valid. failedLogins is
            // left as it was.
            session = null;
        }
        else
        {
            session = lYahoo;
            session.SetLoginTime(DateTime.Now);

            KeyValueEntry connection = new KeyValueEntry(argUserName, argPassword);
            // Only accepted credentials become the primary entry. Resetting failedLogins lets
            // AcquireSession log in again.
            AccountProvider.SavePrimaryEntry(connection);

            failedLogins = 0;
        }

        Logger.WriteMessage(LogLevel.Info, "Finish Login to Yahoo Website Manually");

        return lLogin;
    }

    // =====================================================================
    /// <summary>
    /// web request to send a username/password to the Yahoo login system
    /// </summary>
    /// <param name="sUid">the username for the system</param>
    /// <param name="sPwd">the password for the system</param>
    /// <returns>if authentication is successful</returns>
    public bool PerformLogin(string sUid, string sPwd)
    {
        bool retVal = false;
        string url = "https://login.yahoo.com/config/login?.intl=us&.done=http%3a//finance.yahoo.com";
        string referer = "";

        string postDat = string.Format("login={0}&passwd={1}&.persistent=y&passwd_raw=&.save=Sign In", Uri.EscapeDataString(sUid ?? string.Empty), Uri.EscapeDataString(sPwd ?? string.Empty));
        var req = WebRequest.Create(url) as HttpWebRequest;
        req.Accept = "text/html, application/xhtml+xml, */*";
        req.Referer = referer;
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        req.UserAgent = "AceTraderPro";
        req.KeepAlive = true;
        req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable);
        req.AllowAutoRedirect = true;
        req.Expect = string.Empty;
        req.MaximumAutomaticRedirections = 10;
        req.Timeout = currentTimeout;

        req.Method = "POST";
        // EscapeDataString leaves only ASCII in the form data, so the character count equals the
        // UTF-8 byte count the writer sends.
        req.ContentLength = postDat.Length;
        req.ContentType = "application/x-www-form-urlencoded";
        // The fresh container collects the cookies set while the redirects are followed. The
        // session keeps the ones it holds for the login URL.
        req.CookieContainer = new CookieContainer();

        // is a proxy set in the config file?
        if (proxySettings.IsEnabled())
        {
            req.Proxy = proxy;
        }

        var sw = new StreamWriter(req.GetRequestStream());
        sw.Write(postDat);
        sw.Close();
        var resp = (HttpWebResponse)req.GetResponse();
        resp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);

        sessionCookies = new CookieCollection();
        sessionCookies.Add(resp.Cookies);

        // we must have more than 3 cookies, if not we have not logged in correctly
        if (sessionCookies.Count > 3)
        {
            retVal = true;

            // if we logged in successfully, then reset the timeout back to our
            // default timeout for Yahoo
            currentTimeout = defaultTimeout;
        }
        else
        {
            // Each login that yields 3 or fewer cookies gives later logins one more second, e.g.
            // 12000 → 13000 → 14000 ms. A success resets the timeout to 12000.
            currentTimeout = currentTimeout + 1000;
        }

        // The body is read only to finish the response; its content is not used.
        var sr = new StreamReader(resp.GetResponseStream());
        sr.ReadToEnd();
        sr.Close();

        return retVal;
    }

    // =====================================================================
    /// <summary>
    /// actually perform a login against the Yahoo website
    /// </summary>
    /// <param name="sUid">the username for logging in</param>
    /// <param name="sPwd">the password for authentication</param>
    /// <returns>the status of the authentication</returns>
    public bool ValidateCredentials(string sUid, string sPwd)
    {
        bool retVal = false;
        try
        {
            retVal = PerformLogin(sUid, sPwd);
        }
        catch
        {
            // On any exception the login is retried once with Expect100Continue off. That setting
            // is process-wide, so requests started during the retry also see it off. The previous
            // value is restored afterwards, and a second failure returns false.
            bool temp = ServicePointManager.Expect100Continue;
            try
            {
                ServicePointManager.Expect100Continue = false;
                retVal = PerformLogin(sUid, sPwd);
            }
            catch { }
            ServicePointManager.Expect100Continue = temp;
        }
        return retVal;
    }

    // =====================================================================
    /// <summary>
    /// get a web page from Yahoo
    /// </summary>
    /// <param name="url">the URL of the request</param>
    /// <param name="referer">the referrer</param>
    /// <param name="saveFile">the save file location</param>
    public void DownloadPage(string url, string referer, string saveFile)
    {

        DownloadPage(url, referer, saveFile, false);
    }

    // =====================================================================
    /// <summary>
    /// get a web page from Yahoo
    /// </summary>
    /// <param name="url">the URL of the request</param>
    /// <param name="referer">the referrer</param>
    /// <param name="saveFile">the save file location</param>
    /// <param name="argJSON">is this a JSON request</param>
    public void DownloadPage(string url, string referer, string saveFile, bool argJSON)
    {
        if (argJSON)
        {
            // Appending "&aotm" and the counter gives each request a distinct URL, e.g. counter
            // 1234 adds "&aotm1234". The url must already carry a query string for this to stay a
            // parameter.
            url = url + "&aotm" + requestCounter.ToString();
            requestCounter++;
        }

        var req = WebRequest.Create(url) as HttpWebRequest;
        req.Accept = "text/html, application/xhtml+xml, */*";
        req.Referer = referer;
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        req.UserAgent = "AceTraderPro";
        req.KeepAlive = true;
        req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        req.AllowAutoRedirect = true;
        req.Expect = string.Empty;
        req.MaximumAutomaticRedirections = 10;
        req.ContentType = string.Empty;

        req.CookieContainer = new CookieContainer();

        // Only the login cookies are sent. Cookies set by this response are not kept for later
        // requests.
        if (sessionCookies != null)
        {
            req.CookieContainer.Add(sessionCookies);
        }
        
        // is a proxy set in the config file?
        if (proxySettings.IsEnabled())
        {
            req.Proxy = proxy;
        }

        var resp = (HttpWebResponse)req.GetResponse();
        resp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);

        var sr = new StreamReader(resp.GetResponseStream());
        string msg = sr.ReadToEnd();
        sr.Close();

        // The whole body is held as one string, then replaces any earlier file.
        if (File.Exists(saveFile))
        {
            File.Delete(saveFile);
        }
        var sw = new StreamWriter(saveFile);
        sw.Write(msg);
        sw.Flush();
        sw.Close();
    }

    // =====================================================================
    public void PostPage(string url, string postDat, string referer, string saveFile)
    {
        // Unlike DownloadPage, the counter suffix is always appended here, so url must already
        // carry a query string.
        url = url + "&aotm" + requestCounter.ToString();
        requestCounter++;

        var req = WebRequest.Create(url) as HttpWebRequest;
        req.Accept = "text/html, application/xhtml+xml, */*";
        req.Referer = referer;
        req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        req.UserAgent = "AceTraderPro";
        req.KeepAlive = true;
        req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        req.AllowAutoRedirect = true;
        req.Expect = string.Empty;
        req.MaximumAutomaticRedirections = 10;
        req.CookieContainer = new CookieContainer();

        if (sessionCookies != null)
        {
            req.CookieContainer.Add(sessionCookies);
        }

        req.Method = "POST";
        // The length is the character count, so postDat must be ASCII for it to match the bytes
        // written.
        req.ContentLength = postDat.Length;
        req.ContentType = "application/x-www-form-urlencoded";

        // is a proxy set in the config file?
        if (proxySettings.IsEnabled())
        {
            req.Proxy = proxy;
        }

        var sw = new StreamWriter(req.GetRequestStream());
        sw.Write(postDat);
        sw.Close();
        var resp = (HttpWebResponse)req.GetResponse();
        resp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);

        var sr = new StreamReader(resp.GetResponseStream());
        string msg = sr.ReadToEnd();
        sr.Close();

        if (File.Exists(saveFile))
        {
            File.Delete(saveFile);
        }

        var sw2 = new StreamWriter(saveFile);
        sw2.Write(msg);
        sw2.Flush();
        sw2.Close();
    }

    // =====================================================================
    /// <summary>
    /// get the time zone offset value for our account
    /// </summary>
    /// <returns>our offset</returns>
    internal static int GetTimeZoneOffset()
    {
        // Zero doubles as "not fetched yet", so after a failed fetch every call tries again.
        if (timeZoneOffset != 0)
        {
            return timeZoneOffset;
        }

        try
        {
            // get timezone from Yahoo data
            timeZoneOffset = FetchTimeZoneOffset("^GSPC");
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage("Timezone Fails", ex);
        }

        // The fallback of -18000 seconds (-5 hours) is returned without being cached.
        if (timeZoneOffset == 0)
        {
            Logger.WriteMessage(LogLevel.Error,"TIMEZONE OF IS ZERO: THIS IS BAD, ASSUMING 18000.");
            return -18000;
        }

        return timeZoneOffset;
    }

    // =====================================================================
    /// <summary>
    /// set the time zone for our account
    /// </summary>
    /// <param name="sSym">the symbol to retrieve to set up the time zone</param>
    /// <returns>the time zone offset</returns>
    internal static int FetchTimeZoneOffset(string sSym)
    {
        int retVal = 0;

        // Yahoo: URL to retrieve data for the time zone
        string sURL = "https://finance.yahoo.com/_td_charts_api/resource/charts;comparisonTickers=;debug=;gmtz=0;includeExpandedTrading=false;indicators=%5B%7B%22field%22%3A%22volume%22%2C%22type%22%3A%22column%22%2C%22color%22%3A%22grey%22%2C%22mapping%22%3A%22left%22%2C%22links%22%3A%5B%5D%2C%22params%22%3A%5B%5D%7D%2C%7B%22field%22%3A%22regularMarketVolume%22%2C%22type%22%3A%22column%22%2C%22color%22%3A%22grey%22%7D%2C%7B%22field%22%3A%22width%22%2C%22type%22%3A%22line%22%2C%22color%22%3A%22%234A4A4A%22%2C%22mapping%22%3A%22right%22%2C%22links%22%3A%5B%5D%2C%22params%22%3A%5B%5D%7D%2C%7B%22field%22%3A%22gmtOffSetMilliseconds%22%2C%22type%22%3A%22line%22%2C%22color%22%3A%22%234A4A4A%22%2C%22mapping%22%3A%22right%22%2C%22links%22%3A%5B%5D%2C%22params%22%3A%5B%5D%7D%2C%7B%22field%22%3A%22currentTradingPeriod.pre.gmtoffset%22%2C%22type%22%3A%22line%22%2C%22color%22%3A%22%234A4A4A%22%2C%22mapping%22%3A%22right%22%2C%22links%22%3A%5B%5D%2C%22params%22%3A%5B%5D%7D%2C%7B%22field%22%3A%22currentTradingPeriod.regular.gmtoffset%22%2C%22type%22%3A%22line%22%2C%22color%22%3A%22%234A4A4A%22%2C%22mapping%22%3A%22right%22%2C%22links%22%3A%5B%5D%2C%22params%22%3A%5B%5D%7D%2C%7B%22field%22%3A%22currentTradingPeriod.post.gmtoffset%22%2C%22type%22%3A%22line%22%2C%22color%22%3A%22%234A4A4A%22%2C%22mapping%22%3A%22right%22%2C%22links%22%3A%5B%5D%2C%22params%22%3A%5B%5D%7D%5D;intervals=%5B%221wk%22%2C%221mo%22%5D;period2=;periodicity=1wk;period1=0;range=5y;rangeSymbols=%5B%22%5EGSPC%22%5D;ssl=true;&lang=en-CA&region=CA";
        sURL = sURL.Replace("%SYMBOL%", sSym);

        string sURLRef = "";

        // create our Yahoo connection
        LoginService lYahoo = AcquireSession(false);
        if (lYahoo == null)
        {
            Logger.WriteMessage(LogLevel.Error, "Unable to set up time zone, no options can be found.");
            throw new Exception("Unable to setup time zone.");
        }

        string sOut = System.IO.Path.GetTempFileName();

        // post the request
        lYahoo.DownloadPage(sURL, sURLRef, sOut);

        // stream the output file            
        var sOutFile = new StreamReader(sOut);

        string sLine = null;            

        // get the gmtoffset line
        sLine = sOutFile.ReadLine();
        if (sLine == null)
        {
            sOutFile.Close();
            File.Delete(sOut);
            throw new Exception("Failed to setup time zone.");
        }

        sLine = sOutFile.ReadLine();
        if (sLine == null)
        {
            sOutFile.Close();
            File.Delete(sOut);
            throw new Exception("Failed to setup time zone.");
        }

        sLine = sOutFile.ReadLine();
        if (sLine == null)
        {
            sOutFile.Close();
            File.Delete(sOut);
            throw new Exception("Failed to setup time zone.");
        }

        sLine = sOutFile.ReadLine();
        if (sLine == null)
        {
            sOutFile.Close();
            File.Delete(sOut);
            throw new Exception("Failed to setup time zone.");
        }

        // skip a leading configuration line if present
        sLine = sOutFile.ReadLine();
        if (sLine != null && sLine.ToLower().StartsWith("var gcscfg;") == true)
        {
            sLine = sOutFile.ReadLine();
        }

        if (sLine == null)
        {
            sOutFile.Close();
            File.Delete(sOut);
            throw new Exception("Failed to setup time zone.");
        }

        sLine = sLine.Trim();
        // The trimmed line must hold exactly one colon, e.g. "key: -14400" yields -14400 after
        // trimming and parsing.
        string[] sTZ = sLine.Split(':');
        if (sTZ == null || sTZ.Length != 2)
        {
            sOutFile.Close();
            File.Delete(sOut);

            throw new Exception("Failed to setup time zone properly, Sam must need to fix this code.");
        }

        string sTZ2 = sTZ[1];
        if (string.IsNullOrEmpty(sTZ2))
        {
            sOutFile.Close();
            File.Delete(sOut);

            throw new Exception("Failed to setup time zone properly, Sam must need to fix this code.");
        }

        // The value must parse as an int and lie strictly between -43200 and 43200 seconds; either
        // bound itself throws.
        sTZ2 = sTZ2.Trim();

        // try to parse our timezone from Yahoo output into Integer format
        if (int.TryParse(sTZ2, out retVal) == false)
        {
            retVal = 0;
            sOutFile.Close();
            File.Delete(sOut);

            throw new Exception("Failed to setup time zone properly, Sam must need to fix this code.");
        }

        // timezone in Seconds must be more than - 12 Hours
        if (retVal <= -12 * 3600)
        {
            retVal = 0;
            sOutFile.Close();
            File.Delete(sOut);

            throw new Exception("Failed to setup time zone properly, Sam must need to fix this code.");
        }

        // timezone in Seconds must be less than + 12 Hours
        if (retVal >= 12 * 3600)
        {
            retVal = 0;
            sOutFile.Close();
            File.Delete(sOut);

            throw new Exception("Failed to setup time zone properly, Sam must need to fix this code.");
        }

        sOutFile.Close();
        File.Delete(sOut);

        return retVal;
    }

    // =====================================================================
}
