// Stand-in for the recorder of the VMS server: writes the sample archive that the player opens.
using System;
using System.IO;
using Mivolor.VMS.Archive;

namespace Mivolor.VMS.Stubs
{
    /// <summary>
    /// Usage: Recorder folder. Writes an archive of three cameras onto the folder: yesterday in
    /// the old format, from yesterday's last seconds on in the new one, with gaps between the
    /// sequences; the first camera records sound, and the settings store names two of them and
    /// puts them in a group.
    /// </summary>
    public static class Recorder
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: Recorder <folder>");
                Environment.Exit(1);
            }

            var entrance = new Camera { ID = new Guid("0b5c2e10-0001-4a7e-9f21-6d3c5a000001"), Name = "Entrance", ReceiveAudio = true };
            var parking = new Camera { ID = new Guid("0b5c2e10-0002-4a7e-9f21-6d3c5a000002"), Name = "Parking" };
            var yard = new Camera { ID = new Guid("0b5c2e10-0003-4a7e-9f21-6d3c5a000003"), Name = "Yard" };
            var outdoor = new CameraGroup { ID = new Guid("0b5c2e10-0100-4a7e-9f21-6d3c5a000100"), Name = "Outdoor" };
            entrance.GroupID = parking.GroupID = outdoor.ID;

            var writer = new ArchiveWriter(args[0]);
            writer.WriteSettings(new[] { entrance, parking }, new[] { outdoor });

            DateTime yesterday = DateTime.Today.AddDays(-1);
            TimeSpan interval = TimeSpan.FromMilliseconds(500);
            foreach (Camera camera in new[] { entrance, parking, yard })
            {
                writer.WriteSequence(camera.ID, camera.Name, yesterday.AddHours(10), 20, interval, RecordReason.Motion, true, camera.ReceiveAudio);
                writer.WriteSequence(camera.ID, camera.Name, yesterday.AddHours(14.5), 20, interval, RecordReason.Continuous, true, camera.ReceiveAudio);
                writer.WriteSequence(camera.ID, camera.Name, DateTime.Today.AddHours(9), 20, interval, RecordReason.Motion, false, camera.ReceiveAudio);
                writer.WriteSequence(camera.ID, camera.Name, DateTime.Today.AddHours(9).AddMinutes(10), 20, interval, RecordReason.Alarm, false, camera.ReceiveAudio);
            }
            writer.WriteSequence(entrance.ID, entrance.Name, DateTime.Today.AddSeconds(-5), 20, interval, RecordReason.Continuous, false, true);

            Console.WriteLine("Archive written to {0}", Path.Combine(Path.GetFullPath(args[0]), Disk.DefaultPath));
        }
    }
}
