// Stand-in for the VMS server, which is not part of this project. Like the real server it hosts
// the web interface through AspxResponder, and it answers the /rsapi calls of the web gateways
// from its own small data file (data.xml). LPR changes are kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Mivolor.VMS.Web;
using Mivolor.VMS.WebBase;

namespace Mivolor.VMS.Stubs
{
    /// <summary>
    /// Usage: VmsServer [prefix [data file]]; the prefix defaults to the appSetting "Prefix".
    /// </summary>
    public class VmsServer
    {
        private static readonly Guid LPRModuleID = new Guid("12f7cda9-ec68-4fa0-a14f-f1c86e22088c");

        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>
        {
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".js", "application/javascript" }, { ".css", "text/css" }, { ".htm", "text/html" },
        };

        private readonly object _syncRoot = new object();
        private readonly object _drawRoot = new object();
        private readonly Dictionary<Guid, XElement> _playbacks = new Dictionary<Guid, XElement>();
        private readonly XElement _data;
        private readonly string _webFolder;
        private AspxResponder _responder;

        public VmsServer(XElement data, string webFolder)
        {
            _data = data;
            _webFolder = webFolder;
        }

        public static void Main(string[] args)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string prefix = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Prefix"];
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(baseDirectory, "data.xml");
            string webFolder = Path.GetFullPath(Path.Combine(baseDirectory, ConfigurationManager.AppSettings["WebFolder"]));

