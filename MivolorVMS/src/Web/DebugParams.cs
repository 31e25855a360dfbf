using System;
using System.Web.Configuration;

namespace Mivolor.VMS.Web
{
    public static class DebugParams
    {
        /// <summary>
        /// With the appSetting "DevelopMode" set to true the pages give absolute server addresses.
        /// </summary>
        public static readonly bool IsDevelopMode = "true".Equals(WebConfigurationManager.AppSettings["DevelopMode"], StringComparison.OrdinalIgnoreCase);
    }
}
