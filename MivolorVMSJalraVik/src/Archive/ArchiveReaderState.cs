using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// What the archive reader shows: its state, time, the frame of each camera, the limits and
    /// the sequences of the day.
    /// </summary>
    internal class ArchiveReaderState
    {
        public DateTime CurrentTime { get; set; }

        public ArchiveReaderStateType Type { get; set; }

        public Exception Exception { get; set; }

        public List<ArchiveReaderCameraState> CameraStates { get; set; } = new List<ArchiveReaderCameraState>();

        public List<CameraPeriod> Limits { get; set; } = new List<CameraPeriod>();

        public List<CameraSequenceInfo> SequenceInfos { get; set; } = new List<CameraSequenceInfo>();

        /// <summary>
        /// A copy with copies of the camera states; the limits and sequences are the same lists,
        /// so that a new list tells of a change.
        /// </summary>
        public ArchiveReaderState GetShallowCopy()
        {
            return new ArchiveReaderState()
            {
                CurrentTime = CurrentTime,
                Type = Type,
                Exception = Exception,
                CameraStates = CameraStates.CloneAllItems(),
                Limits = Limits,
                SequenceInfos = SequenceInfos
            };
        }

        /// <summary>
        /// The earliest time among the frames shown, or the current time when none is.
        /// </summary>
        public DateTime GetMinOrCurrentTime()
        {
            List<Frame> frames = CameraStates.Where(state => state.Frame != null).Select(state => state.Frame).ToList();
            return frames.Count > 0 ? frames.Min(frame => frame.Time) : CurrentTime;
        }

        /// <summary>
        /// Whether the states differ in what the control shows besides the frames.
        /// </summary>
        public static bool AreStateFieldsDiffer(ArchiveReaderState state1, ArchiveReaderState state2)
        {
            return state1.Type != state2.Type ||
                   state1.CurrentTime != state2.CurrentTime ||
                   state1.Exception != state2.Exception ||
                   !ReferenceEquals(state1.Limits, state2.Limits) ||
                   !ReferenceEquals(state1.SequenceInfos, state2.SequenceInfos);
        }
    }
}
