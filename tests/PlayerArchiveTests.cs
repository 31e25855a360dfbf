/*
 * Tests the player's archive code on disks written by ArchiveWriter into temporary folders.
 * TestDisk gives each test its own folder and writer. Open makes that disk the only server
 * connection, and Dispose drops the connections and deletes the folder. ArchiveReader works
 * through asynchronous commands. A state callback records whether an init has begun and which
 * times were shown while playing, and polling helpers wait for a state that meets a condition. The
 * tests change the static connection list and the current user profile, so they run in one
 * collection without parallelism.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Mivolor.VMS.Archive;
using Mivolor.VMS.JalraVik;
using Mivolor.VMS.JalraVik.Archive;
using Mivolor.VMS.Stubs;
using Xunit;

namespace Mivolor.VMS.Tests
{
    /// <summary>
    /// A disk in a temporary folder with an archive written by the stand-in recorder.
    /// </summary>
    public sealed class TestDisk : IDisposable
    {
        /// <summary>
        /// A fixed day makes every expected time in the assertions exact, since all sequences are
        /// written relative to it.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2026, 3, 10);

        /// <summary>
        /// Each instance gets a fresh folder name: the Guid in "N" form is 32 hex digits without
        /// hyphens, so tests never share a disk.
        /// </summary>
        public string Name { get; } = Path.Combine(Path.GetTempPath(), "disk" + Guid.NewGuid().ToString("N"));

        public ArchiveWriter Writer { get; }

        public TestDisk()
        {
            Writer = new ArchiveWriter(Name);
        }

        /// <summary>
        /// Opens the disk as the player does and makes it the only connection.
        /// </summary>
        internal ServerConnection Open()
        {
            var connection = new ServerConnection(new List<string> { Name });
            // SetConnections replaces the shared list, so readers created afterwards see only this
            // disk.
            ServerConnectionManager.SetConnections(new List<ServerConnection> { connection });
            return connection;
        }

        public void Dispose()
        {
            ServerConnectionManager.DisposeConnections();
            Directory.Delete(Name, true);
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other tests. It is
    /// needed because ServerConnectionManager and UserProfileManager.CurrentProfile are shared
    /// static state that these tests change.
    /// </summary>
    [CollectionDefinition("player", DisableParallelization = true)]
    public class PlayerCollection
    {
    }

    /// <summary>
    /// Opening archives and reading them through ServerConnection and ArchiveReader.
    /// </summary>
    [Collection("player")]
    public class PlayerArchiveTests
    {
        private static readonly Guid Gate = new Guid("6a1d3c2b-0001-4e5f-8a9b-000000000001");
        /// <summary>
        /// Unnamed is recorded but never written to the settings. The first test expects it listed
        /// as "Camera #1".
        /// </summary>
        private static readonly Guid Unnamed = new Guid("6a1d3c2b-0002-4e5f-8a9b-000000000002");
        private static readonly TimeSpan Second = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Gate: the old format at 10:00 and over midnight, the new one the next morning;
        /// another camera that the settings do not name in the new format.
        /// </summary>
        private static TestDisk WriteTwoDays()
        {
            var disk = new TestDisk();
            var group = new CameraGroup { ID = Guid.NewGuid(), Name = "Outdoor" };
            // Only Gate and its group go into the settings store.
            disk.Writer.WriteSettings(new[] { new Camera { ID = Gate, Name = "Gate", GroupID = group.ID } }, new[] { group });
            disk.Writer.WriteSequence(Gate, "Gate", TestDisk.Day.AddHours(10), 5, Second, RecordReason.Motion, true, false);
            // Five frames one second apart from 23:59:58 give 23:59:58, 23:59:59, 00:00:00,
            // 00:00:01 and 00:00:02, so this sequence crosses into the next day. The midnight
            // tests rely on this.
            disk.Writer.WriteSequence(Gate, "Gate", TestDisk.Day.AddDays(1).AddSeconds(-2), 5, Second, RecordReason.Continuous, true, false);
            disk.Writer.WriteSequence(Gate, "Gate", TestDisk.Day.AddDays(1).AddHours(9), 5, Second, RecordReason.Alarm, false, false);
            disk.Writer.WriteSequence(Unnamed, "Unnamed", TestDisk.Day.AddDays(1).AddHours(9), 3, Second, RecordReason.Motion, false, false);
            return disk;
        }

        /// <summary>
        /// Whether the reader has begun an init since the flag was cleared.
        /// </summary>
        private volatile bool _initializing;

        /// <summary>
        /// The times the readers have shown while playing.
        /// </summary>
        private readonly ConcurrentQueue<DateTime> _played = new ConcurrentQueue<DateTime>();

        private ArchiveReader Reader()
        {
            ArchiveReader reader = null;
            // The callback reads reader, so the variable is declared first and assigned
            // afterwards. The |= keeps _initializing true once any Initializing state has been
            // seen, until InitAt clears it again. Only states that are playing add their time to
            // _played.
            reader = new ArchiveReader(DateTime.Now, () =>
            {
                ArchiveReaderState state = reader.GetStateShallowCopy();
                _initializing |= state.Type == ArchiveReaderStateType.Initializing;
                if (state.Type.IsPlaying())
                {
                    _played.Enqueue(state.CurrentTime);
                }
            });
            return reader;
        }

        private List<DateTime> PlayUntil(ArchiveReader reader, SequenceDirection direction, Func<ArchiveReaderState, bool> done)
        {
            DateTime item;
            // Empties the queue first, so the returned list holds only the times shown during this
            // run.
            while (_played.TryDequeue(out item))
            {
            }

            reader.Play(direction);
            WaitFor(reader, done);
            reader.Pause();
            // Distinct removes repeated reports of the same current time, so each shown frame
            // counts once.
            return _played.Distinct().ToList();
        }

        private static ArchiveReaderState WaitFor(ArchiveReader reader, Func<ArchiveReaderState, bool> condition)
        {
            // Polls every 20 ms up to 500 times, about ten seconds in all. It returns the first
            // state copy that matches. On a timeout, the message gives the last state type and
            // time.
            for (int i = 0; i < 500; i++)
            {
                ArchiveReaderState state = reader.GetStateShallowCopy();
                if (condition(state))
                {
                    return state;
                }
                Thread.Sleep(20);
            }
            throw new TimeoutException(reader.GetStateShallowCopy().Type + " at " + reader.GetStateShallowCopy().CurrentTime);
        }

        private ArchiveReaderState InitAt(ArchiveReader reader, DateTime time, SequenceDirection direction)
        {
            // Cleared before Init so the callback can set it only for this init. Without this, a
            // Paused state left from an earlier init would satisfy the second wait at once.
            _initializing = false;
            reader.Init(new List<Guid> { Gate }, time, null, direction, ArchiveRecompression.None, false);
            // Only a state copied after the init began can be its outcome.
            WaitFor(reader, state => _initializing);
            return WaitFor(reader, state => state.Type.In(ArchiveReaderStateType.Paused, ArchiveReaderStateType.NothingToShow));
        }

        /// <summary>
        /// Runs the command and waits until the reader has moved on or found nothing to play.
        /// </summary>
        private static ArchiveReaderState Step(ArchiveReader reader, Action command)
        {
            // The wait needs a Paused state at a time other than the starting one, or
            // NothingToPlay. A command that leaves the time unchanged therefore ends in a
            // TimeoutException.
            DateTime before = reader.GetStateShallowCopy().CurrentTime;
            command();
            return WaitFor(reader, state => (state.CurrentTime != before && state.Type == ArchiveReaderStateType.Paused) || state.Type == ArchiveReaderStateType.NothingToPlay);
        }

        [Fact]
        public void OpeningADiskGivesItsCamerasAndLimits()
        {
            using (TestDisk disk = WriteTwoDays())
            {
                ServerConnection connection = disk.Open();

                // The named camera comes first with its stored name. The camera missing from the
                // settings gets the generated name "Camera #1".
                Assert.Equal(new[] { "Gate", "Camera #1" }, connection.Configuration.Cameras.Select(camera => camera.Name));
                Assert.Equal("Outdoor", connection.Configuration.CameraGroups.Single().Name);
                CameraPeriod limit = CameraPeriod.Search(connection.GetLimits(), Gate);
                Assert.Equal(TestDisk.Day.AddHours(10), limit.RecordStart);
                // The end of the limits is the last frame of the last Gate sequence: 09:00:00 on
                // the next day plus four steps of one second.
                Assert.Equal(TestDisk.Day.AddDays(1).AddHours(9).AddSeconds(4), limit.RecordEnd);
                // Access to audio is granted even for a camera that the settings do not name and
                // that was recorded without sound.
                Assert.True(connection.CanAccessCamera(Unnamed, AccessPermissions.CanViewAudio));
            }
        }

        [Fact]
        public void ReaderShowsTheFrameAndTheDaysSequences()
        {
            using (TestDisk disk = WriteTwoDays())
            using (ArchiveReader reader = Reader())
            {
                disk.Open();

                // An init at 10:00:02 lands exactly on the frame written at that time. Its frame
                // data decodes to a 320×240 picture.
                ArchiveReaderState state = InitAt(reader, TestDisk.Day.AddHours(10).AddSeconds(2), SequenceDirection.Forward);

                Assert.Equal(TestDisk.Day.AddHours(10).AddSeconds(2), state.CurrentTime);
                using (var picture = new Bitmap(new MemoryStream(((VideoFrame)state.CameraStates.Single().Frame).Data)))
                {
                    Assert.Equal(new Size(320, 240), picture.Size);
                }
                List<CameraSequence> sequences = state.SequenceInfos.Single().Sequences;
                // Only the day's sequences are listed: 10:00, and 23:59:58, which starts on that
                // day although it runs past midnight. The next morning's sequence is not in the
                // list.
                Assert.Equal(new[] { TestDisk.Day.AddHours(10), TestDisk.Day.AddDays(1).AddSeconds(-2) }, sequences.Select(s => s.RecordStart));
                Assert.Equal(RecordReason.Motion, sequences[0].Reason);
            }
        }

        [Fact]
        public void PlayingGivesTheFramesInOrderInEitherDirection()
        {
            using (TestDisk disk = WriteTwoDays())
            using (ArchiveReader reader = Reader())
            {
                disk.Open();
                // With skipping forbidden, every frame is shown even at speed 4. The flag is reset
                // afterwards because the profile is shared with the other tests.
                UserProfileManager.CurrentProfile.ArchiveDoNotSkipFrames = true;
                reader.SetSpeed(4);
                InitAt(reader, TestDisk.Day.AddHours(10), SequenceDirection.Forward);

                List<DateTime> forward = PlayUntil(reader, SequenceDirection.Forward, state => state.CurrentTime >= TestDisk.Day.AddHours(10).AddSeconds(4));
                List<DateTime> backward = PlayUntil(reader, SequenceDirection.Backward, state => state.CurrentTime <= TestDisk.Day.AddHours(10).AddSeconds(1));
                UserProfileManager.CurrentProfile.ArchiveDoNotSkipFrames = false;

                // Forward from 10:00:00 until at least 10:00:04 shows 0 to 4 seconds. Backward
                // starts from the frame the forward run paused on, so its list begins at 10:00:04
                // and ends at 10:00:01.
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }.Select(s => TestDisk.Day.AddHours(10).AddSeconds(s)), forward);
                Assert.Equal(new[] { 4, 3, 2, 1 }.Select(s => TestDisk.Day.AddHours(10).AddSeconds(s)), backward);
            }
        }

        [Fact]
        public void StepGoesOneFrameEachWay()
        {
            using (TestDisk disk = WriteTwoDays())
            using (ArchiveReader reader = Reader())
            {
                disk.Open();
                InitAt(reader, TestDisk.Day.AddHours(10).AddSeconds(2), SequenceDirection.Forward);

                // From 10:00:02, one frame forward gives :03, then one frame back gives :02 and
                // another gives :01. Each step moves by exactly one recorded frame of one second.
                Assert.Equal(TestDisk.Day.AddHours(10).AddSeconds(3), Step(reader, () => reader.GoToNextFrame(SequenceDirection.Forward)).CurrentTime);
                Assert.Equal(TestDisk.Day.AddHours(10).AddSeconds(2), Step(reader, () => reader.GoToNextFrame(SequenceDirection.Backward)).CurrentTime);
                Assert.Equal(TestDisk.Day.AddHours(10).AddSeconds(1), Step(reader, () => reader.GoToNextFrame(SequenceDirection.Backward)).CurrentTime);
            }
        }

        [Fact]
        public void NextAndPreviousSequenceCrossMidnight()
        {
            using (TestDisk disk = WriteTwoDays())
            using (ArchiveReader reader = Reader())
            {
                disk.Open();
                InitAt(reader, TestDisk.Day.AddHours(10).AddSeconds(4), SequenceDirection.Forward);

                // Trace from 10:00:04, the last frame of the first sequence. Forward goes to
                // 23:59:58, then to 00:00:00, because the midnight-crossing recording counts as a
                // new sequence on the next day. Next comes 09:00. Backward from 09:00 goes to
                // 00:00:02, the last frame of the sequence after midnight, not its start.
                Assert.Equal(TestDisk.Day.AddDays(1).AddSeconds(-2), Step(reader, () => reader.GoToNextSequence(SequenceDirection.Forward)).CurrentTime);
                Assert.Equal(TestDisk.Day.AddDays(1), Step(reader, () => reader.GoToNextSequence(SequenceDirection.Forward)).CurrentTime);
                Assert.Equal(TestDisk.Day.AddDays(1).AddHours(9), Step(reader, () => reader.GoToNextSequence(SequenceDirection.Forward)).CurrentTime);
                Assert.Equal(TestDisk.Day.AddDays(1).AddSeconds(2), Step(reader, () => reader.GoToNextSequence(SequenceDirection.Backward)).CurrentTime);

                InitAt(reader, TestDisk.Day.AddDays(1).AddHours(9).AddSeconds(4), SequenceDirection.Forward);
                // From the last frame of the last sequence there is no next sequence forward, so
                // the reader reports NothingToPlay.
                Assert.Equal(ArchiveReaderStateType.NothingToPlay, Step(reader, () => reader.GoToNextSequence(SequenceDirection.Forward)).Type);
            }
        }

        [Fact]
        public void HigherSpeedSkipsFramesUnlessTheProfileForbids()
        {
            using (var disk = new TestDisk())
            using (ArchiveReader reader = Reader())
            {
                // Long enough for five frames even when a busy machine makes the reader skip up to the highest speed.
                disk.Writer.WriteSequence(Gate, "Gate", TestDisk.Day.AddHours(10), 300, TimeSpan.FromMilliseconds(100), RecordReason.Motion, false, false);
                disk.Open();
                // The same disk and reader are used first with skipping allowed and then with it
                // forbidden. Each pass starts a fresh init at 10:00.
                foreach (bool doNotSkip in new[] { false, true })
                {
                    UserProfileManager.CurrentProfile.ArchiveDoNotSkipFrames = doNotSkip;
                    reader.SetSpeed(4);
                    InitAt(reader, TestDisk.Day.AddHours(10), SequenceDirection.Forward);
                    List<DateTime> times = PlayUntil(reader, SequenceDirection.Forward, state => _played.Distinct().Count() >= 5);

                    // The first step leads from the frame shown at init to the one read ahead. At 4x at
                    // least three frames of four are skipped, more when showing them falls behind.
                    double[] steps = times.Zip(times.Skip(1), (a, b) => (b - a).TotalMilliseconds).Skip(1).ToArray();
                    Assert.NotEmpty(steps);
                    // With skipping forbidden, each step must be one frame, 100 ms. Otherwise each
                    // step must be a whole multiple of four frames: 400 or 800 ms passes, while
                    // 100 or 500 ms fails.
                    Assert.All(steps, step => Assert.True(doNotSkip ? step == 100 : step >= 400 && step % 400 == 0, step + " ms"));
                }
                UserProfileManager.CurrentProfile.ArchiveDoNotSkipFrames = false;
            }
        }

        [Fact]
        public void NothingRecordedGivesNothingToShow()
        {
            using (TestDisk disk = WriteTwoDays())
            using (ArchiveReader reader = Reader())
            {
                disk.Open();
                // Five days later nothing was recorded. A backward init there gives NothingToShow
                // even though earlier recordings exist on the disk.
                ArchiveReaderState state = InitAt(reader, TestDisk.Day.AddDays(5), SequenceDirection.Backward);
                Assert.True(state.Type == ArchiveReaderStateType.NothingToShow, "day without recordings: " + state.Type + " " + state.CurrentTime);
            }

            using (var empty = new TestDisk())
            using (ArchiveReader reader = Reader())
            {
                Assert.Empty(empty.Open().Configuration.Cameras);
                // On a disk with no writes there are no cameras. An init for Gate still completes,
                // with NothingToShow.
                Assert.Equal(ArchiveReaderStateType.NothingToShow, InitAt(reader, DateTime.Now, SequenceDirection.Backward).Type);
            }
        }

        [Fact]
        public void OldFormatIsReadUpToItsLastRecordingAndTheNewOneAfter()
        {
            using (var disk = new TestDisk())
            {
                disk.Writer.WriteSequence(Gate, "old", TestDisk.Day.AddHours(10), 10, Second, RecordReason.Motion, true, false);
                // The old format runs from 10:00:00 to 10:00:09 and the new from 10:00:05 to
                // 10:00:14, so the two overlap for five seconds.
                disk.Writer.WriteSequence(Gate, "new", TestDisk.Day.AddHours(10).AddSeconds(5), 10, Second, RecordReason.Motion, false, false);
                ServerConnection connection = disk.Open();

                LocalArchiveReader reader = connection.GetArchiveReader();
                reader.Init(Gate, TestDisk.Day, SequenceDirection.Forward);
                var times = new List<DateTime>();
                // Frames are read until Read gives null, which marks the end of the camera's
                // recordings.
                for (Frame frame = reader.Read(0); frame != null; frame = reader.Read(0))
                {
                    times.Add(frame.Time);
                }
                reader.Close();

                // The reads give every second from 10:00:00 to 10:00:14 exactly once. Nothing from
                // the overlapping seconds is repeated.
                Assert.Equal(Enumerable.Range(0, 15).Select(s => TestDisk.Day.AddHours(10).AddSeconds(s)), times);
                // The limit ends at the new format's last frame.
                Assert.Equal(TestDisk.Day.AddHours(10).AddSeconds(14), CameraPeriod.Search(connection.GetLimits(), Gate).RecordEnd);
            }

            using (var hiveOnly = new TestDisk())
            {
                hiveOnly.Writer.WriteSequence(Gate, "old", TestDisk.Day.AddHours(10), 3, Second, RecordReason.Motion, true, false);
                hiveOnly.Open();
                // With no new-format recording on the disk, the old format is given no end: the
                // static flag holds DateTime.MaxValue after Open.
                Assert.Equal(DateTime.MaxValue, ArchiveFlags.OldFormatEndTime);
            }
        }

        [Fact]
        public void SpeedStaysWithinItsLimits()
        {
            using (ArchiveReader reader = Reader())
            {
                // Speed is held between 0.2 and 64. A request of 100 is cut to 64 and returns
                // true. Asking for 64 again returns false because nothing changes. A request of
                // 0.01 is raised to 0.2 and returns true.
                Assert.True(reader.SetSpeed(100));
                Assert.Equal(64, reader.GetSpeed());
                Assert.False(reader.SetSpeed(64));
                Assert.True(reader.SetSpeed(0.01));
                Assert.Equal(0.2, reader.GetSpeed());
            }
        }
    }
}
