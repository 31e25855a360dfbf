/*
 * Defines what an export reads and writes its result. VideoExportParams carries the camera, the
 * period and a factory that yields an IArchiveReader placed at a time; the reader's Read gives
 * frames until it returns null. AviWriter takes JPEG frames held in memory and writes a RIFF AVI
 * with one Motion-JPEG video stream: the header lists, a movi list with one chunk per frame, and
 * an idx1 index that points back into it. Chunk sizes are not known in advance, so BeginChunk
 * writes a zero size and EndChunk goes back and patches it once the content is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Mivolor.VMS.VideoTools
{
    /// <summary>
    /// Reads a camera's frames one after another for an export.
    /// </summary>
    public interface IArchiveReader
    {
        void SetSpeed(double speed);

        /// <summary>
        /// The next frame, or null at the end.
        /// </summary>
        Frame Read();

        void Close();

        void Ping();
    }

    /// <summary>
    /// A reader was used before it was created.
    /// </summary>
    [Serializable]
    public class NotInitializedException : Exception
    {
    }

    /// <summary>
    /// What an export reads: the camera, the period, and how its frames are read.
    /// </summary>
    public class VideoExportParams
    {
        public Guid CameraID { get; set; }

        public DateTime TimeFrom { get; set; }

        public DateTime TimeTo { get; set; }

        public bool UseIntelDecoder { get; set; }

        /// <summary>
        /// Gives a reader placed at the time for the camera.
        /// </summary>
        public Func<Guid, DateTime, IArchiveReader> CreateReader { get; set; }

        public Func<Guid, DateTime, DateTime, List<CameraSequence>> LoadSequences { get; set; }
    }

    /// <summary>
    /// Writes JPEG frames as a Motion-JPEG AVI file at a fixed frame rate.
    /// </summary>
    public static class AviWriter
    {
        /// <summary>
        /// Marks every frame as a key frame in the index, since each JPEG frame stands alone; the
        /// same value is also written into the main header's flags word.
        /// </summary>
        private const int KEY_FRAME_FLAG = 0x10;

        /// <param name="microSecondsPerFrame">How long each frame is shown.</param>
        public static void Write(string fileName, IList<byte[]> jpegFrames, int width, int height, int microSecondsPerFrame)
        {
            // File.Create overwrites any existing file, and the using block closes the stream
            // together with the writer.
            using (var writer = new BinaryWriter(File.Create(fileName), Encoding.ASCII))
            {
                // The largest frame sets the suggested buffer size in both headers.
                int maxFrameSize = 0;
                foreach (byte[] frame in jpegFrames)
                {
                    maxFrameSize = Math.Max(maxFrameSize, frame.Length);
                }

                // Each returned position is where that chunk's type fourcc starts; EndChunk
                // patches the size field 4 bytes before it.
                long riff = BeginChunk(writer, "RIFF", "AVI ");
                long headers = BeginChunk(writer, "LIST", "hdrl");
                writer.Write(Encoding.ASCII.GetBytes("avih"));
                // Size of the main AVI header that follows: 14 four-byte fields.
                writer.Write(56);
                writer.Write(microSecondsPerFrame);
                // The maximum data rate in bytes per second is computed in long to avoid overflow:
                // 50000-byte frames every 40000 µs give 50000 * 1000000 / 40000 = 1250000.
                writer.Write((int)((long)maxFrameSize * 1000000 / Math.Max(1, microSecondsPerFrame)));
                writer.Write(0);
                writer.Write(KEY_FRAME_FLAG);
                writer.Write(jpegFrames.Count);
                writer.Write(0);
                // Stream count: the single video stream.
                writer.Write(1);
                writer.Write(maxFrameSize);
                writer.Write(width);
                writer.Write(height);
                writer.Write(new byte[16]);

                long stream = BeginChunk(writer, "LIST", "strl");
                writer.Write(Encoding.ASCII.GetBytes("strh"));
                writer.Write(56);
                // The stream type and handler fourccs are written as one eight-byte run.
                writer.Write(Encoding.ASCII.GetBytes("vidsMJPG"));
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                // Scale and rate: frames per second is rate / scale, so 40000 and 1000000 give 25.
                writer.Write(microSecondsPerFrame);
                writer.Write(1000000);
                writer.Write(0);
                writer.Write(jpegFrames.Count);
                writer.Write(maxFrameSize);
                // A quality of -1 lets players use their default.
                writer.Write(-1);
                writer.Write(0);
                writer.Write((short)0);
                writer.Write((short)0);
                // Frame rectangle as 16-bit left, top, right and bottom values.
                writer.Write((short)width);
                writer.Write((short)height);

                writer.Write(Encoding.ASCII.GetBytes("strf"));
                // The chunk size, then the bitmap header's own size; both are 40.
                writer.Write(40);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(Encoding.ASCII.GetBytes("MJPG"));
                // Image size given as if the pixels were uncompressed 24-bit.
                writer.Write(width * height * 3);
                writer.Write(new byte[16]);
                EndChunk(writer, stream);
                EndChunk(writer, headers);

                long movie = BeginChunk(writer, "LIST", "movi");
                var offsets = new List<int>();
                foreach (byte[] frame in jpegFrames)
                {
                    // Offset from the movi type fourcc to this frame's chunk header, counting any
                    // pad bytes written before it, as idx1 expects.
                    offsets.Add((int)(writer.BaseStream.Position - movie));
                    writer.Write(Encoding.ASCII.GetBytes("00dc"));
                    writer.Write(frame.Length);
                    writer.Write(frame);
                    // RIFF chunks start on even positions, so an odd-length frame gets one pad
                    // byte that its size field does not count.
                    if (frame.Length % 2 == 1)
                    {
                        writer.Write((byte)0);
                    }
                }
                EndChunk(writer, movie);

                // The index goes inside RIFF but after movi is closed, so the RIFF size patched
                // last includes it.
                writer.Write(Encoding.ASCII.GetBytes("idx1"));
                // Each entry has four 4-byte fields.
                writer.Write(16 * jpegFrames.Count);
                for (int i = 0; i < jpegFrames.Count; i++)
                {
                    writer.Write(Encoding.ASCII.GetBytes("00dc"));
                    writer.Write(KEY_FRAME_FLAG);
                    writer.Write(offsets[i]);
                    writer.Write(jpegFrames[i].Length);
                }
                EndChunk(writer, riff);
            }
        }

        /// <summary>
        /// Writes a list chunk's head with its size to be filled in; returns where its type starts.
        /// </summary>
        private static long BeginChunk(BinaryWriter writer, string id, string type)
        {
            // Size placeholder, patched later by EndChunk.
            writer.Write(Encoding.ASCII.GetBytes(id));
            writer.Write(0);
            long start = writer.BaseStream.Position;
            writer.Write(Encoding.ASCII.GetBytes(type));
            return start;
        }

        private static void EndChunk(BinaryWriter writer, long start)
        {
            long end = writer.BaseStream.Position;
            writer.BaseStream.Position = start - 4;
            // The size counts from the type fourcc to the end. For example, a movi list holding
            // one 5-byte frame gives 4 + 8 + 5 + 1 pad = 18.
            writer.Write((int)(end - start));
            // Returns to the end, so writing continues after the chunk.
            writer.BaseStream.Position = end;
        }
    }
}
