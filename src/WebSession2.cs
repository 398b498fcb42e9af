using System.Net;

/// <summary>
/// Posts a form to a web endpoint and reads the reply, for ScheduleParser's record requests.
/// </summary>
internal sealed class WebSession2
{
    private WebSession2()
    {
    }

    /// <summary>
    /// The reply to body posted as a form to url with the given referer, through the proxy when the
    /// settings enable one, or null when the request fails.
    /// </summary>
    internal static string SendPost(string url, string body, string referer)
    {
        try
        {
            using (WebClient client = new WebClient())
            {
                ProxySettings proxySettings = AccountProvider.LoadProxyConfig();
                if (proxySettings.IsEnabled())
                {
                    client.Proxy = proxySettings.CreateProxy();
                }
                client.Headers[HttpRequestHeader.Referer] = referer;
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, body);
            }
        }
        catch (WebException ex)
        {
            Logger.LogException(ex);
            return null;
        }
    }
}
