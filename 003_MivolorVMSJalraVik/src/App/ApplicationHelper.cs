using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Mivolor.VMS.Install
{
    /// <summary>
    /// Where the player keeps its settings, and the handing over between copies of it.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// The name of the player's program file, without extension.
        /// </summary>
        public const string PlayerApplicationName = "Mivolor.VMS.JalraVik";

        public static string GetArchivePlayerAppSettingsFileName()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Brand.ProductShortName, "archivePlayer.profile");
        }

        /// <summary>
        /// Starts the newest copy of the application installed under the "updates" folder beside
        /// this one (one folder per version), when it is newer than this one.
        /// </summary>
        /// <returns>True when a newer copy was started.</returns>
        public static bool RunLastUpdate(string applicationName)
        {
            string updatesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updates");
            if (!Directory.Exists(updatesPath))
            {
                return false;
            }

            Version currentVersion = Assembly.GetEntryAssembly().GetName().Version;
            Version version;
            string newest = Directory.GetDirectories(updatesPath)
                .Where(folder => Version.TryParse(Path.GetFileName(folder), out version) && version > currentVersion && File.Exists(Path.Combine(folder, applicationName + ".exe")))
                .OrderBy(folder => Version.Parse(Path.GetFileName(folder)))
                .LastOrDefault();
            if (newest == null)
            {
                return false;
            }

            Process.Start(Path.Combine(newest, applicationName + ".exe"), "strictversion");
            return true;
        }

        /// <summary>
        /// Closes the other running players; one that has not closed within the timeout is ended.
        /// </summary>
        public static void ClosePlayerApplication(int timeoutMs)
        {
            int currentId = Process.GetCurrentProcess().Id;
            foreach (Process process in Process.GetProcesses().Where(process => process.Id != currentId && IsPlayer(process)))
            {
                if (!process.CloseMainWindow() || !process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    process.WaitForExit(timeoutMs);
                }
            }
        }

        /// <summary>
        /// Under Mono a player's process is the runtime's, with the program file among its arguments.
        /// </summary>
        private static bool IsPlayer(Process process)
        {
            string commandLineFile = "/proc/" + process.Id + "/cmdline";
            try
            {
                return process.ProcessName == PlayerApplicationName || (File.Exists(commandLineFile) &&
                    File.ReadAllText(commandLineFile).Split('\0').Any(argument => Path.GetFileName(argument) == PlayerApplicationName + ".exe"));
            }
            catch
            {
                return false;
            }
        }
    }
}
