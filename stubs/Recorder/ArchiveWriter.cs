// Stand-in for the recorder of the VMS server, which is not part of this project: it writes
// archives in the two formats that the player reads, from frames it draws itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Mivolor.VMS.Archive;
using Mono.Data.Sqlite;

namespace Mivolor.VMS.Stubs
{
    /// <summary>
    /// Writes an archive onto a disk (any folder): sequences of frames in the old format (the
    /// disk hive) or the new one (the stream folders), and the settings store.
    /// </summary>
    public class ArchiveWriter
    {
        private readonly string _archivePath;
        private readonly string _streamsPath;

        public ArchiveWriter(string diskName)
        {
            _archivePath = Path.Combine(diskName, Disk.DefaultPath);
            _streamsPath = DiskPathHelper.GetStreamsPath(diskName);
            Directory.CreateDirectory(_archivePath);
        }

        /// <summary>
        /// Writes the settings store with the cameras and their groups.
        /// </summary>
        public void WriteSettings(IEnumerable<Camera> cameras, IEnumerable<CameraGroup> groups)
        {
            Execute(DiskPathHelper.SettingsFileName,
                "CREATE TABLE IF NOT EXISTS CameraGroups (ID TEXT, Name TEXT, GroupID TEXT);" +
                "CREATE TABLE IF NOT EXISTS Cameras (ID TEXT, Name TEXT, GroupID TEXT, Disabled INTEGER, ReceiveAudio INTEGER);" +
                "CREATE TABLE IF NOT EXISTS ServerProperties (Key TEXT, Value TEXT)");
            foreach (CameraGroup group in groups)
            {
                Execute(DiskPathHelper.SettingsFileName, "INSERT INTO CameraGroups VALUES (@id, @name, @group)",
                    "@id", group.ID.ToString(), "@name", group.Name, "@group", group.GroupID.ToString());
            }
            foreach (Camera camera in cameras)
            {
                Execute(DiskPathHelper.SettingsFileName, "INSERT INTO Cameras VALUES (@id, @name, @group, @disabled, @audio)",
                    "@id", camera.ID.ToString(), "@name", camera.Name, "@group", camera.GroupID.ToString(), "@disabled", camera.Disabled, "@audio", camera.ReceiveAudio);
            }
        }

        /// <summary>
        /// Records a sequence of frames, each drawn with the camera's name and its time, with a
        /// tone for each when there is sound.
        /// </summary>
        public void WriteSequence(Guid cameraId, string cameraName, DateTime start, int frameCount, TimeSpan interval, RecordReason reason, bool oldFormat, bool audio)
        {
            DateTime end = start + TimeSpan.FromTicks(interval.Ticks * (frameCount - 1));
            string folder = Path.Combine(_streamsPath, cameraId.ToString(), start.ToString(DiskPathHelper.TimeFormat) + "_" + reason);
            if (oldFormat)
            {
                Execute(DiskPathHelper.HiveFileName,
                    "CREATE TABLE IF NOT EXISTS Sequences (CameraID TEXT, RecordStart INTEGER, RecordEnd INTEGER, Reason INTEGER);" +
                    "CREATE TABLE IF NOT EXISTS Frames (CameraID TEXT, Time INTEGER, Picture BLOB, Audio BLOB)");
                Execute(DiskPathHelper.HiveFileName, "INSERT INTO Sequences VALUES (@camera, @start, @end, @reason)",
                    "@camera", cameraId.ToString(), "@start", start.Ticks, "@end", end.Ticks, "@reason", (int)reason);
            }
            else
            {
                Directory.CreateDirectory(folder);
            }

            for (int i = 0; i < frameCount; i++)
            {
                DateTime time = start + TimeSpan.FromTicks(interval.Ticks * i);
                byte[] picture = DrawFrame(cameraName, time);
                byte[] sound = audio ? MakeSound(interval, i) : null;
                if (oldFormat)
                {
                    Execute(DiskPathHelper.HiveFileName, "INSERT INTO Frames VALUES (@camera, @time, @picture, @audio)",
                        "@camera", cameraId.ToString(), "@time", time.Ticks, "@picture", picture, "@audio", sound);
                }
                else
                {
                    string file = Path.Combine(folder, time.ToString(DiskPathHelper.TimeFormat));
                    File.WriteAllBytes(file + ".jpg", picture);
                    if (sound != null)
                    {
                        File.WriteAllBytes(file + ".wav", sound);
                    }
                }
            }
        }

        /// <summary>
        /// A 320 x 240 JPEG with the camera's name and the time.
        /// </summary>
        public static byte[] DrawFrame(string cameraName, DateTime time)
        {
            using (var bitmap = new Bitmap(320, 240))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 16))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.FromArgb(30, 70, 50));
                graphics.DrawString(cameraName + Environment.NewLine + time.ToString("yyyy-MM-dd HH:mm:ss.fff"), font, Brushes.White, 10, 10);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A tone as long as the interval, 8 kHz 8-bit mono WAV, its pitch rising with the index.
        /// </summary>
        private static byte[] MakeSound(TimeSpan interval, int index)
        {
            int samples = (int)(8000 * interval.TotalSeconds);
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + samples);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(samples);
                for (int i = 0; i < samples; i++)
                {
                    writer.Write((byte)(128 + 60 * Math.Sin(2 * Math.PI * (300 + 20 * (index % 10)) * i / 8000)));
                }
                return stream.ToArray();
            }
        }

        private void Execute(string fileName, string sql, params object[] parameters)
        {
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(_archivePath, fileName)))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
