using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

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
                if (!process.CloseMainWindow() || !WaitForExit(process, timeoutMs))
                {
                    process.Kill();
                    WaitForExit(process, timeoutMs);
                }
            }
        }

        /// <summary>
        /// Mono's Process.WaitForExit gives up at once on a process that is not its child, so the
        /// end is awaited by polling.
        /// </summary>
        private static bool WaitForExit(Process process, int timeoutMs)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!process.HasExited && stopwatch.ElapsedMilliseconds < timeoutMs)
            {
                Thread.Sleep(50);
            }

            return process.HasExited;
        }

        /// <summary>
        /// Under Mono a player's process is the runtime's, with the program file as the first
        /// argument that is not one of the runtime's options.
        /// </summary>
        private static bool IsPlayer(Process process)
        {
            string commandLineFile = "/proc/" + process.Id + "/cmdline";
            try
            {
                if (!File.Exists(commandLineFile))
                {
                    return process.ProcessName == PlayerApplicationName;
                }

                string[] arguments = File.ReadAllText(commandLineFile).Split('\0');
                return Path.GetFileName(arguments[0]).StartsWith("mono") &&
                    Path.GetFileName(arguments.Skip(1).FirstOrDefault(argument => !argument.StartsWith("-"))) == PlayerApplicationName + ".exe";
            }
            catch
            {
                return false;
            }
        }
    }
}
