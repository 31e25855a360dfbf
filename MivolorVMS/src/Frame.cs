using System;
using System.Collections.Generic;

namespace Mivolor.VMS
{
    public enum VideoFrameFormat
    {
        Jpeg
    }

    /// <summary>
    /// A recorded frame of a camera, with the sound recorded along with it.
    /// </summary>
    public class Frame
    {
        public Guid CameraID { get; set; }

        public DateTime Time { get; set; }

        public VideoFrameFormat Format { get; set; }

        /// <summary>
        /// A frame that decodes on its own.
        /// </summary>
        public bool IsEssential { get; set; }

        public List<AudioFrame> AudioFrames { get; } = new List<AudioFrame>();
    }

    public class VideoFrame : Frame
    {
        /// <summary>
        /// The picture in its <see cref="Frame.Format"/>.
        /// </summary>
        public byte[] Data { get; set; }
    }

    public class AudioFrame
    {
        /// <summary>
        /// The sound as a WAV file.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
