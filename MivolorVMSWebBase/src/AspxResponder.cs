/*
 * Serves HttpListener requests through an ASP.NET runtime hosted in its own application domain.
 * AspxResponder creates an AspxApplicationHost there and, per request, wraps the listener context
 * in an AspxRequestInfo, which crosses the domain boundary by reference, so the runtime reads and
 * writes the live request and response through it. In that domain the host builds an
 * AspxWorkerRequest, whose overrides answer the runtime's questions about paths, headers and body,
 * and buffer output until FlushResponse writes headers and body back. The host sponsors its own
 * remoting lease until disposed, and the responder rebuilds a host whose domain was unloaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Net;

namespace Mivolor.VMS.WebBase
{
    #region AspxResponder

    #region public class AspxResponder : IDisposable

    /// <summary>
    /// Owns one hosted application for a virtual alias and physical directory; Process may run on
    /// several threads, and only host replacement is locked.
    /// </summary>
    public class AspxResponder : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Kept so a replacement host can be created with the same arguments after the domain
        /// unloads.
        /// </summary>
        private String _virtualAlias;
        private String _physicalDirectory;
        /// <summary>
        /// A proxy to the host in the ASP.NET domain; null after Dispose, which makes Process throw
        /// ObjectDisposedException.
        /// </summary>
        private AspxApplicationHost _applicationHost;
        /// <summary>
        /// Guards only the swap of _applicationHost in Process.
        /// </summary>
        private readonly Object _syncRoot = new Object();

        #endregion

        #region Constructors

        public AspxResponder(String virtualAlias, String physicalDirectory)
        {
            if (virtualAlias == null || physicalDirectory == null)
            {
                throw new ArgumentNullException();
            }

            // Runs before the host is created so the runtime finds its compilation directory;
            // failures here are ignored and do not stop construction.
            PrepareASPTempFilesDirectory();

            _virtualAlias = virtualAlias;
            _physicalDirectory = physicalDirectory;

            // CreateApplicationHost builds a new application domain for the directory and returns
            // a proxy to the AspxApplicationHost created inside it.
            _applicationHost =
                (AspxApplicationHost)ApplicationHost.CreateApplicationHost(
                    typeof(AspxApplicationHost),
                    virtualAlias,
                    physicalDirectory);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs one request through the hosted runtime. The response ends when its output stream is
        /// closed, by the runtime's final flush or the error page; closing it twice breaks the next
        /// request on a kept-alive connection.
        /// </summary>
        public void Process(HttpListenerContext context, String absolutePath)
        {
            if (context == null || absolutePath == null)
            {
                throw new ArgumentNullException();
            }

            // Read once into a local, so a concurrent Dispose or host swap does not change the
            // host this attempt uses.
            var host = _applicationHost;
            if (host == null)
            {
                throw new ObjectDisposedException(typeof(AspxResponder).Name);
            }

            // The runtime gets a path relative to the application and the query without its '?':
            // "/vms/default.aspx?id=3" gives page "vms/default.aspx" and query "id=3".
            var page = absolutePath.TrimStart(new char[] { '/' });
            var query = context.Request.Url.Query.Length > 0 ? context.Request.Url.Query.Substring(1) : String.Empty;
            // Allows exactly one rebuild of the host per call; a second unloaded domain is
            // rethrown to the caller.
            var retry = true;

            var response = context.Response;
            while (true)
            {
                try
                {
                    // A new wrapper per attempt; disposing it afterwards makes any later call on
                    // it throw ObjectDisposedException.
                    using (var requestInfo = new AspxRequestInfo(context))
                    {
                        // A false result means the runtime threw inside the host, and the caller
                        // still gets a 500 page.
                        if (!host.ProcessRequest(page, query, requestInfo))
                        {
                            ProcessInternalError(response, requestInfo);
                        }
                    }
                    break;
                }
                catch (AppDomainUnloadedException)
                {
                    if (!retry)
                    {
                        throw;
                    }

                    // ASP.NET unloads its domain on config or binary changes, so a fresh host
                    // is created with the stored alias and directory, once: a request that
                    // finds it already recreated by another one uses that host.
                    lock (_syncRoot)
                    {
                        // Only the first request to see the dead host replaces it; others find a
                        // different host here and just take it.
                        if (_applicationHost == host)
                        {
                            _applicationHost = (AspxApplicationHost)
                                ApplicationHost.CreateApplicationHost(
                                    typeof(AspxApplicationHost),
                                    _virtualAlias,
                                    _physicalDirectory);
                        }

                        host = _applicationHost;
                    }
                    retry = false;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures the "Temporary ASP.NET Files" folder exists under the framework install
        /// directory.
        /// </summary>
        private static void PrepareASPTempFilesDirectory()
        {
            try
            {
                var tempDirPath = Path.Combine(HttpRuntime.AspInstallDirectory, "Temporary ASP.NET Files");
                if (!Directory.Exists(tempDirPath))
                {
                    Directory.CreateDirectory(tempDirPath);
                }
            }
            catch
            {
                //ignore this exception
            }
        }

        /// <summary>
        /// Writes a fixed 500 page whose body is "500 InternalServerError." (the number, then the
        /// enum name).
        /// </summary>
        private static void ProcessInternalError(HttpListenerResponse response, AspxRequestInfo requestInfo)
        {
            response.StatusCode = (int)HttpStatusCode.InternalServerError;
            response.ContentType = "text/html; charset=utf-8";

            // requestInfo.ResponseStream is this same listener output stream, so the using block
            // ends the response after the write.
            using (response.OutputStream)
            {
                var buffer = Encoding.UTF8.GetBytes(
                    String.Format("{0} {1}.",
                        (int)HttpStatusCode.InternalServerError,
                        HttpStatusCode.InternalServerError));

                requestInfo.ResponseStream.Write(buffer, 0, buffer.Length);
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Stops the host renewing its lease, so its proxy can expire; errors from the other domain
        /// are swallowed. A second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_applicationHost != null)
            {
                try { _applicationHost.Dispose(); }
                catch { }

                _applicationHost = null;
            }
        }

        #endregion
    }
    #endregion

    #endregion

    #region AspxApplicationHost

    #region public class AspxApplicationHost : MarshalByRefObject, ISponsor

    /// <summary>
    /// Lives in the ASP.NET domain and runs each request there; it is also the sponsor of its own
    /// remoting lease.
    /// </summary>
    public class AspxApplicationHost : MarshalByRefObject, System.Runtime.Remoting.Lifetime.ISponsor
    {
        #region Static Members

        /// <summary>
        /// Used for the initial lease, the renewal on each call, the sponsor timeout and each
        /// renewal Renewal grants.
        /// </summary>
        private const int LIFETIME_CHECK_SECONDS = 600;

        #endregion

        #region Fields

        private bool _disposed = false;

        #endregion

        #region Constructors

        public AspxApplicationHost()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when HttpRuntime.ProcessRequest returns without throwing, and false for any
        /// exception, which the caller turns into a 500 response.
        /// </summary>
        public bool ProcessRequest(String page, String query, AspxRequestInfo requestInfo)
        {
            if (page == null || query == null || requestInfo == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                // Built inside this domain because the worker request reads the application paths
                // from this domain's data.
                var request = new AspxWorkerRequest(page, query, requestInfo);
                HttpRuntime.ProcessRequest(request);
                return true;
            }
            catch
            {
            }
            return false;
        }

        #endregion

        #region MarshalByRefObject

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override Object InitializeLifetimeService()
        {
            var lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
            // Lease times can only be set while the lease is in its initial state.
            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = lease.RenewOnCallTime = lease.SponsorshipTimeout = TimeSpan.FromSeconds(LIFETIME_CHECK_SECONDS);
            }
            // Registering itself as sponsor means the lease is renewed for as long as Renewal
            // keeps granting time.
            lease.Register(this);
            return lease;
        }

        #endregion

        #region ISponsor

        /// <summary>
        /// Grants another 600 seconds until Dispose; afterwards TimeSpan.Zero lets the lease lapse
        /// and the remote object be released.
        /// </summary>
        public TimeSpan Renewal(System.Runtime.Remoting.Lifetime.ILease lease)
        {
            return (_disposed == false ? TimeSpan.FromSeconds(LIFETIME_CHECK_SECONDS) : TimeSpan.Zero);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            _disposed = true;
        }

        #endregion
    }
    #endregion

    #endregion

    #region AspxRequestInfo

    #region public sealed class AspxRequestInfo : MarshalByRefObject, IDisposable

    /// <summary>
    /// Gives the worker request in the ASP.NET domain access to the listener context, which stays
    /// in the listener's domain; every member fails with ObjectDisposedException after Dispose.
    /// </summary>
    public sealed class AspxRequestInfo : MarshalByRefObject, IDisposable
    {
        #region Private Fields

        private HttpListenerContext _context;

        #endregion

        #region Constructors

        public AspxRequestInfo(HttpListenerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException();
            }

            _context = context;
        }

        #endregion

        #region Properties

        public System.IO.Stream RequestStream
        {
            get
            {
                CheckDisposed();
                return _context.Request.InputStream;
            }
        }

        public System.IO.Stream ResponseStream
        {
            get
            {
                CheckDisposed();
                return _context.Response.OutputStream;
            }
        }

        public System.Collections.Specialized.NameValueCollection RequestHeaders
        {
            get
            {
                CheckDisposed();
                return _context.Request.Headers;
            }
        }

        public CookieCollection CookieCollection
        {
            get
            {
                CheckDisposed();
                return _context.Request.Cookies;
            }
        }

        public String UserAgent
        {
            get
            {
                CheckDisposed();
                return _context.Request.UserAgent;
            }
        }

        public String HttpMethod
        {
            get
            {
                CheckDisposed();
                return _context.Request.HttpMethod;
            }
        }

        public IPEndPoint LocalEndPoint
        {
            get
            {
                CheckDisposed();
                return _context.Request.LocalEndPoint;
            }
        }

        public IPEndPoint RemoteEndPoint
        {
            get
            {
                CheckDisposed();
                return _context.Request.RemoteEndPoint;
            }
        }

        public String ProtocolVersion
        {
            get
            {
                CheckDisposed();
                // Version.ToString yields the bare number, e.g. "1.1" for HTTP/1.1.
                return _context.Request.ProtocolVersion.ToString();
            }
        }

        public String ProtocolScheme
        {
            get
            {
                CheckDisposed();
                return _context.Request.Url.Scheme;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Other names are added to the listener's header collection in the order they are sent.
        /// </summary>
        public void AddResponseHeader(String key, String value)
        {
            CheckDisposed();
            // The listener frames the body itself: a length it is told replaces chunked encoding.
            if (String.Equals(key, "Content-Length", StringComparison.OrdinalIgnoreCase))
            {
                // Int64.Parse throws FormatException for a non-numeric value and OverflowException
                // for one beyond Int64.
                _context.Response.ContentLength64 = Int64.Parse(value);
                return;
            }
            _context.Response.Headers.Add(key, value);
        }

        public void SetStatusCode(int statusCode)
        {
            CheckDisposed();
            _context.Response.StatusCode = statusCode;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops the reference; the listener context and its streams are left open for the
        /// caller.
        /// </summary>
        public void Dispose()
        {
            _context = null;
        }

        #endregion

        #region Private Methods

        private void CheckDisposed()
        {
            if (_context == null)
            {
                throw new ObjectDisposedException(typeof(AspxRequestInfo).Name);
            }
        }

        #endregion
    }
    #endregion

    #endregion

    #region AspxWorkerRequest

    #region internal class AspxWorkerRequest : HttpWorkerRequest

    /// <summary>
    /// Adapts one listener request to the HttpWorkerRequest the runtime expects: request data is
    /// read from the AspxRequestInfo on demand or parsed once in the constructor, and response
    /// status, headers and body are buffered until FlushResponse.
    /// </summary>
    internal class AspxWorkerRequest : HttpWorkerRequest
    {
        #region Fields

        private String _page;
        private String _query;
        private String _appPhysPath;
        private String _appVirtPath;
        /// <summary>
        /// The part of the page after its first '/', or null when there is none.
        /// </summary>
        private String _pathInfo;
        private AspxRequestInfo _requestInfo;

        /// <summary>
        /// Stays 0 until the runtime calls SendStatus.
        /// </summary>
        private int _statusCode;
        private List<KeyValuePair<String, String>> _responseHeaders;
        /// <summary>
        /// Body chunks queued since the last flush; FlushResponse writes them in order and then
        /// starts a new list.
        /// </summary>
        private IList<byte[]> _responseBodyBytes;

        /// <summary>
        /// Indexed by the runtime's known-header index; null where the request lacks that header.
        /// </summary>
        private String[] _knownRequestHeaders;
        private String[][] _unknownRequestHeaders;

        /// <summary>
        /// Makes headers go out once, on the first flush, even if the runtime flushes several
        /// times.
        /// </summary>
        private bool _isHeaderSent;

        #endregion

        #region Constructors

        public AspxWorkerRequest(
            String page,
            String query,
            AspxRequestInfo requestInfo)
        {
            _page = page;
            _query = query;
            _requestInfo = requestInfo;

            // These entries are set on the domain created by CreateApplicationHost, so
            // construction only works inside the hosting domain.
            _appPhysPath = AppDomain.CurrentDomain.GetData(".appPath").ToString();
            _appVirtPath = AppDomain.CurrentDomain.GetData(".appVPath").ToString();

            _responseHeaders = new List<KeyValuePair<String, String>>();
            _responseBodyBytes = new List<byte[]>();

            // Must run before any path getter, since they build paths from _page and _pathInfo.
            ExtractPagePathInfo();
            ParseRequestHeaders();
        }

        #endregion

        #region Methods

        public override string GetAppPath()
        {
            return _appVirtPath;
        }

        public override string GetAppPathTranslated()
        {
            return _appPhysPath;
        }

        public override string GetFilePath()
        {
            return GetPathInternal(true);
        }

        public override string GetFilePathTranslated()
        {
            var path = GetFilePath();
            // Strips the application's virtual prefix and maps the rest under the physical path:
            // app "/vms" and file path "/vms/default.aspx" give "default.aspx" joined to the
            // application directory.
            path = path.Substring(_appVirtPath.Length).TrimStart(new char[] { '/' });
            if (Path.DirectorySeparatorChar == '\\')
            {
                path = path.Replace('/', '\\');
            }

            return Path.Combine(_appPhysPath, path);
        }

        /// <summary>
        /// No body is preloaded, so the runtime reads the whole body through ReadEntityBody.
        /// </summary>
        public override byte[] GetPreloadedEntityBody()
        {
            return null;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return false;
        }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            return ReadEntityBody(buffer, 0, size);
        }

        /// <summary>
        /// Returns -1 for a null buffer, a negative offset or size, or a range past the buffer's
        /// end: a 10-byte buffer with offset 4 and size 8 needs 12 bytes and fails. Otherwise it
        /// returns the stream's count, 0 at the end of the body.
        /// </summary>
        public override int ReadEntityBody(byte[] buffer, int offset, int size)
        {
            if (buffer == null)
            {
                return -1;
            }

            if (offset < 0 || size < 0)
            {
                return -1;
            }

            if (size > offset + buffer.Length)
            {
                return -1;
            }

            if (offset + size > buffer.Length)
            {
                return -1;
            }

            if (size > buffer.Length)
            {
                return -1;
            }

            return _requestInfo.RequestStream.Read(buffer, offset, size);
        }

        public override string GetKnownRequestHeader(int index)
        {
            return _knownRequestHeaders[index];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            // Searches the live request headers by name, ignoring case, so it also finds headers
            // the runtime treats as known; null when absent.
            foreach (String key in _requestInfo.RequestHeaders)
            {
                if (String.Compare(name, key, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return _requestInfo.RequestHeaders[key];
                }
            }
            return null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return _unknownRequestHeaders;
        }

        public override string GetUriPath()
        {
            return GetPathInternal(true);
        }

        public override string GetQueryString()
        {
            return _query;
        }

        /// <summary>
        /// Gives "/vms/default.aspx?id=3" with a query and the bare path with none.
        /// </summary>
        public override string GetRawUrl()
        {
            var query = GetQueryString();
            if (!String.IsNullOrEmpty(query))
            {
                return GetPathInternal(true) + "?" + query;
            }
            else
            {
                return GetPathInternal(true);
            }
        }

        public override string GetHttpVerbName()
        {
            return _requestInfo.HttpMethod;
        }

        public override string GetHttpVersion()
        {
            return _requestInfo.ProtocolVersion;
        }

        public override string GetProtocol()
        {
            return _requestInfo.ProtocolScheme;
        }

        public override string GetRemoteAddress()
        {
            // Both remote getters throw NullReferenceException if the listener has no remote
            // endpoint.
            return _requestInfo.RemoteEndPoint.Address.ToString();
        }

        public override int GetRemotePort()
        {
            return _requestInfo.RemoteEndPoint.Port;
        }

        public override string GetLocalAddress()
        {
            return _requestInfo.LocalEndPoint.Address.ToString();
        }

        public override int GetLocalPort()
        {
            return _requestInfo.LocalEndPoint.Port;
        }

        /// <summary>
        /// Only the code is kept; the description is dropped, and the listener supplies its own
        /// reason phrase.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription)
        {
            _statusCode = statusCode;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // The index is turned back into a header name so every header goes through the same
            // list.
            _responseHeaders.Add(new KeyValuePair<String, String>(HttpWorkerRequest.GetKnownResponseHeaderName(index), value));
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // A list, not a map: a name such as Set-Cookie may come several times.
            _responseHeaders.Add(new KeyValuePair<String, String>(name, value));
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            if (length > 0)
            {
                // Copies the first length bytes, so later writes into data do not change what is
                // queued; a length of zero or less queues nothing.
                var dataCopy = new byte[length];
                Buffer.BlockCopy(data, 0, dataCopy, 0, length);
                _responseBodyBytes.Add(dataCopy);
            }
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
        }

        public override void EndOfRequest()
        {
        }

        /// <summary>
        /// On the first flush the status and headers go out ahead of any body; each flush then
        /// writes every queued chunk, and a final flush closes the output stream, which ends the
        /// listener response.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
            if (!_isHeaderSent)
            {
                // The length -1 adds no Content-Length here; one sent by the runtime still reaches
                // AddResponseHeader through the list. finalFlush is passed as keepAlive, so
                // "Connection: keep-alive" is added only when the first flush is also the last.
                SendHeaders(_statusCode, _responseHeaders, -1, finalFlush);
                _isHeaderSent = true;
            }

            for (var i = 0; i < _responseBodyBytes.Count; ++i)
            {
                SendResponse(_responseBodyBytes[i]);
            }

            _responseBodyBytes = new List<byte[]>();

            if (finalFlush)
            {
                CloseResponse();
            }
        }

        /// <summary>
        /// Falls back to the application directory when the base mapping gives null: "~/img/a.png"
        /// becomes "img\a.png" joined to the physical path on Windows.
        /// </summary>
        public override string MapPath(string virtualPath)
        {
            var path = base.MapPath(virtualPath);
            if (path == null && virtualPath != null)
            {
                path = Path.Combine(_appPhysPath, virtualPath.TrimStart(new char[] { '/', '~' }));
                if (Path.DirectorySeparatorChar == '\\')
                {
                    path = path.Replace('/', '\\');
                }
            }
            return path;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits at the first '/': "default.aspx/a/b" leaves _page "default.aspx" and _pathInfo
        /// "/a/b"; without a slash _pathInfo stays null.
        /// </summary>
        private void ExtractPagePathInfo()
        {
            var slash = _page.IndexOf('/');
            if (slash >= 0)
            {
                _pathInfo = _page.Substring(slash);
                _page = _page.Substring(0, slash);
            }
        }

        private void ParseRequestHeaders()
        {
            // Sized to the runtime's full known-header range so any index it reports fits.
            _knownRequestHeaders = new String[HttpWorkerRequest.RequestHeaderMaximum];

            var unknownHeaders = new System.Collections.Specialized.NameValueCollection();

            for (var i = 0; i < _requestInfo.RequestHeaders.Count; ++i)
            {
                var headerName = _requestInfo.RequestHeaders.Keys[i];
                var headerValue = _requestInfo.RequestHeaders[i];
                var knownIndex = HttpWorkerRequest.GetKnownRequestHeaderIndex(headerName);
                if (knownIndex >= 0)
                {
                    _knownRequestHeaders[knownIndex] = headerValue;
                }
                else
                {
                    // NameValueCollection.Add merges repeated names, and the indexer below returns
                    // their values joined with commas.
                    unknownHeaders.Add(headerName, headerValue);
                }
            }

            // Each entry is a two-element array of name and value, the shape
            // GetUnknownRequestHeaders returns.
            _unknownRequestHeaders = new String[unknownHeaders.Count][];
            for (var i = 0; i < unknownHeaders.Count; ++i)
            {
                _unknownRequestHeaders[i] = new String[] { unknownHeaders.Keys[i], unknownHeaders[i] };
            }
        }

        private void SendHeaders(int statusCode, List<KeyValuePair<String, String>> headers, int contentLength, bool keepAlive)
        {
            // Runs before any body write, since the listener fixes status and headers when output
            // starts.
            _requestInfo.SetStatusCode(statusCode);

            // Server and Date go first, then the runtime's headers in the order it sent them; Date
            // uses the RFC 1123 "R" format in UTC.
            _requestInfo.AddResponseHeader("Server", "Mivolor Web Server");
            _requestInfo.AddResponseHeader("Date", DateTime.UtcNow.ToString("R", System.Globalization.DateTimeFormatInfo.InvariantInfo));

            if (contentLength > 0)
            {
                _requestInfo.AddResponseHeader("Content-Length", contentLength.ToString());
            }

            if (keepAlive)
            {
                _requestInfo.AddResponseHeader("Connection", "keep-alive");
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    _requestInfo.AddResponseHeader(header.Key, header.Value);
                }
            }
        }

        private void SendResponse(byte[] data)
        {
            _requestInfo.ResponseStream.Write(data, 0, data.Length);
        }

        private void CloseResponse()
        {
            _requestInfo.ResponseStream.Close();
        }

        /// <summary>
        /// A root application gives "/" + page, e.g. "/default.aspx"; app "/vms" gives
        /// "/vms/default.aspx"; path info, when present and asked for, is appended.
        /// </summary>
        private String GetPathInternal(bool includePathInfo)
        {
            var path = _appVirtPath.Equals("/") ? "/" + _page : _appVirtPath + "/" + _page;
            if (includePathInfo && _pathInfo != null)
            {
                return path + _pathInfo;
            }
            return path;
        }

        #endregion
    }
    #endregion
    #endregion
}
