using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Threading;

namespace Mivolor.VMS.Multimedia
{
    /// <summary>
    /// Plays the sound of frames one after another on a thread of its own, through the
    /// platform's sound player.
    /// </summary>
    public class AudioPlayerHelper : IDisposable
    {
        /// <summary>
        /// Sound queued beyond this is dropped, so that it keeps up with the pictures.
        /// </summary>
        private const int MAX_QUEUED = 4;

        /// <summary>
        /// Under Mono the sound player never returns when there is no sound device, so without one
        /// (no /dev/snd) nothing is played.
        /// </summary>
        private static readonly bool HasSoundDevice = Environment.OSVersion.Platform != PlatformID.Unix || Directory.Exists("/dev/snd");

        private readonly BlockingCollection<byte[]> _queue = new BlockingCollection<byte[]>();
        private readonly Thread _thread;

        public AudioPlayerHelper()
        {
            _thread = new Thread(Play) { IsBackground = true, Name = "Audio" };
            _thread.Start();
        }

        /// <summary>
        /// Queues the sound; never throws.
        /// </summary>
        public void PlayAsyncSafe(List<AudioFrame> audioFrames)
        {
            try
            {
                foreach (AudioFrame frame in audioFrames)
                {
                    if (HasSoundDevice && _queue.Count < MAX_QUEUED)
                    {
                        _queue.Add(frame.Data);
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
        }

        private void Play()
        {
            foreach (byte[] sound in _queue.GetConsumingEnumerable())
            {
                try
                {
                    using (var player = new SoundPlayer(new MemoryStream(sound)))
                    {
                        player.PlaySync();
                    }
                }
                catch
                {
                }
            }
            _queue.Dispose();
        }
    }

    public static class MultimediaCulture
    {
        /// <summary>
        /// The multimedia part has no texts of its own, so nothing depends on the culture here.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
