using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// Keeps what the server tells of the signed-in user in the session, loaded on first use; the
    /// same list instances are returned until the session is cleared.
    /// </summary>
    public static class SessionCache
    {
        public static List<ViewProfile> GetViewProfiles(HttpSessionState session, HttpRequest request)
        {
            return GetOrLoad(session, "ViewProfiles", () => new ViewProfileGateway().Select(new Token(request, HttpContext.Current.User)), new List<ViewProfile>());
        }

        public static List<CameraDescriptor> GetCameras(HttpSessionState session, HttpRequest request)
        {
            return GetOrLoad(session, "Cameras", () => new CameraDescriptorGateway().Select(new Token(request, HttpContext.Current.User)), new List<CameraDescriptor>());
        }

        public static bool GetIsLPRActivated(HttpSessionState session, HttpRequest request)
        {
            return GetOrLoad(session, "IsLPRActivated", () => new ModulesGateway().GetCanAccessLPR(new Token(request, HttpContext.Current.User)), false);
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
        /// A failed load gives the fallback and is tried again on the next call.
        /// </summary>
        private static T GetOrLoad<T>(HttpSessionState session, string key, Func<T> load, T fallback)
        {
            object value = session[key];
            if (value == null)
            {
                try
                {
                    value = session[key] = load();
                }
                catch
                {
                    return fallback;
                }
            }

            return (T)value;
        }
    }
}
