/*
 * Login page whose Login control checks credentials against the server through LoginGateway. After
 * success it rewrites the forms authentication ticket so that its user data carries
 * Common.HashPassword_Universal of the user's password.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Principal;

namespace Mivolor.VMS.Web
{
    public partial class Login : Page
    {
        protected System.Web.UI.WebControls.Login LoginUser;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Title = String.Format(
                    App_GlobalResources.Resources.Login_TitleX1,
                    Brand.ProductShortName);
            }
        }

        protected void LoginUser_Authenticate(object sender, AuthenticateEventArgs e)
        {
            try
            {
                LoginGateway loginGateway = new LoginGateway();
                Token token = new Token(Request, LoginUser.UserName, LoginUser.Password);
                // If the gateway throws, Authenticated keeps its default false, so the login is
                // refused.
                e.Authenticated = loginGateway.CheckAuth(token);
            }
            catch
            {
            }
        }

        protected void LoginUser_LoggedIn(Object sender, EventArgs e)
        {
            HttpCookie cookie = FormsAuthentication.GetAuthCookie(LoginUser.UserName, LoginUser.RememberMeSet);
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
            // Copies version, name, dates and persistence from the standard ticket and only adds
            // the hash as user data.
            FormsAuthenticationTicket newTicket = new FormsAuthenticationTicket(
                ticket.Version, ticket.Name, ticket.IssueDate, ticket.Expiration,
                ticket.IsPersistent, Common.HashPassword_Universal(LoginUser.UserName, LoginUser.Password));
            cookie.Value = FormsAuthentication.Encrypt(newTicket);
            // The cookie keeps the name from GetAuthCookie and now holds the re-encrypted ticket.
            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
        }
    }
}
