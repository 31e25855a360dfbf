using System.Threading;
using Mivolor.VMS.Client;
using Mivolor.VMS.Multimedia;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Класс, обеспечивающий проводку флага языка текущей культуры в внешние библиотеки.
    /// </summary>
    internal static class RSArchivePlayerCulture
    {
        #region METHODS

        /// <summary>
        /// Обеспечивает установку культуры на все библиотеки проекта.
        /// </summary>
        public static void Initialize()
        {
            // A null interface culture clears the override, so resource lookups fall back to the
            // thread's UI culture.
            if (Resources.Culture != GlobalAppConfig.InterfaceCulture)
            {
                Resources.Culture = GlobalAppConfig.InterfaceCulture;
            }

            if (GlobalAppConfig.InterfaceCulture != null)
            {
                // Thread cultures change only when one is configured; otherwise the system
                // defaults stay.
                Thread.CurrentThread.CurrentCulture = GlobalAppConfig.InterfaceCulture;
                Thread.CurrentThread.CurrentUICulture = GlobalAppConfig.InterfaceCulture;
            }

            // The library cultures are set up after the thread culture is in place.
            CoreCulture.Initialize();
            ClientCulture.Initialize();
            MultimediaCulture.Initialize();
        }

        #endregion METHODS
    }
}
