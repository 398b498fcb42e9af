using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using FarsiLibrary.Win;
using Xunit;

public class BrowserWindowsTests
{
    [Fact]
    public async Task PostPayloadSendsTheBodyAsBase64AndReturnsTheReply()
    {
        int port = FreePort();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        try
        {
            string body = null;
            string query = null;
            string contentType = null;
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                query = context.Request.Url.Query;
                contentType = context.Request.ContentType;
                byte[] reply = Encoding.ASCII.GetBytes("Exception: none");
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });

            string result = Transmitter.PostPayload("http://127.0.0.1:" + port + "/?Left=abc", "Owner=Jo&Payer=jo@example.com");

            await serve;
            Assert.Equal("Exception: none", result);
            Assert.Equal("?Left=abc", query);
            Assert.Equal("application/x-www-form-urlencoded", contentType);
            Assert.Equal("Owner=Jo&Payer=jo@example.com", Encoding.ASCII.GetString(Convert.FromBase64String(body)));
        }
        finally
        {
            listener.Close();
        }
        // Nothing listens any more, so the post fails and answers null.
        Assert.Null(Transmitter.PostPayload("http://127.0.0.1:" + port + "/", "x"));
    }

    [Fact]
    public void OpenInNewTabAddsATabBeforeThePlaceholderInsteadOfClosingOne()
    {
        TabBrowserControl browser = new TabBrowserControl();
        FATabStrip strip = browser.Controls.OfType<FATabStrip>().Single();
        // "Open in new window" adds a blank tab in front of the placeholder.
        RightClick(browser, strip).MenuItems[1].PerformClick();
        Assert.Equal(new[] { "newTab", string.Empty }, Names(strip));

        strip.SelectedItem = strip.Items[0];
        RightClick(browser, strip).MenuItems[0].PerformClick();
        Assert.Equal(new[] { "newTab", "newTab", string.Empty }, Names(strip));
    }

    [Fact]
    public void RefreshSettingsFlagTheSelectedTabAndClampItsCountdownToANewInterval()
    {
        TabBrowserControl browser = new TabBrowserControl();
        FATabStrip strip = browser.Controls.OfType<FATabStrip>().Single();
        RightClick(browser, strip).MenuItems[1].PerformClick();
        strip.SelectedItem = strip.Items[0];
        EditorControl state = strip.Items[0].Controls.OfType<EditorControl>().Single();

        RightClick(browser, strip).MenuItems[2].MenuItems[0].PerformClick();
        Assert.True(state.GetIsFlagged());
        // Only the item that clears the flag is offered now.
        MenuItem settings = RightClick(browser, strip).MenuItems[2];
        Assert.False(settings.MenuItems[0].Enabled);
        Assert.True(settings.MenuItems[1].Enabled);

        state.SetOffset(250);
        settings.MenuItems[2].MenuItems[1].PerformClick();
        Assert.Equal(10, state.GetLimit());
        Assert.Equal(10, state.GetOffset());

        settings.MenuItems[1].PerformClick();
        Assert.False(state.GetIsFlagged());
    }

    /// <summary>
    /// A right mouse-down on the strip builds the browser's context menu.
    /// </summary>
    private static ContextMenu RightClick(TabBrowserControl browser, FATabStrip strip)
    {
        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(strip, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
        return browser.ContextMenu;
    }

    private static string[] Names(FATabStrip strip)
    {
        return Enumerable.Range(0, strip.Items.Count).Select(i => strip.Items[i].Name).ToArray();
    }

    private static int FreePort()
    {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
