using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Xunit;

public class SettingsStoreTests
{
    [Fact]
    public void ReferenceDownloadRetriesAFailedAttempt()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://localhost:" + port + "/codes/";
        HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        int requests = 0;
        Thread serving = new Thread(delegate ()
        {
            for (int i = 0; i < 2; i++)
            {
                HttpListenerContext context = server.GetContext();
                requests++;
                context.Response.StatusCode = i == 0 ? 503 : 200;
                byte[] body = Encoding.UTF8.GetBytes(i == 0 ? "busy" : "GOLD,GLD1");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        serving.IsBackground = true;
        serving.Start();
        try
        {
            Assert.Equal("GOLD,GLD1", RetryWebClient.DownloadStringNoCache(url, 3, 10));
            Assert.Equal(2, requests);
        }
        finally
        {
            server.Close();
        }
    }

    [Fact]
    public void ProviderSettingsThatFailToParseAreReadAgainOnTheNextCall()
    {
        FieldInfo config = typeof(SettingsCache).GetField("l_configXmlString", BindingFlags.Static | BindingFlags.NonPublic);
        config.SetValue(null, "<feeds><equity");
        try
        {
            Assert.Throws<XmlException>(() => SettingsCache.LoadProviders());
            // The next call downloads the settings again, from an address that is a hidden string.
            Assert.ThrowsAny<Exception>(() => SettingsCache.GetProviderByKey(ProviderKey.Equity));
            Assert.Null(config.GetValue(null));
        }
        finally
        {
            config.SetValue(null, null);
        }
    }

    [Fact]
    public void ProxyThatFailedToBuildIsNotHandedOutLater()
    {
        ProxySettings settings = new ProxySettings(true, "proxy.local", "8080", "user", "secret");

        // The address starts with a hidden string, so building it throws here as it does for a
        // host that forms no address.
        Assert.ThrowsAny<Exception>(() => settings.CreateProxy());
        Assert.ThrowsAny<Exception>(() => settings.CreateProxy());
    }
}
