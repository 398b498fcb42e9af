using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
}
