/*
 * Keeps one shared instance holding session cookies, the cookies from the last response, and a
 * proxy built from stored settings on first use. CreateSession wraps a LoginBrowser bound to this
 * manager in a tab page, and SetCookies stores the session cookies. DownloadPage uses both cookie
 * sets to fetch a URL and write the body text to a file.
 */
using System.IO;
using System.Net;

internal sealed class SessionManager
{
	private static SessionManager instance;

	private CookieCollection cookies;

	private CookieCollection responseCookies;

	private WebProxy proxy;

	private ProxySettings proxySettings;

	private SessionManager()
	{
		proxySettings = AccountProvider.LoadProxyConfig();
		proxy = proxySettings.CreateProxy();
	}

	/// <summary>
	/// Created lazily on the first call, and the proxy configuration is read only then.
	/// </summary>
	public static SessionManager GetInstance()
	{
		if (instance == null)
		{
			instance = new SessionManager();
		}
		return instance;
	}

	public TabPage2 CreateSession()
	{
		LoginBrowser browser = new LoginBrowser(this);
		TabPage2 page = new TabPage2(StringTable.LookupString(130626405), browser);
		return page;
	}

	public CookieCollection GetCookies()
	{
		return cookies;
	}

	public void SetCookies(CookieCollection value)
	{
		cookies = value;
	}

	public void DownloadPage(string url, string referer, string filePath)
	{
		HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
		request.Accept = StringTable.LookupString(130632148);
		request.Referer = referer;
		request.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
		request.UserAgent = StringTable.LookupString(130632413);
		request.KeepAlive = true;
		request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
		request.AllowAutoRedirect = true;
		request.Expect = string.Empty;
		request.MaximumAutomaticRedirections = 10;
		request.ContentType = string.Empty;
		request.CookieContainer = new CookieContainer();
		if (cookies != null)
		{
			request.CookieContainer.Add(cookies);
		}
		else
		{
			Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130596353), new object[0]);
		}
		// Adds cookies from the previous response only when no session cookie has the same name,
		// ignoring case: with session "sid" and earlier "SID" and "pref", only "pref" is added.
		if (responseCookies != null && responseCookies.Count > 0)
		{
			foreach (Cookie previous in responseCookies)
			{
				bool exists = false;
				if (cookies != null)
				{
					foreach (Cookie current in cookies)
					{
						if (string.Compare(previous.Name, current.Name, ignoreCase: true) == 0)
						{
							exists = true;
							break;
						}
					}
				}
				if (!exists)
				{
					request.CookieContainer.Add(previous);
				}
			}
		}
		if (proxySettings.IsEnabled())
		{
			request.Proxy = proxy;
		}
		HttpWebResponse response = (HttpWebResponse)request.GetResponse();
		// The container's cookies for this URI replace the response's set and become
		// responseCookies for the next call.
		response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
		responseCookies = new CookieCollection();
		responseCookies.Add(response.Cookies);
		StreamReader reader = new StreamReader(response.GetResponseStream());
		string content = reader.ReadToEnd();
		reader.Close();
		// Any existing file at the path is deleted and rewritten with the whole body text.
		if (File.Exists(filePath))
		{
			File.Delete(filePath);
		}
		StreamWriter writer = new StreamWriter(filePath);
		writer.Write(content);
		writer.Flush();
		writer.Close();
	}
}
