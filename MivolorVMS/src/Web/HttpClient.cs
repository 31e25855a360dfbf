/*
 * Calls the VMS server's HTTP API and returns the reply as bytes, UTF-8 text or an XML document.
 * Both reading helpers go through ExecuteAndReadBytes with GET and no body. The credentials are
 * appended as "&" parameters, so every URL passed in must already have a query string.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// Calls the VMS server's HTTP API with the user's credentials; a failed call throws.
    /// </summary>
    public static class HttpClient
    {
        public static string ExecuteAndReadUTF8(string url, string userName, string password)
        {
            return Encoding.UTF8.GetString(ExecuteAndReadBytes(url, userName, password, "GET", null));
        }

        public static XDocument ExecuteAndReadXml(string url, string userName, string password)
        {
            using (var stream = new MemoryStream(ExecuteAndReadBytes(url, userName, password, "GET", null)))
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// Sends the request, with the body as UTF-8 XML when there is one, and returns the reply.
        /// </summary>
        public static byte[] ExecuteAndReadBytes(string url, string userName, string password, string method, XDocument body)
        {
            // Null credentials become empty strings. Both are escaped, so characters such as "&"
            // in a password stay inside their own parameter.
            var request = (HttpWebRequest)WebRequest.Create(String.Format("{0}&user={1}&password={2}",
                url, Uri.EscapeDataString(userName ?? String.Empty), Uri.EscapeDataString(password ?? String.Empty)));
            request.Method = method;

            if (body != null)
            {
                request.ContentType = "text/xml; charset=utf-8";
                // Disposing the writer flushes the body and closes the request stream before the
                // response is requested.
                using (var requestStream = request.GetRequestStream())
                using (var writer = new StreamWriter(requestStream, new UTF8Encoding(false)))
                {
                    body.Save(writer);
                }
            }

            // GetResponse throws WebException on an error status; ArchiveGateway turns that into
            // its own InvalidOperationException.
            using (var response = request.GetResponse())
            using (var responseStream = response.GetResponseStream())
            using (var memoryStream = new MemoryStream())
            {
                responseStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
