using System.Net;
using System.Windows.Forms;

/// <summary>
/// A browser in which the user signs in; after each page it hands that page's cookies to the
/// session, which sends them with its later downloads.
/// </summary>
internal sealed class LoginBrowser : WebBrowser
{
    private SessionManager session;

    internal LoginBrowser(SessionManager session)
    {
        this.session = session;
        this.DocumentCompleted += this.OnDocumentCompleted;
    }

    private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        if (this.Document == null || string.IsNullOrEmpty(this.Document.Cookie))
        {
            return;
        }
        CookieCollection cookies = new CookieCollection();
        foreach (string pair in this.Document.Cookie.Split(';'))
        {
            int separator = pair.IndexOf('=');
            if (separator > 0)
            {
                cookies.Add(new Cookie(pair.Substring(0, separator).Trim(), pair.Substring(separator + 1).Trim(), "/", e.Url.Host));
            }
        }
        this.session.SetCookies(cookies);
    }
}
