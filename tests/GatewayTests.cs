/*
 * Checks that a gateway call to the server puts the caller's user name, password and the client ID
 * into the query of a /rsapi URL. A one-shot HttpListener on a free loopback port acts as the
 * server. It answers with a fixed XML body and hands back the URL it received. The gateway reaches
 * it through a Token built from an HttpRequest whose URL points at that port, and the test
 * inspects the returned URL once the call is done.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Mivolor.VMS.Web;
using Xunit;

namespace Mivolor.VMS.Tests
{
    public class GatewayTests
    {
        /// <summary>
        /// Answers one request on 127.0.0.1 with the given XML and returns the request's URL.
        /// </summary>
        private static Task<Uri> ServeOnce(int port, string xml)
        {
            // The listener is started before Task.Run returns, so the prefix is registered before
            // the gateway sends its request. The task then blocks in GetContext for exactly one
            // request and stops the listener after answering it.
            var listener = new HttpListener();
            listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            return Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes(xml);
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                listener.Stop();
                return context.Request.Url;
            });
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port. The socket is released at once
            // so that ServeOnce can bind the same port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        [Fact]
        public void ServerCallCarriesTheUserAndTheClient()
        {
            int port = FreePort();
            Task<Uri> served = ServeOnce(port, "<ViewProfiles />");
            var request = new HttpRequest(String.Empty, String.Format("http://127.0.0.1:{0}/Default.aspx", port), String.Empty);

            // The empty <ViewProfiles /> reply must give an empty result. served.Result then waits
            // until the listener task has handled the request.
            Assert.Empty(new ViewProfileGateway().Select(new Token(request, "user one", "secret")));

            var query = HttpUtility.ParseQueryString(served.Result.Query);
            Assert.Equal("/rsapi/viewprofiles", served.Result.AbsolutePath);
            Assert.Equal("user one", query["user"]);
            Assert.Equal("secret", query["password"]);
            Assert.Equal(Common.ClientID, query["clientid"]);
        }
    }
}
