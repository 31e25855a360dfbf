using System;
using System.IO;

namespace Mivolor.VMS.Archive
{
    /// <summary>
    /// A disk that holds an archive: a drive root (a mount point under Linux) or any folder.
    /// </summary>
    public class Disk
    {
        /// <summary>
        /// The archive's folder on a disk.
        /// </summary>
        public const string DefaultPath = "QUASANIAArchive";

        public Guid ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The archive's folder, relative to the disk.
        /// </summary>
        public string Path { get; set; } = DefaultPath;
    }

    /// <summary>
    /// Names of the archive's files. The new format keeps one folder per camera (its ID) under
    /// the streams folder, in it one folder per sequence named by its start time and reason, and
    /// in that one JPEG per frame named by its time, with the frame's sound in a WAV of the same
    /// name. The old format keeps sequences and frames in the disk hive.
    /// </summary>
    public static class DiskPathHelper
    {
        public const string HiveFileName = "diskhive.irsh";

        public const string SettingsFileName = "settings.sdf";

        /// <summary>
        /// The time in the names of sequence folders and frame files.
        /// </summary>
        public const string TimeFormat = "yyyyMMdd_HHmmss_fff";

        public static string GetStreamsPath(string diskName)
        {
            return Path.Combine(diskName, Disk.DefaultPath, "streams");
        }
    }

    /// <summary>
    /// Which of the two formats is read where a disk holds both.
    /// </summary>
    public static class ArchiveFlags
    {
        /// <summary>
        /// On a disk with a hive the old format is read up to this time and the new one after it.
        /// </summary>
        public static DateTime OldFormatEndTime { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Only the old format is read where there is a hive.
        /// </summary>
        public static void OverrideUseOld()
        {
            OldFormatEndTime = DateTime.MaxValue;
        }

        /// <summary>
        /// The new format is read after the given time.
        /// </summary>
        public static void OverrideUpdateTime(DateTime time)
        {
            OldFormatEndTime = time;
        }
    }

    public static class DiskHiveManager
    {
        /// <summary>
        /// Whether the hives of the old format are read.
        /// </summary>
        public static bool CompatibilityMode { get; set; }
    }
}