            new VmsServer(XElement.Load(dataFile), webFolder).Run(prefix);
        }

        public void Run(string prefix)
        {
            using (_responder = new AspxResponder("/", _webFolder))
            {
                var listener = new HttpListener();
                listener.Prefixes.Add(prefix);
                listener.Start();
                Console.WriteLine("Listening on {0}, web folder {1}", prefix, _webFolder);

                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    // The pages call back into /rsapi while they are processed, so requests run
                    // side by side.
                    ThreadPool.QueueUserWorkItem(state => Handle(context));
                }
            }
        }

        #region Requests

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            try
            {
                if (path.StartsWith("/rsapi/", StringComparison.OrdinalIgnoreCase))
                {
                    HandleApi(context, path.Substring("/rsapi/".Length).Trim('/').ToLowerInvariant());
                }
                else if (AspxFileTypeHelper.IsFileManagedByAspx(path))
                {
                    _responder.Process(context, path);
                }
                else if (path == "/")
                {
                    context.Response.Redirect("/Default.aspx");
                    context.Response.Close();
                }
                else
                {
                    HandleStaticFile(context, path);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url, ex);
                try
                {
                    Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
                catch
                {
                }
            }
        }

        private void HandleStaticFile(HttpListenerContext context, string path)
        {
            string file = Path.GetFullPath(Path.Combine(_webFolder, Uri.UnescapeDataString(path).TrimStart('/')));
            if (!file.StartsWith(_webFolder, StringComparison.Ordinal) || !File.Exists(file))
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found."));
                return;
            }

            string contentType;
            if (!ContentTypes.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out contentType))
            {
                contentType = "application/octet-stream";
            }

            Reply(context, 200, contentType, File.ReadAllBytes(file));
        }

        private static void Reply(HttpListenerContext context, int statusCode, string contentType, byte[] body)
        {
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static void ReplyXml(HttpListenerContext context, XElement root)
        {
            Reply(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)));
        }

        #endregion

        #region API

        private void HandleApi(HttpListenerContext context, string call)
        {
            XElement user = FindUser(context.Request.QueryString["user"], context.Request.QueryString["password"]);
            if (user == null)
            {
                Reply(context, 401, "text/plain", Encoding.UTF8.GetBytes("Invalid user name or password."));
                return;
            }

            if (call == "auth")
            {
                Reply(context, 200, "text/plain", Encoding.UTF8.GetBytes("ok"));
            }
            else if (call == "cameras" || call == "viewprofiles")
            {
                ReplyXml(context, _data.Element(call == "cameras" ? "Cameras" : "ViewProfiles"));
            }
            else if (call == "snapshot")
            {
                ReplyFrame(context, FindCamera(context.Request.QueryString["id"]), DateTime.Now);
            }
            else if (call == "archive/init")
            {
                // A playback keeps its camera; its frames are drawn at the times they are asked for.
                XElement camera = FindCamera(context.Request.QueryString["id"]);
                if (camera == null)
                {
                    Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown camera."));
                    return;
                }

                Guid playbackId = Guid.NewGuid();
                lock (_syncRoot)
                {
                    _playbacks[playbackId] = camera;
                }
                ReplyXml(context, new XElement("Result", playbackId));
            }
            else if (call == "archive/frame")
            {
                HandleArchiveFrame(context);
            }
            else if (call == "modules/getcanaccessmodule")
            {
                Guid moduleId;
                bool canAccess = Guid.TryParse(context.Request.QueryString["moduleid"], out moduleId) && moduleId == LPRModuleID && (bool)user.Attribute("LPR");
                ReplyXml(context, new XElement("Result", canAccess ? "true" : "false"));
            }
            else if (call.StartsWith("modules/lpr/") && (bool)user.Attribute("LPR"))
            {
                HandleLpr(context, call.Substring("modules/lpr/".Length).Split('/'));
            }
            else
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown call."));
            }
        }

        /// <summary>
        /// The user with that name and password; the password may be plain or in the alternate
        /// form that the web pages send.
        /// </summary>
        private XElement FindUser(string name, string password)
        {
            if (name == null || password == null)
            {
                return null;
            }

            if (AlternatePasswordHasher.IsAlternatePassword(password))
            {
                try
                {
                    password = AlternatePasswordHasher.DecryptPassword(password);
                }
                catch
                {
                    return null;
                }
            }

            return _data.Element("Users").Elements("User").FirstOrDefault(u => (string)u.Attribute("Name") == name && (string)u.Attribute("Password") == password);
        }

        private XElement FindCamera(string id)
        {
            Guid cameraId;
            return Guid.TryParse(id, out cameraId) ? _data.Element("Cameras").Elements("Camera").FirstOrDefault(c => (Guid)c.Element("ID") == cameraId) : null;
        }

        /// <summary>
        /// The frame of a playback that was started, at the archive time of the request.
        /// </summary>
        private void HandleArchiveFrame(HttpListenerContext context)
        {
            Guid playbackId;
            XElement camera = null;
            lock (_syncRoot)
            {
                if (!Guid.TryParse(context.Request.QueryString["playback"], out playbackId) || !_playbacks.TryGetValue(playbackId, out camera))
                {
                    Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown playback."));
                    return;
                }
            }

            ReplyFrame(context, camera, ArchiveGateway.TimeOrigin.AddMilliseconds(long.Parse(context.Request.QueryString["time"])));
        }

        /// <summary>
        /// A picture of the camera's name and the time.
        /// </summary>
        private void ReplyFrame(HttpListenerContext context, XElement camera, DateTime time)
        {
            if (camera == null)
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown camera."));
                return;
            }

            // GDI+ under Mono is not safe for several pictures drawn at once
            byte[] picture;
            lock (_drawRoot)
            using (var bitmap = new Bitmap(320, 240))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 14))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.FromArgb(40, 60, 80));
                graphics.DrawString((string)camera.Element("Name") + Environment.NewLine + time.ToString("yyyy-MM-dd HH:mm:ss.fff"), font, Brushes.White, 10, 10);
                bitmap.Save(stream, ImageFormat.Jpeg);
                picture = stream.ToArray();
            }

            Reply(context, 200, "image/jpeg", picture);
        }

        /// <summary>
        /// groups and owners: GET lists them (owners/{id} gives one), POST and PUT store the items
        /// of the body by ID, DELETE removes the IDs of the body.
        /// </summary>
        private void HandleLpr(HttpListenerContext context, string[] call)
        {
            XElement list = call[0] == "groups" ? _data.Element("LPRGroups") : call[0] == "owners" ? _data.Element("LPROwners") : null;
            string method = context.Request.HttpMethod;
            if (list == null || call.Length > 2 || (call.Length == 2 && method != "GET"))
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown call."));
                return;
            }

            lock (_syncRoot)
            {
                if (method == "GET")
                {
                    Guid id;
                    ReplyXml(context, call.Length == 1 ? list : new XElement(list.Name,
                        Guid.TryParse(call[1], out id) ? list.Elements().Where(e => (Guid)e.Element("ID") == id) : Enumerable.Empty<XElement>()));
                    return;
                }

                XElement body = XElement.Load(context.Request.InputStream);
                // Groups come in a list ("LPRGroups", "LPRGroupIds"), an owner as the root itself.
                IEnumerable<XElement> items = body.Name.LocalName.EndsWith("s") ? body.Elements().ToList() : new List<XElement> { body };
                foreach (XElement item in items)
                {
                    Guid id = method == "DELETE" ? (Guid)item : (Guid)item.Element("ID");
                    list.Elements().Where(e => (Guid)e.Element("ID") == id).Remove();
                    if (method != "DELETE")
                    {
                        list.Add(new XElement(item));
                    }
                }

                Reply(context, 200, "text/plain", Encoding.UTF8.GetBytes("ok"));
            }
        }

        #endregion
    }
}
