using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mivolor.VMS.Web;

namespace Mivolor.VMS
{
    /// <summary>
    /// The application's settings: the appSettings of the brand's configuration file in the
    /// "config" folder beside the program.
    /// </summary>
    public static class GlobalAppConfig
    {
        /// <summary>
        /// The interface language that the setting "InterfaceLanguage" names, as the web interface
        /// reads it; null when there is no configuration file.
        /// </summary>
        public static readonly CultureInfo InterfaceCulture;

        static GlobalAppConfig()
        {
            KeyValueConfigurationCollection settings = LoadSettings(Brand.ConfigFileName);
            InterfaceCulture = settings == null ? null : WebInterfaceCulture.LoadInterfaceLanguage(settings);
        }

        /// <summary>
        /// The appSettings of a file in the "config" folder, or null when there is no such file.
        /// </summary>
        internal static KeyValueConfigurationCollection LoadSettings(string fileName)
        {
            string path = fileName == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", fileName);
            if (path == null || !File.Exists(path))
            {
                return null;
            }

            var fileMap = new ExeConfigurationFileMap() { ExeConfigFilename = path };
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None).AppSettings.Settings;
        }
    }

    /// <summary>
    /// Features switched on by the brand's flags file (appSettings "name" = "true").
    /// </summary>
    public static class GlobalAppFlags
    {
        public static readonly bool EnableNextMainReleaseFeatures = IsSet("EnableNextMainReleaseFeatures");

        private static bool IsSet(string name)
        {
            KeyValueConfigurationCollection flags = GlobalAppConfig.LoadSettings(Brand.FlagsFileName);
            return flags != null && flags[name] != null && "true".Equals(flags[name].Value, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class CoreCulture
    {
        /// <summary>
        /// Threads started from now on take the current thread's cultures.
        /// </summary>
        public static void Initialize()
        {
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;
        }
    }

    public static class ProgramArgsParser
    {
        /// <summary>
        /// Whether the argument is given, as "name", "-name" or "/name" in any case.
        /// </summary>
        public static bool IsArgumentGiven(string[] arguments, string name)
        {
            return arguments.Any(argument => argument != null && argument.TrimStart('-', '/').Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The name of the service that the running program is.
    /// </summary>
    public static class DebugLog
    {
        public static string ServiceName { get; private set; }

        public static void SetServiceName(string serviceName)
        {
            ServiceName = serviceName;
        }
    }
}
