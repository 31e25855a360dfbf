using System;
using System.Net;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// Archive playback on the server: a playback is started for a camera at a time, and the
    /// browser asks for its frames by their archive time.
    /// </summary>
    public class ArchiveGateway
    {
        /// <summary>
        /// Archive times are given as milliseconds since this moment, in the archive's own time.
        /// </summary>
        public static readonly DateTime TimeOrigin = new DateTime(1970, 1, 1);

        /// <summary>
        /// Starts the server's playback of the camera's archive at the time.
        /// </summary>
        /// <returns>The playback's ID.</returns>
        /// <exception cref="InvalidOperationException">The server refused to start it.</exception>
        public Guid Initialize(Token token, Guid cameraID, DateTime time)
        {
            if (token == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                return Guid.Parse(HttpClient.ExecuteAndReadXml(String.Format("{0}://{1}:{2}/rsapi/archive/init?id={3}&time={4}&source=webclient&clientid={5}", token.Protocol, token.Hostname, token.Port, cameraID, (long)(time - TimeOrigin).TotalMilliseconds, Common.ClientID),
                    token.Username,
                    token.Password)
                    .Root.Value);
            }
            catch (WebException ex)
            {
                throw new InvalidOperationException(App_GlobalResources.Resources.ArchiveGateway_CannotInitialize, ex);
            }
        }

        /// <summary>
        /// The address of the playback's frames for the browser, which appends the archive time
        /// as "&amp;time=" in milliseconds since <see cref="TimeOrigin"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">No playback was started.</exception>
        public string GetFrameUrl(Token token, Guid playbackID)
        {
            if (playbackID == Guid.Empty)
            {
                throw new InvalidOperationException(App_GlobalResources.Resources.ArchiveGateway_NotInitialized);
            }

            return String.Format("{0}://{1}:{2}/rsapi/archive/frame?playback={3}&user={4}&password={5}&source=webclient&clientid={6}",
                token.Protocol,
                token.Hostname,
                token.Port,
                playbackID,
                Uri.EscapeDataString(token.Username),
                Uri.EscapeDataString(Common.HashPassword_Universal(token.Username, token.Password)),
                Common.ClientID);
        }
    }
}
