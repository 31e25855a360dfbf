/*
 * Plays back recorded video from an archive for a set of cameras on one background worker thread.
 * Public methods only drop an action into a one-slot mailbox, where a newer action replaces one
 * not yet taken, and wake the worker through an AutoResetEvent. The worker then runs that action,
 * reads the next frames while playing, or idles. Each change is written into a shared
 * ArchiveReaderState and announced through the state-change handler; callers read it back with
 * GetStateShallowCopy. Frames, sequences and limits come from an ArchiveFrameCacher, which
 * ReadFirstFramesAsync must position before any read, and ArchiveSpeedHelper paces playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Drawing;

namespace Mivolor.VMS.JalraVik.Archive
{
    internal class ArchiveReader : IDisposable
    {
        /// <summary>
        /// How long the idle worker waits for an action before pinging the cache. It is also the
        /// pause after an exception before the loop resumes.
        /// </summary>
        private const int ACTION_WAIT_TIME_MS = 10000;
        private const int LIMITS_RELOAD_TIME_SEC = 30;
        private Thread _thread;
        private object _syncRoot = new object();
        /// <summary>
        /// Single pending action: element 0 is the ArchiveReaderActionType and the rest are its
        /// arguments in call order. It is null when nothing is queued.
        /// </summary>
        private object[] _action;
        private AutoResetEvent _actionAdded;
        private DateTime _lastLimitsLoadAsync;
        /// <summary>
        /// Direction the cache is currently positioned in. It is null when no frames could be
        /// opened, which forces the next play or step to re-initialise the cache.
        /// </summary>
        private SequenceDirection? _directionAsync;
        private ArchiveStateChangeHandler _stateChangeHandler;
        private ArchiveReaderState _stateAsync;
        private ArchiveSpeedHelper _speedHelper = new ArchiveSpeedHelper();
        private ArchiveFrameCacher _cachedReader;
        private bool _isDisposed;
        private ArchiveRecompression _recompression;
        /// <summary>
        /// Milliseconds the previous playback wait overslept, subtracted from the next wait so
        /// pacing does not drift.
        /// </summary>
        private double _nextFrameWaitDiff;

        public ArchiveReader(DateTime currentTime, ArchiveStateChangeHandler stateChangeHandler)
        {
            if (stateChangeHandler == null)
                throw new ArgumentNullException();
            _stateChangeHandler = stateChangeHandler;
            _stateAsync = new ArchiveReaderState()
            {
                CurrentTime = currentTime,
                Type = ArchiveReaderStateType.Paused
            };
            _actionAdded = new AutoResetEvent(false);
            _cachedReader = new ArchiveFrameCacher();
        }

        /// <summary>
        /// The worker is aborted, so its finally block runs StopAsync and closes the cache. Once
        /// _isDisposed is set, later public calls queue nothing, and the no-op handler keeps late
        /// notifications from reaching the caller.
        /// </summary>
        public void Dispose()
        {
            if (_thread != null)
            {
                _thread.Abort();
                _thread = null;
            }
            if (_actionAdded != null)
            {
                _actionAdded.Close();
                _actionAdded = null;
            }
            _action = null;
            _isDisposed = true;
            _stateChangeHandler = () => { };
        }

        /// <summary>
        /// The argument order here must match the indexes ProcessAction casts from: 1 cameras, 2
        /// time, 3 roi, 4 direction, 5 recompression, 6 autoPlay.
        /// </summary>
        public void Init(List<Guid> cameraIds, DateTime time, ArchiveCameraRoi cameraRoi, SequenceDirection direction, ArchiveRecompression recompression, bool autoPlay)
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.Init, cameraIds.GetUniqueNotEmpty(), time, cameraRoi, direction, recompression, autoPlay);
        }

        public void Update(List<Guid> allCameraIds, List<Guid> cameraIdsToReinit)
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.Update, allCameraIds.GetUniqueNotEmpty(), cameraIdsToReinit.GetUniqueNotEmpty());
        }

        public void Play(SequenceDirection direction)
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.Play, direction);
        }

        public void GoToNextFrame(SequenceDirection direction)
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.GoToNextFrame, direction);
        }

        public void GoToNextSequence(SequenceDirection direction)
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.GoToNextSequence, direction);
        }

        public void Pause()
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.Pause);
        }

        public void UpdateLimitsIfNeed()
        {
            PrepareThreadAndPushAction(ArchiveReaderActionType.UpdateLimits);
        }

        /// <summary>
        /// Only the shallow copy is returned, while the worker keeps writing to the live state
        /// object.
        /// </summary>
        public ArchiveReaderState GetStateShallowCopy()
        {
            return _stateAsync.GetShallowCopy();
        }

        public double GetSpeed()
        {
            return _speedHelper.GetSpeed();
        }

        public bool SetSpeed(double speed)
        {
            return _speedHelper.SetSpeed(speed);
        }

        public SequenceDirection? GetPlayDirection()
        {
            return _directionAsync;
        }

        /// <summary>
        /// Runs until the thread is aborted. Any other exception is handled by ProcessException and
        /// the loop goes on, so one failed read does not stop the worker. StopAsync in finally
        /// leaves a Paused state with no direction.
        /// </summary>
        private void ThreadFunc()
        {
            try
            {
                while (true)
                {
                    try
                    {
                        PerformOneStep();
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType() == typeof(ThreadAbortException))
                            break;
                        ProcessException(ex);
                    }
                }
            }
            finally
            {
                StopAsync();
            }
        }

        /// <summary>
        /// One pass of the worker loop. A queued action always wins over playback. While playing
        /// there is no idle wait, because ReadFrameAsync does its own timed wait. When idle, the
        /// limits are refreshed (at most every 30 s) and the worker waits up to 10 s for an action,
        /// pinging the cache if none came.
        /// </summary>
        private void PerformOneStep()
        {
            object[] actionWithParams = PopAction();
            if (actionWithParams != null)
            {
                ProcessAction(actionWithParams);
            }
            else if (IsPlaying())
            {
                ReadFrameAsync();
            }
            else
            {
                UpdateLimitsIfNeedAsync(false);
                if (!_actionAdded.WaitOne(ACTION_WAIT_TIME_MS, false))
                    _cachedReader.Ping();
            }
        }

        /// <summary>
        /// The cache is closed and the exception is published as an Error state. The worker then
        /// waits up to 10 s, or until an action arrives, so a repeating failure does not spin.
        /// </summary>
        private void ProcessException(Exception ex)
        {
            _cachedReader.Close();
            SetStateAsync(ArchiveReaderStateType.Error, ex);
            _actionAdded.WaitOne(ACTION_WAIT_TIME_MS, false);
        }

        private void StopAsync()
        {
            _cachedReader.Close();
            _stateAsync = new ArchiveReaderState()
            {
                CurrentTime = _stateAsync.CurrentTime,
                Type = ArchiveReaderStateType.Paused
            };
            _lastLimitsLoadAsync = DateTime.MinValue;
            _directionAsync = null;
        }

        /// <summary>
        /// Unpacks the array built by PrepareThreadAndPushAction by position; the casts assume the
        /// layout the matching public method pushed. With autoPlay, Init starts playback in the
        /// same step rather than through a second queued action.
        /// </summary>
        private void ProcessAction(object[] actionWithParams)
        {
            ArchiveReaderActionType actionType = (ArchiveReaderActionType)actionWithParams[0];
            switch (actionType)
            {
                case ArchiveReaderActionType.Init:
                    List<Guid> iniCamerasIDs = (List<Guid>)actionWithParams[1];
                    DateTime time = (DateTime)actionWithParams[2];
                    ArchiveCameraRoi cameraRoi = (ArchiveCameraRoi)actionWithParams[3];
                    SequenceDirection direction = (SequenceDirection)actionWithParams[4];
                    ArchiveRecompression recompression = (ArchiveRecompression)actionWithParams[5];
                    bool autoPlay = (bool)actionWithParams[6];
                    InitAsync(iniCamerasIDs, time, cameraRoi, direction, recompression);
                    if (autoPlay)
                        PlayAsync(direction);
                    break;
                case ArchiveReaderActionType.Update:
                    List<Guid> allCameraIds = (List<Guid>)actionWithParams[1];
                    List<Guid> cameraIdToReinit = (List<Guid>)actionWithParams[2];
                    UpdateAsync(allCameraIds, cameraIdToReinit);
                    break;
                case ArchiveReaderActionType.Pause:
                    PauseAsync();
                    break;
                case ArchiveReaderActionType.Play:
                    PlayAsync((SequenceDirection)actionWithParams[1]);
                    break;
                case ArchiveReaderActionType.GoToNextFrame:
                    ReadNextFramesAsync((SequenceDirection)actionWithParams[1]);
                    break;
                case ArchiveReaderActionType.GoToNextSequence:
                    NextSequenceAsync((SequenceDirection)actionWithParams[1]);
                    break;
                case ArchiveReaderActionType.UpdateLimits:
                    UpdateLimitsIfNeedAsync(false);
                    break;
            }
        }

        /// <summary>
        /// restartPlay is computed before anything changes. It holds only if playback was running
        /// with the same cameras, no roi, the same direction and the same recompression. The
        /// restart then goes through the public Play, so it is queued and runs on a later pass, and
        /// a newer action can replace it. Limits are reloaded with the handler suppressed because
        /// the SetStateAsync calls that follow notify anyway.
        /// </summary>
        private void InitAsync(List<Guid> cameraIds, DateTime time, ArchiveCameraRoi roi, SequenceDirection direction, ArchiveRecompression recompression)
        {
            List<Guid> oldCameraIds = _stateAsync.CameraStates.Select(state => state.CameraID).ToList();
            bool restartPlay = _directionAsync != null && IsPlaying() && cameraIds.AreItemsEqual(oldCameraIds) && roi == null && direction == _directionAsync && recompression == _recompression;
            _stateAsync.CurrentTime = time;
            _stateAsync.Exception = null;
            _recompression = recompression;
            SetStateAsync(ArchiveReaderStateType.Initializing);
            ConfigureCameraStates(cameraIds);
            _lastLimitsLoadAsync = DateTime.MinValue;
            UpdateLimitsIfNeedAsync(true);
            ReadFirstFramesAsync(time, direction, roi, true);
            if (restartPlay)
                Play(direction);
        }

        /// <summary>
        /// The camera states are replaced only when the id lists differ. An unchanged list keeps
        /// its current frames and rois, and only a replacement fires the handler here.
        /// </summary>
        private void ConfigureCameraStates(List<Guid> newCameraIds)
        {
            List<Guid> oldCameraIds = _stateAsync.CameraStates.Select(state => state.CameraID).ToList();
            bool changed = !newCameraIds.AreItemsEqual(oldCameraIds);
            if (changed)
            {
                _stateAsync.CameraStates = new List<ArchiveReaderCameraState>(newCameraIds.Select(camId => new ArchiveReaderCameraState(camId)));
                _stateChangeHandler();
            }
        }

        private void UpdateLimitsIfNeedAsync(bool suppressHandler)
        {
            // Limits are reloaded at most once every 30 s. Setting MinValue in StopAsync, InitAsync
            // and UpdateAsync forces the next call to reload, as an archive may have been opened
            // since.
            if ((DateTime.Now - _lastLimitsLoadAsync).TotalSeconds > LIMITS_RELOAD_TIME_SEC)
            {
                _stateAsync.Limits = _cachedReader.GetLimitsSafe();
                _lastLimitsLoadAsync = DateTime.Now;
            }
            // Callers that pass true are about to call SetStateAsync, which notifies the handler
            // itself.
            if (!suppressHandler)
                _stateChangeHandler();
        }

        /// <summary>
        /// Positions the cache at time in the requested direction and, if that finds nothing, in
        /// the opposite one. If both are empty, frames are cleared, the direction becomes null and
        /// the state is NothingToShow. Otherwise the first frames are shown and the state is
        /// Paused. The result is true only when the requested direction had data, so PlayAsync
        /// starts playback only then. An inverted fallback just shows the nearest frame on the
        /// other side.
        /// </summary>
        private bool ReadFirstFramesAsync(DateTime time, SequenceDirection direction, ArchiveCameraRoi roi, bool denyAnotherDate)
        {
            SetStateAsync(ArchiveReaderStateType.Loading);
            bool changeDirection = false;
            List<Guid> camerasIDs = _stateAsync.CameraStates.Select(state => state.CameraID).ToList();
            _cachedReader.Init(camerasIDs, time, direction, denyAnotherDate, _recompression);
            if (_cachedReader.IsEmpty)
            {
                direction = direction.Invert();
                changeDirection = true;
                _cachedReader.Init(camerasIDs, time, direction, denyAnotherDate, _recompression);
            }
            if (_cachedReader.IsEmpty)
            {
                _directionAsync = null;
                UpdateFramesAsync(new List<Frame>());
                UpdateSequencesIfOutdated(camerasIDs, time);
                SetStateAsync(ArchiveReaderStateType.NothingToShow);
                return false;
            }
            _directionAsync = direction;
            // The adapted speed is reset so the first read after repositioning does not reuse
            // pacing from the previous position.
            _speedHelper.ResetAdaptedSpeed();
            List<Frame> framesBefore = _cachedReader.Read(GetAdaptedSpeedIfCanSkip());
            DateTime firstFramesTime = GetFramesTime(framesBefore);
            UpdateFramesAsync(framesBefore, roi);
            UpdateSequencesIfOutdated(camerasIDs, firstFramesTime);
            SetStateAsync(ArchiveReaderStateType.Paused);
            return !changeDirection;
        }

        /// <summary>
        /// Caps the adapted speed at 1 when the user profile forbids skipping frames. For example,
        /// 4 becomes 1 and 0.5 stays 0.5; without the setting, 4 is passed on unchanged.
        /// </summary>
        private double GetAdaptedSpeedIfCanSkip()
        {
            bool doNotSkipFrames = UserProfileManager.CurrentProfile.ArchiveDoNotSkipFrames;
            if (!doNotSkipFrames)
                return _speedHelper.GetAdaptedSpeed();
            double adaptedSpeed = _speedHelper.GetAdaptedSpeed();
            return adaptedSpeed > 1 ? 1 : adaptedSpeed;
        }

        /// <summary>
        /// Rebuilds the camera set while keeping the position. If the cache holds nothing, there is
        /// nothing to update, so a full forward initialisation is done at the kept time. Otherwise
        /// only the changed cameras are re-read by the cache.
        /// </summary>
        private void UpdateAsync(List<Guid> allCameraIds, List<Guid> cameraIdsToReinit)
        {
            DateTime time = _stateAsync.GetMinOrCurrentTime();
            SetStateAsync(ArchiveReaderStateType.Initializing);
            ReConfigureCameraStates(allCameraIds, cameraIdsToReinit);
            _lastLimitsLoadAsync = DateTime.MinValue;
            UpdateLimitsIfNeedAsync(true);
            if (_cachedReader.IsEmpty)
            {
                ReadFirstFramesAsync(time, SequenceDirection.Forward, null, true);
                return;
            }
            ReReadFirstFramesAsync(allCameraIds, cameraIdsToReinit, time);
        }

        /// <summary>
        /// Keeps the existing states of cameras that stay and need no reinit, drops all others, and
        /// appends fresh states for every reinit id. Example: states [A,B,C], all [A,B,D], reinit
        /// [B,D] gives noReinit [A] and the result [A, new B, new D]. The reinit cameras move to
        /// the end.
        /// </summary>
        private void ReConfigureCameraStates(List<Guid> allCameraIds, List<Guid> cameraIdsToReinit)
        {
            List<Guid> noReinitCameraIds = allCameraIds.FindAll(camId => !cameraIdsToReinit.Contains(camId));
            _stateAsync.CameraStates.RemoveAll(state => !noReinitCameraIds.Contains(state.CameraID));
            _stateAsync.CameraStates.AddRange(cameraIdsToReinit.Select(camId => new ArchiveReaderCameraState(camId)));
        }

        private void ReReadFirstFramesAsync(List<Guid> allCameraIds, List<Guid> cameraIdsToReinit, DateTime time)
        {
            List<Frame> framesBefore = _cachedReader.UpdateCameras(allCameraIds, cameraIdsToReinit);
            DateTime firstFramesTime = GetFramesTime(framesBefore);
            UpdateFramesAsync(framesBefore);
            // When the cache returned no frames, firstFramesTime is MinValue, so the sequences are
            // loaded for the kept time instead.
            UpdateSequencesIfOutdated(allCameraIds, framesBefore.Count > 0 ? firstFramesTime : time);
            SetStateAsync(ArchiveReaderStateType.Paused);
        }

        /// <summary>
        /// Already positioned with data in the same direction, playback just switches state.
        /// Otherwise the cache is re-opened at the current time with another day allowed. If only
        /// the opposite direction had data, the state stays Paused.
        /// </summary>
        private void PlayAsync(SequenceDirection direction)
        {
            if (((_directionAsync == direction) && _directionAsync != null && !_cachedReader.IsEmpty) ||
                ReadFirstFramesAsync(_stateAsync.CurrentTime, direction, null, false))
            {
                if (direction == SequenceDirection.Forward)
                    SetStateAsync(ArchiveReaderStateType.PlayingForward);
                else
                    SetStateAsync(ArchiveReaderStateType.PlayingBackward);
            }
        }

        private void PauseAsync()
        {
            SetStateAsync(ArchiveReaderStateType.Paused);
        }

        /// <summary>
        /// Every camera state is overwritten: a camera with no frame in newFrames gets null. The
        /// roi is kept only for the roi camera and only if it received a frame. Later calls pass no
        /// roi, so it is cleared on the next update. CurrentTime moves only when at least one frame
        /// arrived.
        /// </summary>
        private void UpdateFramesAsync(List<Frame> newFrames, ArchiveCameraRoi roi = null)
        {
            foreach (var cameraState in _stateAsync.CameraStates)
            {
                Frame frame = newFrames.FirstOrDefault(f => f.CameraID == cameraState.CameraID);
                bool updateRoi = roi != null && frame != null && cameraState.CameraID == roi.CameraID;
                cameraState.Frame = frame;
                cameraState.Roi = updateRoi ? roi.Roi : RectangleF.Empty;
            }
            if (newFrames.Count > 0)
                _stateAsync.CurrentTime = GetFramesTime(newFrames);
            _stateChangeHandler();
        }

        /// <summary>
        /// A step in a new direction, or with no direction, re-opens the cache 10 ms past the
        /// current time in that direction. For example, 12:00:00.000 stepping back starts at
        /// 11:59:59.990. A step in the current direction reads one batch and stops any playback.
        /// </summary>
        private void ReadNextFramesAsync(SequenceDirection direction)
        {
            if (direction != _directionAsync || _directionAsync == null)
            {
                DateTime time = _stateAsync.CurrentTime.AddMilliseconds(direction == SequenceDirection.Forward ? 10 : -10);
                ReadFirstFramesAsync(time, direction, null, false);
            }
            else
            {
                ReadFrameAsync();
                if (IsPlaying())
                    PauseAsync();
            }
        }

        /// <summary>
        /// restartPlay is captured before the state turns Loading, because Loading would make
        /// IsPlaying false. The restart is queued through the public Play.
        /// </summary>
        private void NextSequenceAsync(SequenceDirection direction)
        {
            bool restartPlay = _directionAsync != null && IsPlaying() && direction == _directionAsync;
            SetStateAsync(ArchiveReaderStateType.Loading);
            DateTime nextSequenceTime = direction == SequenceDirection.Forward ? GetNextSequenceTimeForward(_stateAsync.CurrentTime) : GetNextSequenceTimeBackward(_stateAsync.CurrentTime);
            if (nextSequenceTime != DateTime.MinValue)
                ReadFirstFramesAsync(nextSequenceTime, direction, null, false);
            else
                SetStateAsync(ArchiveReaderStateType.NothingToPlay);
            if (restartPlay)
                Play(direction);
        }

        /// <summary>
        /// Reads one batch and then sleeps for the pace ArchiveSpeedHelper computes, minus the time
        /// spent processing and any oversleep carried from the last wait. Example: a 40 ms wait
        /// that actually took 47 ms stores 7; the next 40 ms wait becomes 33 ms. The sleep waits on
        /// _actionAdded, so a new action cuts it short, and an early wake gives a negative
        /// difference that is not kept.
        /// </summary>
        private void ReadFrameAsync()
        {
            if (_cachedReader.IsEmpty)
            {
                PauseAsync();
                return;
            }
            DateTime timeT1 = DateTime.Now;
            List<Frame> newFrames = _cachedReader.Read(GetAdaptedSpeedIfCanSkip());
            DateTime newFramesTime = GetFramesTime(newFrames);
            DateTime oldTime = _stateAsync.CurrentTime;
            // This must run before UpdateFramesAsync changes CurrentTime, because the date
            // comparison needs the old time.
            UpdateSequencesIfDateChanged(newFramesTime);
            UpdateFramesAsync(newFrames);
            double singleFrameProcessTime = (DateTime.Now - timeT1).TotalMilliseconds;
            int waitTime = _speedHelper.Process(oldTime, newFramesTime, singleFrameProcessTime, _stateAsync.SequenceInfos);
            waitTime -= (int)_nextFrameWaitDiff;
            _nextFrameWaitDiff = 0;
            if (waitTime > 0)
            {
                DateTime waitTimeT1 = DateTime.Now;
                _actionAdded.WaitOne(waitTime, false);
                double actualSleepTime = (DateTime.Now - waitTimeT1).TotalMilliseconds;
                double diff = actualSleepTime - waitTime;
                if (diff > 0)
                    _nextFrameWaitDiff = diff;
            }
        }

        /// <summary>
        /// Forward uses the latest frame time of the batch; backward or no direction uses the
        /// earliest. An empty list gives MinValue. Each frame is read as a VideoFrame.
        /// </summary>
        private DateTime GetFramesTime(List<Frame> frames)
        {
            if (frames.Count == 0)
                return DateTime.MinValue;
            return _directionAsync == SequenceDirection.Forward ? frames.Max(frame => ((VideoFrame)frame).Time) : frames.Min(frame => ((VideoFrame)frame).Time);
        }

        private bool IsPlaying()
        {
            return _stateAsync.Type.IsPlaying();
        }

        /// <summary>
        /// Reloads the current day's sequences once and stops at the first reason found. The
        /// reasons are: no cameras, or a camera count different from the sequence info count. Per
        /// camera at the same index, they are a changed id, a requested date other than the first
        /// sequence's date, no limit or no sequences, an archive start later than the first cached
        /// sequence, or today's last sequence ending before the archive limit.
        /// </summary>
        private void UpdateSequencesIfOutdated(List<Guid> newCameraIds, DateTime time)
        {
            bool camerasLost = newCameraIds.Count == 0;
            bool camerasMismatch = newCameraIds.Count != _stateAsync.SequenceInfos.Count;
            if (camerasLost || camerasMismatch)
            {
                UpdateSequences(time);
                return;
            }
            for (int i = 0; i < newCameraIds.Count; i++)
            {
                Guid newCameraId = newCameraIds[i];
                var oldCameraId = _stateAsync.CameraStates[i].CameraID;
                CameraSequenceInfo sequenceInfo = _stateAsync.SequenceInfos.FirstOrDefault(info => info.CameraID == newCameraId);
                List<CameraSequence> oldSequences = sequenceInfo != null ? sequenceInfo.Sequences : new List<CameraSequence>();
                CameraSequence first = CameraSequence.GetFirst(oldSequences);
                CameraSequence last = CameraSequence.GetLast(oldSequences);
                CameraPeriod limit = CameraPeriod.Search(_stateAsync.Limits, newCameraId);
                var sequenceStart = first != null ? first.RecordStart : DateTime.MinValue;
                var cameraChanged = newCameraId != oldCameraId || time.Date != sequenceStart.Date;
                var noEnding = limit == null || first == null || last == null;
                var makeUpdateOnStart = !noEnding && limit.RecordStart > first.RecordStart;
                var makeUpdateOnEnd = !noEnding && last.RecordEnd.Date == DateTime.Today && limit.RecordEnd > last.RecordEnd;
                if (cameraChanged || makeUpdateOnStart || makeUpdateOnEnd || noEnding)
                {
                    UpdateSequences(time);
                    return;
                }
            }
        }

        private void UpdateSequencesIfDateChanged(DateTime newCurrentTime)
        {
            if (newCurrentTime.Date != _stateAsync.CurrentTime.Date)
                UpdateSequences(newCurrentTime);
        }

        /// <summary>
        /// The range covers the whole calendar day of time, from 00:00:00.000 to 23:59:59.999.
        /// </summary>
        private void UpdateSequences(DateTime time)
        {
            DateTime start = time.Date;
            DateTime end = time.Date.AddDays(1).AddMilliseconds(-1);
            _stateAsync.SequenceInfos = _cachedReader.GetSequences(start, end);
        }

        /// <summary>
        /// Exception is always overwritten, so any non-error state clears a previous error.
        /// </summary>
        private void SetStateAsync(ArchiveReaderStateType stateType, Exception exception = null)
        {
            _stateAsync.Type = stateType;
            _stateAsync.Exception = exception;
            _stateChangeHandler();
        }

        /// <summary>
        /// The thread is started lazily on the first action. The latest action replaces any that
        /// the worker has not taken yet.
        /// </summary>
        private void PrepareThreadAndPushAction(params object[] parameters)
        {
            if (!_isDisposed)
            {
                StartThreadIfNeed();
                lock (_syncRoot)
                {
                    _action = parameters;
                    _actionAdded.Set();
                }
            }
        }

        /// <summary>
        /// Resetting the event under the same lock keeps a signal for an action already taken from
        /// cutting a later wait short.
        /// </summary>
        private object[] PopAction()
        {
            object[] action;
            lock (_syncRoot)
            {
                action = _action;
                _action = null;
                _actionAdded.Reset();
            }
            return action;
        }

        private void StartThreadIfNeed()
        {
            if (_thread == null)
            {
                _thread = new Thread(ThreadFunc);
                _thread.IsBackground = true;
                _thread.Start();
            }
        }

        /// <summary>
        /// Returns the earliest sequence start after currentTime across all cameras of the loaded
        /// day. If there is none but some shown camera has records past the next midnight, it
        /// returns that midnight, so ReadFirstFramesAsync opens the next day.
        /// </summary>
        private DateTime GetNextSequenceTimeForward(DateTime currentTime)
        {
            DateTime time = DateTime.MinValue;
            foreach (var sequenceInfo in _stateAsync.SequenceInfos)
            {
                foreach (var sequence in sequenceInfo.Sequences)
                {
                    if ((sequence.RecordStart > currentTime) && (time == DateTime.MinValue || sequence.RecordStart < time))
                        time = sequence.RecordStart;
                }
            }
            if (time == DateTime.MinValue)
            {
                DateTime nextDayTime = currentTime.Date.AddDays(1);
                foreach (var limit in _stateAsync.Limits)
                {
                    if (limit.RecordEnd > nextDayTime && _stateAsync.CameraStates.Find(cs => cs.CameraID == limit.CameraID) != null)
                    {
                        time = nextDayTime;
                        break;
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// Mirror of the forward search. It returns the latest sequence end before currentTime, or
        /// else 23:59:59.999 of the previous day if some shown camera has records before that
        /// moment.
        /// </summary>
        private DateTime GetNextSequenceTimeBackward(DateTime currentTime)
        {
            DateTime time = DateTime.MinValue;
            foreach (var sequenceInfo in _stateAsync.SequenceInfos)
            {
                foreach (var sequence in sequenceInfo.Sequences)
                {
                    if ((sequence.RecordEnd < currentTime) && (time == DateTime.MinValue || sequence.RecordEnd > time))
                        time = sequence.RecordEnd;
                }
            }
            if (time == DateTime.MinValue)
            {
                DateTime prevDayTime = currentTime.Date.AddMilliseconds(-1);
                foreach (var limit in _stateAsync.Limits)
                {
                    if (limit.RecordStart < prevDayTime && _stateAsync.CameraStates.Find(cs => cs.CameraID == limit.CameraID) != null)
                    {
                        time = prevDayTime;
                        break;
                    }
                }
            }
            return time;
        }
    }

    internal class ArchiveReaderCameraState : ICloneable
    {
        public Guid CameraID;
        public Frame Frame;
        public RectangleF Roi;

        public ArchiveReaderCameraState()
        {
        }

        public ArchiveReaderCameraState(Guid cameraId)
        {
            CameraID = cameraId;
        }

        /// <summary>
        /// The clone refers to the same Frame object. Only CameraID, the reference and the Roi
        /// value are copied.
        /// </summary>
        public object Clone()
        {
            return new ArchiveReaderCameraState()
            {
                CameraID = CameraID,
                Frame = Frame,
                Roi = Roi
            };
        }
    }
}
