using System;
using System.Collections.Generic;
using System.Linq;
using Mivolor.VMS.Archive;

namespace Mivolor.VMS
{
    /// <summary>
    /// Reads one camera's recordings from the archives of the disks, frame by frame in either
    /// direction.
    /// </summary>
    public class LocalArchiveReader
    {
        private readonly List<DiskArchive> _archives;
        private List<DiskArchive.FrameLocation> _frames = new List<DiskArchive.FrameLocation>();
        private Guid _cameraId;
        private SequenceDirection _direction;

        /// <summary>
        /// The index of the frame that Read returns next.
        /// </summary>
        private int _position;

        public LocalArchiveReader(List<Disk> disks)
        {
            _archives = disks.Select(disk => new DiskArchive(disk)).ToList();
        }

        /// <summary>
        /// Places the reader at the first frame at or after the time going forward, or at the last
        /// one at or before it going backward.
        /// </summary>
        public void Init(Guid cameraId, DateTime time, SequenceDirection direction)
        {
            _cameraId = cameraId;
            _direction = direction;
            _frames = _archives.SelectMany(archive => archive.GetFrames(cameraId)).OrderBy(frame => frame.Time).ToList();

            int after = _frames.FindIndex(frame => frame.Time >= time);
            if (after == -1)
            {
                after = _frames.Count;
            }
            _position = direction == SequenceDirection.Forward || (after < _frames.Count && _frames[after].Time == time) ? after : after - 1;
        }

        /// <summary>
        /// Stored frames are read as they are, whatever the recompression.
        /// </summary>
        public void Init(Guid cameraId, DateTime time, SequenceDirection direction, ArchiveRecompression recompression)
        {
            Init(cameraId, time, direction);
        }

        /// <summary>
        /// The next frame in the reader's direction, or null at the end.
        /// </summary>
        /// <param name="skip">Above 0, its whole part is the number of frames passed over after this one.</param>
        public Frame Read(double skip)
        {
            if (_position < 0 || _position >= _frames.Count)
            {
                return null;
            }

            DiskArchive.FrameLocation frame = _frames[_position];
            int step = 1 + Math.Max(0, (int)skip);
            _position += _direction == SequenceDirection.Forward ? step : -step;
            return frame.Read(_cameraId);
        }

        /// <summary>
        /// The parts of the camera's sequences within the span, in ascending order; a sequence over
        /// midnight gives a part to each day.
        /// </summary>
        public List<CameraSequence> GetSequences(Guid cameraId, DateTime timeFrom, DateTime timeTo)
        {
            List<CameraSequence> sequences = _archives.SelectMany(archive => archive.GetSequences(cameraId))
                .Where(sequence => sequence.RecordEnd >= timeFrom && sequence.RecordStart <= timeTo)
                .OrderBy(sequence => sequence.RecordStart).ToList();
            foreach (CameraSequence sequence in sequences)
            {
                sequence.RecordStart = sequence.RecordStart < timeFrom ? timeFrom : sequence.RecordStart;
                sequence.RecordEnd = sequence.RecordEnd > timeTo ? timeTo : sequence.RecordEnd;
            }
            return sequences;
        }

        public void Close()
        {
            _archives.ForEach(archive => archive.Dispose());
            _frames = new List<DiskArchive.FrameLocation>();
        }

        /// <summary>
        /// Local files need no connection kept alive.
        /// </summary>
        public void Ping()
        {
        }
    }
}
