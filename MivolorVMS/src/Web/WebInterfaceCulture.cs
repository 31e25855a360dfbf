/*
 * Picks the culture for the web interface once per AppDomain and applies it to request threads.
 * The static constructor finds the brand's shared config file, reads its InterfaceLanguage app
 * setting and maps it through LoadInterfaceLanguage; Initialize then copies the result onto the
 * calling thread.
 */
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using Mivolor.VMS.Configuration;

namespace Mivolor.VMS.Web
{
    public class WebInterfaceCulture
    {
        public static readonly CultureInfo InterfaceCulture;

        static WebInterfaceCulture()
        {
            try
            {
                // The config folder is first sought two levels above the application root, then
                // one level above; trimming the trailing backslash makes GetParent climb a real
                // level.
                var parentDirectory = Directory.GetParent(Directory.GetParent(HttpRuntime.AppDomainAppPath.TrimEnd('\\')).ToString()).ToString();
                var generalConfigFilePath = Path.Combine(parentDirectory, "config", Brand.ConfigFileName);
                if (!File.Exists(generalConfigFilePath))
                {
                    parentDirectory = Directory.GetParent(HttpRuntime.AppDomainAppPath.TrimEnd('\\')).ToString();
                    generalConfigFilePath = Path.Combine(parentDirectory, "config", Brand.ConfigFileName);
                }

                var generalConfigFileMap = new ExeConfigurationFileMap() { ExeConfigFilename = generalConfigFilePath };
                var generalConfiguration = ConfigurationManager.OpenMappedExeConfiguration(generalConfigFileMap, ConfigurationUserLevel.None);
                var appSettings = generalConfiguration.AppSettings;
                InterfaceCulture = LoadInterfaceLanguage(appSettings.Settings);
            }
            catch
            {
                // Any failure to locate or read the config falls back to Russian.
                InterfaceCulture = new CultureInfo("ru-RU");
            }
        }

        public static void Initialize()
        {
            Thread.CurrentThread.CurrentCulture = InterfaceCulture;
            Thread.CurrentThread.CurrentUICulture = InterfaceCulture;
        }

        internal static CultureInfo LoadInterfaceLanguage(KeyValueConfigurationCollection appSettings)
        {
            // A missing key reads as empty, and matching ignores case, so "English" and "EN" both
            // select English.
            string language = (appSettings["InterfaceLanguage"]?.Value ?? string.Empty).ToLower(CultureInfo.InvariantCulture);
            switch (language)
            {
                case "english":
                case "en":
                    // If the server's current culture already has the configured language, it is
                    // kept along with its regional formats; otherwise a fixed default region is
                    // used.
                    return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en" ? CultureInfo.CurrentCulture : new CultureInfo("en-GB");
                case "turkish":
                case "tr":
                    return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "tr" ? CultureInfo.CurrentCulture : new FallbackCultureInfo("tr-TR", "en");
                case "spanish":
                case "es":
                    return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es" ? CultureInfo.CurrentCulture : new FallbackCultureInfo("es-ES", "en");
                case "russian":
                case "ru":
                    return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ru" ? CultureInfo.CurrentCulture : new CultureInfo("ru-RU");
            }

            // With no recognised setting, the server's culture is kept when it is one of the four
            // languages; otherwise en-GB is used.
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.In("en", "tr", "es", "ru"))
                return CultureInfo.CurrentCulture;

            return new CultureInfo("en-GB");
        }
    }
}
