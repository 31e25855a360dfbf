using System;
using System.Collections.Generic;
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
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        [Fact]
        public void ViewProfilesAreReadFromTheServersXml()
        {
            int port = FreePort();
            Task<Uri> served = ServeOnce(port,
                "<ViewProfiles><ViewProfile><ID>6c0f6a9e-2d6b-4c56-9a43-1f1f0a9c7e01</ID><Name>Yard</Name><RowCount>1</RowCount><ColumnCount>2</ColumnCount>" +
                "<Cells><Cell><ColSpan>1</ColSpan><RowSpan>1</RowSpan><CameraID>00000000-0000-0000-0000-000000000001</CameraID></Cell>" +
                "<Cell><ColSpan>1</ColSpan><RowSpan>1</RowSpan><CameraID>00000000-0000-0000-0000-000000000000</CameraID></Cell></Cells></ViewProfile>" +
                "<ViewProfile><ID>6c0f6a9e-2d6b-4c56-9a43-1f1f0a9c7e02</ID><Name>Gate</Name><RowCount>1</RowCount><ColumnCount>1</ColumnCount><Cells /></ViewProfile></ViewProfiles>");
            var request = new HttpRequest(String.Empty, String.Format("http://127.0.0.1:{0}/Default.aspx", port), String.Empty);

            List<ViewProfile> profiles = new ViewProfileGateway().Select(new Token(request, "user one", "secret"));

            Assert.Equal(new[] { "Gate", "Yard" }, profiles.ConvertAll(p => p.Name));
            Assert.Equal(2, profiles[1].Cells.Count);
            Assert.Equal(new Guid("00000000-0000-0000-0000-000000000001"), profiles[1].Cells[0].CameraID);
            var query = HttpUtility.ParseQueryString(served.Result.Query);
            Assert.Equal("/rsapi/viewprofiles", served.Result.AbsolutePath);
            Assert.Equal("user one", query["user"]);
            Assert.Equal("secret", query["password"]);
            Assert.Equal(Common.ClientID, query["clientid"]);
        }
    }
}
