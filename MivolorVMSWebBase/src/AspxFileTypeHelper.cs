/*
 * Reports whether a path ends with one of a fixed list of extensions for ASP.NET pages, handlers,
 * code, project, configuration and data files.
 */
using System;

namespace Mivolor.VMS.WebBase
{
    public static class AspxFileTypeHelper
    {
        private static readonly String[] _extensions = new String[]
        {
            ".asax", ".ascx", ".ashx", ".asmx", ".aspx", ".axd", ".browser", ".cd", ".compile",
            ".config", ".cs", ".vb", ".csproj", ".vbproj", ".disco", ".vsdisco", ".dsdgm",
            ".dsprototype", ".dll", ".licx", ".webinfo", ".master", ".mdb", ".ldb", ".mdf",
            ".msgx", ".svc", ".resources", ".resx", ".sdm", ".sdmDocument", ".sitemap",
            ".skin", ".sln", ".soap"
        };

        public static bool IsFileManagedByAspx(String absolutePath)
        {
            if (absolutePath != null)
            {
                foreach (var extension in _extensions)
                {
                    // The test is a case-insensitive suffix match, so "/Default.ASPX" matches and
                    // "/x.aspx?y=1" does not; a null path returns false.
                    if (absolutePath.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
