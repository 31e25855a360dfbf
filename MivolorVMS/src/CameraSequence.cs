using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS
{
    /// <summary>
    /// Why a sequence was recorded.
    /// </summary>
    public enum RecordReason
    {
        Continuous,
        Motion,
        Alarm
    }

    public static class RecordReasonExtension
    {
        public static string ToShortUserString(this RecordReason reason)
        {
            return "(" + Web.App_GlobalResources.Resources.ResourceManager.GetString("RecordReason_" + reason) + ")";
        }
    }

    /// <summary>
    /// The span of time that a camera's recordings cover.
    /// </summary>
    [Serializable]
    public class CameraPeriod : ICloneable
    {
        public Guid CameraID { get; set; }

        public DateTime RecordStart { get; set; }

        public DateTime RecordEnd { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The camera's period, or null.
        /// </summary>
        public static CameraPeriod Search(List<CameraPeriod> periods, Guid cameraId)
        {
            return periods.FirstOrDefault(period => period.CameraID == cameraId);
        }
    }

    /// <summary>
    /// One uninterrupted recording of a camera.
    /// </summary>
    [Serializable]
    public class CameraSequence : CameraPeriod
    {
        public RecordReason Reason { get; set; }

        /// <summary>
        /// The sequence that starts first, or null for none.
        /// </summary>
        public static CameraSequence GetFirst(List<CameraSequence> sequences)
        {
            return sequences.OrderBy(sequence => sequence.RecordStart).FirstOrDefault();
        }

        /// <summary>
        /// The sequence that ends last, or null for none.
        /// </summary>
        public static CameraSequence GetLast(List<CameraSequence> sequences)
        {
            return sequences.OrderBy(sequence => sequence.RecordEnd).LastOrDefault();
        }
    }

    /// <summary>
    /// A camera's sequences in a span of time, in ascending order.
    /// </summary>
    public class CameraSequenceInfo
    {
        public Guid CameraID { get; private set; }

        public List<CameraSequence> Sequences { get; private set; }

        public CameraSequenceInfo(Guid cameraId, List<CameraSequence> sequences)
        {
            CameraID = cameraId;
            Sequences = sequences;
        }
    }
}
