/*
 * Application event hooks; only the per-request hook does work, calling
 * WebInterfaceCulture.Initialize at the start of each request.
 */
using System;

namespace Mivolor.VMS.Web
{
    public partial class Global : System.Web.HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {
            
        }

        void Application_End(object sender, EventArgs e)
        {
        }

        void Application_Error(object sender, EventArgs e)
        {
        }

        void Session_Start(object sender, EventArgs e)
        {
        }

        void Application_BeginRequest(object sender, EventArgs e)
        {
            // Runs before page code for each request, so pages see whatever WebInterfaceCulture
            // sets up.
            WebInterfaceCulture.Initialize();
        }

        void Session_End(object sender, EventArgs e)
        {
        }
    }
}
