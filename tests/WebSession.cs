/*
 * Runs the stub VMS server and its web pages for the web tests, and gives each test a browser-like
 * session against it. The fixture finds the source tree by walking up from the build folder and
 * reserves a free loopback port. It starts the server on a background thread and polls the login
 * page until the server answers. WebSession shares one cookie container across Get, Post and
 * Request, so a sign-in carries over. Post rebuilds the last page's form, so a Get must come
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Mivolor.VMS.Stubs;

namespace Mivolor.VMS.Tests
{
    /// <summary>
    /// The stand-in VMS server with the web interface, started once in this process on a free
    /// port of 127.0.0.1; tests may change its data.
    /// </summary>
    public class WebServerFixture
    {
        public string Address { get; private set; }

        public XElement Data { get; private set; }

        public WebServerFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Each pass drops the last path segment until a parent containing the source folder is
            // found.
            while (!Directory.Exists(Path.Combine(root, "MivolorVMS")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            // Port 0 lets the system pick a free port. The listener is stopped so the server can
            // bind that port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            Address = String.Format("http://127.0.0.1:{0}", ((IPEndPoint)socket.LocalEndpoint).Port);
            socket.Stop();

            Data = XElement.Load(Path.Combine(root, "stubs", "VmsServer", "data.xml"));
            var server = new VmsServer(Data, Path.Combine(root, "MivolorVMS", "src", "Web"));
            // A background thread does not keep the test process alive after the tests end.
            new Thread(() => server.Run(Address + "/")) { IsBackground = true }.Start();
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    new WebSession(this).Get("/Login.aspx");
                    break;
                }
                catch (WebException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }

    /// <summary>
    /// A browser's part: cookies, redirects and posting a page's form back with changed fields.
    /// </summary>
    public class WebSession
    {
        private readonly WebServerFixture _server;
        private readonly CookieContainer _cookies = new CookieContainer();

        public string Url { get; private set; }

        public string Page { get; private set; }

        public WebSession(WebServerFixture server)
        {
            _server = server;
        }

        public string Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts the current page's form with its hidden and text fields, the given ones changed.
        /// </summary>
        public string Post(string eventTarget, params string[] nameValues)
        {
            var form = new NameValueCollection();
            // Only hidden and text inputs are collected, carrying the page's state fields and
            // current text back as the page holds them.
            foreach (Match input in Regex.Matches(Page, "<input[^>]*>"))
            {
                string name = Attribute(input.Value, "name");
                if (name != null && Regex.IsMatch(input.Value, "type=\"(hidden|text)\""))
                {
                    form[name] = Attribute(input.Value, "value") ?? String.Empty;
                }
            }
            // The control named here is reported as the postback's sender; an empty string names
            // none.
            form["__EVENTTARGET"] = eventTarget;
            // The arguments are read as name and value pairs; an odd count runs past the array's
            // end.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                form[nameValues[i]] = nameValues[i + 1];
            }

            string body = String.Join("&", form.AllKeys.Select(key => HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(form[key])));
            // The form is posted back to the URL of the last response, which reflects any
            // redirect.
            return Send(new Uri(Url).PathAndQuery, body);
        }

        public string SignIn(string userName, string password)
        {
            Get("/Login.aspx");
            // The login button's name and value are posted so the page handles the post as a click
            // of that button.
            return Post(String.Empty, "ctl00$MainContent$LoginUser$UserName", userName, "ctl00$MainContent$LoginUser$Password", password, "ctl00$MainContent$LoginUser$LoginButton", "Log in");
        }

        public HttpWebResponse Request(string pathAndQuery)
        {
            // The caller gets the raw response, for headers or binary content, and must dispose
            // it. It shares the session's cookies.
            var request = (HttpWebRequest)WebRequest.Create(_server.Address + pathAndQuery);
            request.CookieContainer = _cookies;
            return (HttpWebResponse)request.GetResponse();
        }

        public static string Attribute(string tag, string name)
        {
            // The attribute must be preceded by a space and quoted with double quotes, and its
            // value is HTML-decoded. An attribute at the tag's very start or in single quotes is
            // not found.
            Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private string Send(string pathAndQuery, string body)
        {
            // Every request uses the same cookie container, so a sign-in cookie from one call goes
            // with the next.
            var request = (HttpWebRequest)WebRequest.Create(_server.Address + pathAndQuery);
            request.CookieContainer = _cookies;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // ResponseUri is the address after any redirects, and Post sends its form there.
                Url = response.ResponseUri.ToString();
                Page = reader.ReadToEnd();
            }
            return Page;
        }
    }
}
