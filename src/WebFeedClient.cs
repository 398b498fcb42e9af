using System;
using System.Net;
using System.IO;
using System.Collections.Generic;	//List<string>

	sealed class WebFeedClient
	{
		CookieCollection cookies = null;
		WebProxy proxy;
		ProxySettings proxySetting;
		String absoluteFeedURL;
		public bool HasCookies()
		{
			if (cookies == null || cookies.Count== 0)
				return false;
			return true;
		}
		public void ClearCookiesUnless(bool isDispose)
		{
			if(!isDispose)
				cookies= null;
		}
		static long ticks;
		
		static WebFeedClient ()
		{
			ticks = new DateTime(2009,1,1,2,1,1).Ticks - new DateTime(2009,1,1,1,1,1).Ticks;
		}
		private WebFeedClient(string _localClearWebFeedUrl)
		{
			proxySetting = AccountProvider.LoadProxyConfig();
			proxy = proxySetting.CreateProxy();
			absoluteFeedURL = _localClearWebFeedUrl;
			Random Rand = new Random();
			nUniquifyValue = Rand.Next(32767);
		}
		private static WebFeedClient mcxWebHandler;
		private static WebFeedClient ncdexWebHandler;
		private static WebFeedClient fnoWebHandler;
		private static WebFeedClient currencyWebHandler;
		private static WebFeedClient eqWebHandler;
		private static WebFeedClient forexWebHandler;
		private static WebFeedClient yahooWebHandler;
		int LoginTryCount = 0;
		int nUniquifyValue = 0;
		
		private int _Resolution = -1;
		internal static WebFeedClient GetClient(EntryKind market)
		{
			WebFeedClient handler = null;
			switch (market)
			{
				case EntryKind.MCXDirect:
					if (mcxWebHandler == null)
					{
						var cmdtyUrl = SettingsCache.GetPrimaryKey();
						mcxWebHandler = new WebFeedClient(cmdtyUrl);
						handler = mcxWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = mcxWebHandler;
					}
					break;
				case EntryKind.NCDEXDirect:
					if (ncdexWebHandler == null)
					{
						var ncdexUrl = SettingsCache.GetTertiaryKey();
						ncdexWebHandler = new WebFeedClient(ncdexUrl);
						handler = ncdexWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = ncdexWebHandler;
					}
					break;
				case EntryKind.CurrencyDer:
					if (currencyWebHandler == null)
					{
						var ciLocalClearWebFeedUrl = SettingsCache.GetQuaternaryKey();
						currencyWebHandler = new WebFeedClient(ciLocalClearWebFeedUrl);
						handler = currencyWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = currencyWebHandler;
					}
					break;
				case EntryKind.Equity:
					if (eqWebHandler == null)
					{
						var eqUrl = SettingsCache.GetQuinaryKey();
						eqWebHandler = new WebFeedClient(eqUrl);
						handler = eqWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = eqWebHandler;
					}
					break;
				case EntryKind.Forex:
					if (forexWebHandler == null)
					{
						var fxUrl = SettingsCache.GetSenaryKey();
						forexWebHandler = new WebFeedClient(fxUrl);
						handler = forexWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = forexWebHandler;
					}
					break;
				case EntryKind.FnODirect:
					if (fnoWebHandler == null)
					{
						var fnoStr = SettingsCache.GetSecondaryKey();
						fnoWebHandler = new WebFeedClient(fnoStr);
						handler = fnoWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = fnoWebHandler;
					}
					break;
				case EntryKind.Yahoo:
					if (yahooWebHandler == null)
					{
						var yahooUrl = SettingsCache.GetSeptenaryKey();
						yahooWebHandler = new WebFeedClient(yahooUrl);
						handler = yahooWebHandler;
						handler.Authenticate();
					}
					else
					{
						handler = yahooWebHandler;
					}
					break;
					
			}
			return handler;
		}
		internal bool Authenticate()
		{
			bool isLogin = false;
			var authentication
				= EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null) as QuoteSettings;
			string uri = null;
			cookies = null;
			if (authentication != null)
			{
				uri = absoluteFeedURL + "pm?TP=UID" + "%3d" + authentication.GetCurrency() + "%26" + "PWD" + "%3d" + authentication.GetMarket();
				HttpWebRequest _webRequest = WebRequest.Create(uri) as HttpWebRequest;
				_webRequest.Accept = "text/rtf; */*";
				
				_webRequest.Referer = string.Empty;
				_webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;//must be set for gzip data
				_webRequest.UserAgent = "AppleWebKit/534.30 (KHTML, like Gecko) Mozilla/5.0 (Android 4.4; Mobile; rv:41.0) Gecko/41.0 Firefox/41.0";
				
				_webRequest.KeepAlive = false;
				_webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
				_webRequest.AllowAutoRedirect = true;
				_webRequest.Expect = string.Empty;//null can throw exception
				_webRequest.MaximumAutomaticRedirections = 10;
				_webRequest.ContentType = string.Empty;//can not be null value
				_webRequest.CookieContainer = new CookieContainer();
				//if proxy enabled
				if (proxySetting.IsEnabled())
					_webRequest.Proxy = proxy;
				
				HttpWebResponse response = (HttpWebResponse)_webRequest.GetResponse();
				response.Cookies = _webRequest.CookieContainer.GetCookies(_webRequest.RequestUri);

				if (response.Cookies != null
				    && response.Cookies.Count > 0)
				{
					if (response.Cookies["JSESSIONID"] != null)
					{
						isLogin = true;
						cookies = new CookieCollection();
						cookies.Add(response.Cookies);
					}
				}
				else
				{
					cookies = null;
				}
				
				StreamReader reader = new StreamReader(response.GetResponseStream());
				string responseValue = reader.ReadToEnd();
				reader.Close();
				response.Close();
				
				if (!string.IsNullOrEmpty(responseValue) && cookies == null) {
					responseValue = responseValue.Trim();
					cookies = new CookieCollection();
					var ck = new Cookie("JSESSIONID", responseValue, "/", _webRequest.RequestUri.Host);
					cookies.Add(ck);
				}
			}
			Logger.Info("login result: {0}", isLogin);
			return isLogin;
		}
		internal bool IsSymbolValid(string fileName, string checkType)
		{
			bool isType = false;
			var isLogin = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
			
			fileName = fileName + "&DLMTYPE=" + checkType;
			var lines = FetchLines(fileName, string.Empty, false);
			if (lines != null && lines.Count == 1 && string.Compare("RESULT=SUCCESS", lines[0], true) == 0)
				isType = true;
			Logger.Info("result: {0}", isType);
			return isType;
		}
		public void SetMaxRecordId(int resolution)
		{
			if (resolution <= 0)
				return;
			if (resolution < _Resolution)
				return;
			_Resolution = resolution;
		}
		//invoke API call and save result to local disk as file
		public object RequestObject(string fileName, string referer)
		{
			
			return SendRequest(fileName, referer, null);
		}
		public object SendRequest(string fileName, string referer, byte[] data)
		{
			HttpWebRequest _webRequest = null;
			object result = null;
			try
			{
				_webRequest = (HttpWebRequest)WebRequest.Create(fileName);
				//post
				_webRequest.Method = "POST";
				
				if (proxySetting.IsEnabled())
					_webRequest.Proxy = proxy;
				
				if (data != null)
				{
					_webRequest.ContentType = "application/x-www-form-urlencoded";
					_webRequest.ContentLength = data.Length;
					
					using (Stream requestStream = _webRequest.GetRequestStream())
					{
						requestStream.Write(data, 0, data.Length);
					}
				}
				else
				{
					_webRequest.ContentType = "text/plain";
					_webRequest.ContentLength = 0;
				}
				HttpWebResponse response = (HttpWebResponse)_webRequest.GetResponse();
				
				string contentType = response.ContentType.ToUpper();
				
				if (contentType.ToUpper().StartsWith("TEXT/"))
				{
					StreamReader strReader = new StreamReader(response.GetResponseStream());
					result = strReader.ReadToEnd();
				}
				else
				{
					int len = 1024 * 1024 + 1;
					byte[] buf = new byte[len];

					int pos = 0;
					int nr;
					while (true) {
						 nr = response.GetResponseStream().Read(buf, pos, len - pos);
						 if (nr == 0 || pos >= len)
							break;
						 pos += nr;
					}
					
					if (pos >= len)
					{
						Logger.WriteMessage(LogLevel.Error, "More pos:{0}", pos);
					}
					else
					{
						var arr = new byte[pos];
						for (int i = 0; i < pos; i++)
						{
							arr[i] = buf[i];
						}
						result = arr;
					}

				}

				response.Close();
			}
			catch (Exception ex)
			{
				Logger.Info("WebHelper failed to get url: {0}\n{1}",
				            ex.Message, ex.InnerException);
			}
			finally
			{
				if (_webRequest != null)
				{
					//abort all existing connections
					_webRequest.Abort();
				}
			}
			
			return result;
		}
		public List<string> GetLines(string url, string referer)
		{
			return FetchLines(url, referer, true);
		}
		//http get
		public List<string> FetchLines(string url, string referer, bool reset)
		{
			List<string> lines = new List<string>();
			
			if (LoginTryCount < 3 || !reset)
			{
				try
				{
					nUniquifyValue++;
					url = url + "&UNIQUIFY=" + nUniquifyValue.ToString();
					LoginTryCount++;
					HttpWebRequest webRequest1 = WebRequest.Create(url) as HttpWebRequest;
					webRequest1.Accept = "text/rtf; */*";
					
					webRequest1.Referer = referer;
					webRequest1.UserAgent = "AppleWebKit/534.30 (KHTML, like Gecko) Mozilla/5.0 (Android 4.4; Mobile; rv:41.0) Gecko/41.0 Firefox/41.0";
					
					webRequest1.KeepAlive = false;
					webRequest1.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
					webRequest1.AllowAutoRedirect = false;			//Default value is true
					webRequest1.Expect = string.Empty;				//"The Expect property is null(Nothing in Visual Basic), which indicates that you do not have an expectation for a continue response."
					webRequest1.MaximumAutomaticRedirections = 10;	//This property is only valid when AllowAutoRedirect is true. The default value is 50.
					webRequest1.ContentType = string.Empty;		//can not be null

					webRequest1.CookieContainer = new CookieContainer();


					if (cookies != null)
					{
						webRequest1.CookieContainer.Add(cookies);
					}

					//if proxy enabled
					if (proxySetting.IsEnabled())
						webRequest1.Proxy = proxy;

					HttpWebResponse response1 = (HttpWebResponse)webRequest1.GetResponse();

					response1.Cookies = webRequest1.CookieContainer.GetCookies(webRequest1.RequestUri);
					
					StreamReader reader = new StreamReader(response1.GetResponseStream());
					string str = null;
					while ((str = reader.ReadLine()) != null)
					{
						lines.Add(str);
					}
					reader.Close();
				}
				catch (Exception ex)
				{
					Logger.LogExceptionWithMessage("GetLinesFromURL", ex);
				}
				finally
				{
					LoginTryCount--;
					if (LoginTryCount < 0)
						LoginTryCount = 0;
				}
			}
			
			return lines;
		}

		public List<string> FetchLinesWithIndex(string url, string referer, out int iResponseValue)
		{
			return FetchLinesIndexed(url, referer, true, out iResponseValue);
		}
		//http get
		public List<string> FetchLinesIndexed(string url, string referer, bool reset, out int iResponseValue)
		{
			List<string> lines = new List<string>();
			iResponseValue = -1;
			
			if (LoginTryCount < 3 || !reset)
			{
				try
				{
					nUniquifyValue++;
					var _nUniquifyValue = nUniquifyValue;
					url = url + "&UNIQUIFY=" + _nUniquifyValue.ToString();
					if (_Resolution > 0)
					{
						url = url + "&RESOLUTION=" + _Resolution.ToString();
					}
					LoginTryCount++;
					HttpWebRequest webRequest1 = WebRequest.Create(url) as HttpWebRequest;
					webRequest1.Accept = "text/rtf; */*";
					webRequest1.Referer = referer;
					webRequest1.UserAgent = "AppleWebKit/534.30 (KHTML, like Gecko) Mozilla/5.0 (Android 4.4; Mobile; rv:41.0) Gecko/41.0 Firefox/41.0";
					
					webRequest1.KeepAlive = false;
					webRequest1.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
					webRequest1.AllowAutoRedirect = false;			//Default value is true
					webRequest1.Expect = string.Empty;				//"The Expect property is null(Nothing in Visual Basic), which indicates that you do not have an expectation for a continue response."
					webRequest1.MaximumAutomaticRedirections = 10;	//This property is only valid when AllowAutoRedirect is true. The default value is 50.
					webRequest1.ContentType = string.Empty;		//can not be null

					webRequest1.CookieContainer = new CookieContainer();


					if (cookies != null)
					{
						webRequest1.CookieContainer.Add(cookies);
					}

					//if proxy enabled
					if (proxySetting.IsEnabled())
						webRequest1.Proxy = proxy;

					HttpWebResponse response1 = (HttpWebResponse)webRequest1.GetResponse();

					response1.Cookies = webRequest1.CookieContainer.GetCookies(webRequest1.RequestUri);
					
					StreamReader reader = new StreamReader(response1.GetResponseStream());
					string str = null;
					while ((str = reader.ReadLine()) != null)
					{
						lines.Add(str);
					}
					reader.Close();

					iResponseValue = _nUniquifyValue;
				}
				catch (Exception ex)
				{
					Logger.LogExceptionWithMessage("GetLinesFromURL", ex);
				}
				finally
				{
					LoginTryCount--;
					if (LoginTryCount < 0)
						LoginTryCount = 0;
				}
			}
			
			return lines;
		}
	}
