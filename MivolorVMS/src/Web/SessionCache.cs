using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// Keeps what the server tells of the signed-in user in the session, loaded on first use; the
    /// same list instances are returned to that user until the session is cleared.
    /// </summary>
    public static class SessionCache
    {
        public static List<ViewProfile> GetViewProfiles(HttpSessionState session, HttpRequest request)
        {
            return GetOrLoad(session, "ViewProfiles", () => new ViewProfileGateway().Select(new Token(request, HttpContext.Current.User)));
        }

        public static List<CameraDescriptor> GetCameras(HttpSessionState session, HttpRequest request)
        {
            return GetOrLoad(session, "Cameras", () => new CameraDescriptorGateway().Select(new Token(request, HttpContext.Current.User)));
        }

        public static bool GetIsLPRActivated(HttpSessionState session, HttpRequest request)
        {
            return GetOrLoad(session, "IsLPRActivated", () => new ModulesGateway().GetCanAccessLPR(new Token(request, HttpContext.Current.User)));
        }

        public static object GetValueOrDefault(HttpSessionState session, string key, object defaultValue)
        {
            return session[key] ?? defaultValue;
        }

        public static void SetValue(HttpSessionState session, string key, object value)
        {
            session[key] = value;
        }

        public static void Clear(HttpSessionState session)
        {
            session.Clear();
        }

        /// <summary>
        /// Each user's answers are kept under keys of their own, so a new sign-in in the same session
        /// never sees what the previous user loaded.
        /// </summary>
        private static T GetOrLoad<T>(HttpSessionState session, string key, Func<T> load)
        {
            key += "/" + HttpContext.Current.User.Identity.Name;
            object value = session[key];
            if (value == null)
            {
                value = session[key] = load();
            }

            return (T)value;
        }
    }
}
