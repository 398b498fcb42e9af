using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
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

    private static int FreePort()
    {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
