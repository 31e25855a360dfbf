using System;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// Helpers shared by the pages: the VMS server's address, the signed-in user's credentials
    /// and error messages.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Identifies this web client to the server in every request.
        /// </summary>
        public static readonly string ClientID = Guid.NewGuid().ToString();

        /// <summary>
        /// The pages run inside the VMS server, so the server is at the address of the request.
        /// </summary>
        public static string GetHost(HttpRequest request)
        {
            return request.Url.Host;
        }

        public static int GetPort(HttpRequest request)
        {
            return request.Url.Port;
        }

        public static string GetProtocol(HttpRequest request)
        {
            return request.Url.Scheme;
        }

        public static string GetUserName(IPrincipal principal)
        {
            return principal.Identity.Name;
        }

        /// <summary>
        /// The password, in the server's alternate form, that the login page keeps in the forms
        /// ticket's user data.
        /// </summary>
        public static string GetPassword(IPrincipal principal)
        {
            var identity = principal.Identity as FormsIdentity;
            return identity != null ? identity.Ticket.UserData : String.Empty;
        }

        /// <summary>
        /// The password in the server's alternate form; a password already in that form is kept.
        /// </summary>
        public static string HashPassword_Universal(string userName, string password)
        {
            return AlternatePasswordHasher.IsAlternatePassword(password) ? password : AlternatePasswordHasher.EncryptPassword(password ?? String.Empty);
        }

        /// <summary>
        /// A value with no identifier is new and is added on save; a missing one counts as new too.
        /// </summary>
        public static bool IsValueShouldBeAdded(BaseObject value)
        {
            return value == null || value.IsIdEmpty;
        }

        /// <summary>
        /// Shows the message, with the exception's when there is one, in an alert on the page.
        /// The abort of a redirect is not an error.
        /// </summary>
        public static void ShowError(Page page, string message, Exception ex)
        {
            if (ex is ThreadAbortException)
            {
                return;
            }

            string text = ex == null ? message : message + Environment.NewLine + ex.Message;
            page.ClientScript.RegisterStartupScript(typeof(Common), "error",
                String.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(text)), true);
        }
    }
}
