/*
 * Merges one disk's recordings from the old-format hive and the new-format stream folders into
 * time-ordered lists of camera IDs, sequences and frame locations. The hive is read only when
 * DiskHiveManager.CompatibilityMode is on and its file exists. Hive data is kept up to
 * ArchiveFlags.OldFormatEndTime and folder frames strictly after it, so each time belongs to one
 * format. The hive connection opens on first use and stays open until Dispose. ArchiveFactory
 * reads every disk this way and reduces each camera's sequences to one overall span.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Mivolor.VMS.Archive
{
    /// <summary>
    /// The recordings on one disk in both formats: the hive's up to ArchiveFlags.OldFormatEndTime
    /// and the stream folders' after it (all of them on a disk without a hive).
    /// </summary>
    internal class DiskArchive : IDisposable
    {
        /// <summary>
        /// Where a frame is kept: its file, or the hive when there is none.
        /// </summary>
        public class FrameLocation
        {
            public DateTime Time { get; set; }

            public string File { get; set; }

            public DiskArchive Archive { get; set; }

            public VideoFrame Read(Guid cameraId)
            {
                // A null File marks a location built from the hive's frame times, so the picture
                // and sound come from the hive, which yields null if the row is gone.
                if (File == null)
                {
                    return Archive.GetHive().SelectFrame(cameraId, Time);
                }

                var frame = new VideoFrame { CameraID = cameraId, Time = Time, Format = VideoFrameFormat.Jpeg, IsEssential = true, Data = System.IO.File.ReadAllBytes(File) };
                // The sound sits beside the JPEG under the same name with a .wav extension;
                // without that file the frame has no audio.
                string audioFile = Path.ChangeExtension(File, ".wav");
                if (System.IO.File.Exists(audioFile))
                {
                    frame.AudioFrames.Add(new AudioFrame { Data = System.IO.File.ReadAllBytes(audioFile) });
                }
                return frame;
            }
        }

        private readonly string _hivePath;
        private readonly string _streamsPath;
        /// <summary>
        /// Created by GetHive and released by Dispose; a hive FrameLocation read after Dispose
        /// makes GetHive open a new connection.
        /// </summary>
        private DiskHiveProvider _hive;

        public DiskArchive(Disk disk)
        {
            _hivePath = Path.Combine(disk.Name, disk.Path, DiskPathHelper.HiveFileName);
            _streamsPath = DiskPathHelper.GetStreamsPath(disk.Name);
        }

        private bool HasHive
        {
            // Evaluated on each access, so changing CompatibilityMode or removing the file affects
            // the next call.
            get { return DiskHiveManager.CompatibilityMode && File.Exists(_hivePath); }
        }

        /// <summary>
        /// Frames of the new format are read after this time.
        /// </summary>
        private DateTime NewFormatStartTime
        {
            // With a hive and a cutoff of 12:00, a hive frame at exactly 12:00 is kept and a
            // folder frame at 12:00 is dropped; without a hive, MinValue lets in every folder
            // frame whose name parses.
            get { return HasHive ? ArchiveFlags.OldFormatEndTime : DateTime.MinValue; }
        }

        public void Dispose()
        {
            if (_hive != null)
            {
                _hive.Dispose();
                _hive = null;
            }
        }

        public List<Guid> GetCameraIds()
        {
            var ids = new List<Guid>();
            if (Directory.Exists(_streamsPath))
            {
                foreach (string folder in Directory.GetDirectories(_streamsPath))
                {
                    Guid id;
                    if (Guid.TryParse(Path.GetFileName(folder), out id))
                    {
                        ids.Add(id);
                    }
                }
            }

            if (HasHive)
            {
                ids.AddRange(GetHive().SelectSequenceCameraIds());
            }
            return ids.GetUniqueNotEmpty();
        }

        /// <summary>
        /// The camera's sequences in ascending order.
        /// </summary>
        public List<CameraSequence> GetSequences(Guid cameraId)
        {
            var sequences = new List<CameraSequence>();
            if (HasHive)
            {
                // Filtered by start only, so a hive sequence that starts before the cutoff keeps
                // its full end even if it runs past it.
                sequences.AddRange(GetHive().SelectSequences(cameraId).Where(sequence => sequence.RecordStart <= ArchiveFlags.OldFormatEndTime));
            }

            foreach (string folder in GetSequenceFolders(cameraId))
            {
                List<FrameLocation> frames = GetFolderFrames(folder);
                RecordReason reason;
                // The folder name is the 19-character time, an underscore, then the reason name;
                // skipping TimeFormat.Length + 1 characters leaves the reason. Folders with no
                // frames after the cutoff, or an unknown reason, give no sequence.
                if (frames.Count > 0 && Enum.TryParse(Path.GetFileName(folder).Substring(DiskPathHelper.TimeFormat.Length + 1), out reason))
                {
                    // Start and end come from the first and last kept frames, not from the folder
                    // name, since GetFolderFrames returns them sorted.
                    sequences.Add(new CameraSequence { CameraID = cameraId, RecordStart = frames.First().Time, RecordEnd = frames.Last().Time, Reason = reason });
                }
            }
            return sequences.OrderBy(sequence => sequence.RecordStart).ToList();
        }

        /// <summary>
        /// The camera's frames in ascending order.
        /// </summary>
        public List<FrameLocation> GetFrames(Guid cameraId)
        {
            var frames = new List<FrameLocation>();
            if (HasHive)
            {
                // These locations carry no File, so FrameLocation.Read fetches them from the hive.
                frames.AddRange(GetHive().SelectFrameTimes(cameraId).Where(time => time <= ArchiveFlags.OldFormatEndTime).Select(time => new FrameLocation { Time = time, Archive = this }));
            }

            foreach (string folder in GetSequenceFolders(cameraId))
            {
                frames.AddRange(GetFolderFrames(folder));
            }
            return frames.OrderBy(frame => frame.Time).ToList();
        }

        private DiskHiveProvider GetHive()
        {
            return _hive ?? (_hive = new DiskHiveProvider(Guid.Empty, _hivePath));
        }

        private IEnumerable<string> GetSequenceFolders(Guid cameraId)
        {
            string cameraFolder = Path.Combine(_streamsPath, cameraId.ToString());
            return Directory.Exists(cameraFolder) ? Directory.GetDirectories(cameraFolder) : new string[0];
        }

        /// <summary>
        /// The folder's frames after the start of the new format, in ascending order.
        /// </summary>
        private List<FrameLocation> GetFolderFrames(string folder)
        {
            var frames = new List<FrameLocation>();
            foreach (string file in Directory.GetFiles(folder, "*.jpg"))
            {
                DateTime time;
                // Files whose names do not match TimeFormat exactly are skipped, as are frames at
                // or before the cutoff.
                if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), DiskPathHelper.TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time) && time > NewFormatStartTime)
                {
                    frames.Add(new FrameLocation { Time = time, File = file, Archive = this });
                }
            }
            return frames.OrderBy(frame => frame.Time).ToList();
        }
    }

    public static class ArchiveFactory
    {
        /// <summary>
        /// The span of each camera's recordings on all the disks.
        /// </summary>
        public static List<CameraPeriod> SelectPeriods(List<Disk> disks)
        {
            var sequences = new List<CameraSequence>();
            foreach (Disk disk in disks)
            {
                // Each disk's hive connection is closed before the next disk is read.
                using (var archive = new DiskArchive(disk))
                {
                    foreach (Guid cameraId in archive.GetCameraIds())
                    {
                        sequences.AddRange(archive.GetSequences(cameraId));
                    }
                }
            }

            // A camera on several disks gets one period from its earliest start to its latest end;
            // gaps between sequences do not show.
            return sequences.GroupBy(sequence => sequence.CameraID).Select(camera => new CameraPeriod
            {
                CameraID = camera.Key,
                RecordStart = camera.Min(sequence => sequence.RecordStart),
                RecordEnd = camera.Max(sequence => sequence.RecordEnd)
            }).ToList();
        }
    }
}
