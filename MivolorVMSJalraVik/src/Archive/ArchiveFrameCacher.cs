/*
 * Merges several per-camera archive streams into one playback ordered by time. Each camera has its
 * own reader. The cache holds a look-ahead frame per camera, and each Read moves the earliest
 * frame (forward) or the latest frame (backward) into the set of current frames, then refills that
 * slot from the same reader. Init must run first, because it builds the readers and fills the
 * cache. UpdateCameras swaps cameras while playback runs by starting the affected ones at the
 * current position. _cameraIds and _readers are parallel lists that every add and remove keeps in
 * step.
 */
using Mivolor.Server;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS.JalraVik.Archive
{
    class ArchiveFrameCacher
    {
        #region Constants

        /// <summary>
        /// Tolerance for treating a frame as in step with playback. It is used when a camera is
        /// added and, scaled by speed, when stale current frames are dropped.
        /// </summary>
        const int MAX_FRAME_DIFF_MS = 4000;

        /// <summary>
        /// On the first read, cached frames within this many milliseconds of the start frame are
        /// shown together.
        /// </summary>
        const int MAX_START_FRAME_DIFF_MS = 2000;

        #endregion

        #region Variables

        /// <summary>
        /// Parallel to _readers: _readers[i] reads camera _cameraIds[i]. A reader is null when no
        /// connection serves the camera.
        /// </summary>
        List<Guid> _cameraIds = new List<Guid>();

        List<LocalArchiveReader> _readers = new List<LocalArchiveReader>();

        /// <summary>
        /// Look-ahead frames not yet shown, normally one per camera. The next frame to show is
        /// chosen from this list by time.
        /// </summary>
        List<Frame> _cachedFrames = new List<Frame>();

        /// <summary>
        /// Frame last shown per camera; Read returns the values of this map.
        /// </summary>
        Dictionary<Guid, Frame> _currentFrames = new Dictionary<Guid, Frame>();

        SequenceDirection _direction;

        /// <summary>
        /// Makes the first Read show every camera near the start time, instead of advancing a
        /// single frame.
        /// </summary>
        bool _isFirstRead;

        public bool IsEmpty
        {
            get { return (_cachedFrames.Count == 0); }
        }

        ArchiveRecompression _recompression;

        #endregion

        #region Constructors

        public ArchiveFrameCacher()
        {
        }

        #endregion

        #region Init

        /// <summary>
        /// Resets all state. Close runs after the caches are cleared and before CreateReaders, so
        /// the old readers are closed and _readers is empty when the new ones are appended in step
        /// with _cameraIds.
        /// </summary>
        public void Init(List<Guid> cameraIds, DateTime time, SequenceDirection direction, bool denyAnotherDate, ArchiveRecompression recompression)
        {
            if (cameraIds == null)
            {
                throw new ArgumentNullException();
            }

            _cameraIds = new List<Guid>(cameraIds);
            _direction = direction;
            _cachedFrames.Clear();
            _currentFrames.Clear();
            _isFirstRead = true;
            _recompression = recompression;

            Close();

            CreateReaders();
            InitReaders(time);

            ReadFirstToCache(time, denyAnotherDate);
        }

        void CreateReaders()
        {
            for (int i = 0; i < _cameraIds.Count; ++i)
            {
                ServerConnection connection = ServerConnectionManager.GetConnectionByCameraId(_cameraIds[i]);
                // A null reader is still added so that indexes keep matching _cameraIds.
                LocalArchiveReader ar = (connection == null) ? null : connection.GetArchiveReader();

                _readers.Add(ar);
            }
        }

        void InitReaders(DateTime time)
        {
            for (int i = 0; i < _cameraIds.Count; ++i)
            {
                if (_readers[i] != null)
                {
                    // The overload with recompression is used only when recompression is
                    // requested.
                    if (_recompression == ArchiveRecompression.None)
                    {
                        _readers[i].Init(_cameraIds[i], time, _direction);
                    }
                    else
                    {
                        _readers[i].Init(_cameraIds[i], time, _direction, _recompression);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one frame per camera at reader speed 0. With denyAnotherDate, a frame dated on
        /// another calendar day than the requested time is left out, so that camera adds nothing to
        /// the cache.
        /// </summary>
        void ReadFirstToCache(DateTime time, bool denyAnotherDate)
        {
            for (int i = 0; i < _cameraIds.Count; ++i)
            {
                LocalArchiveReader ar = _readers[i];
                Frame frame = (ar == null) ? null : ar.Read(0);

                if (frame != null)
                {
                    if ((denyAnotherDate) && (frame.Time.Date != time.Date))
                    {
                        continue;
                    }

                    _cachedFrames.Add(frame);
                }
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Keeps the cameras that are in allCameraIds and not in cameraIdsToReinit. It removes
        /// every other existing camera and adds the reinit ones back at the current position.
        /// Example: existing [A,B,C], all [A,B,D], reinit [B,D] keep A, remove B and C, then add B
        /// and D. If no camera has a current frame afterwards while frames are still cached, one
        /// Read at speed 1 is done so the caller gets frames.
        /// </summary>
        public List<Frame> UpdateCameras(List<Guid> allCameraIds, List<Guid> cameraIdsToReinit)
        {
            if ((allCameraIds == null) || (cameraIdsToReinit == null))
            {
                throw new ArgumentNullException();
            }
            if (IsEmpty)
            {
                throw new InvalidOperationException();
            }

            var startPosition = GetCurrentStartTime();
            var noReinitCameraIds = allCameraIds.FindAll(camId => !cameraIdsToReinit.Contains(camId));
            var camIdsToDelete = _cameraIds.FindAll(camId => !noReinitCameraIds.Contains(camId));

            camIdsToDelete.ForEach(camId => RemoveCamera(camId));
            cameraIdsToReinit.ForEach(camId => AddCamera(startPosition, camId));

            var newFrames = _currentFrames.Select(pair => pair.Value).ToList();

            if ((newFrames.Count == 0) && (!IsEmpty))
            {
                return Read(1);
            }
            return newFrames;
        }

        /// <summary>
        /// Current position: the earliest current frame when playing forward, the latest when
        /// playing backward, or DateTime.MinValue when nothing is current.
        /// </summary>
        DateTime GetCurrentStartTime()
        {
            if (_currentFrames.Count == 0)
            {
                return DateTime.MinValue;
            }

            if (_direction == SequenceDirection.Forward)
            {
                return _currentFrames.Min(pair => pair.Value.Time);
            }
            return _currentFrames.Max(pair => pair.Value.Time);
        }

        /// <summary>
        /// Closes the reader and ignores any error, then removes the camera from both parallel
        /// lists, the current map and the cache.
        /// </summary>
        void RemoveCamera(Guid cameraId)
        {
            int index = _cameraIds.IndexOf(cameraId);
            if (index == -1)
            {
                return;
            }

            LocalArchiveReader ar = _readers[index];
            if (ar != null)
            {
                try { ar.Close(); } catch {}
            }

            _cameraIds.RemoveAt(index);
            _readers.RemoveAt(index);
            _currentFrames.Remove(cameraId);

            _cachedFrames.RemoveAll(frame => frame.CameraID == cameraId);
        }

        /// <summary>
        /// The ID and the reader, even a null reader, are appended before any other step so the
        /// parallel lists stay aligned.
        /// </summary>
        void AddCamera(DateTime startTime, Guid cameraId)
        {
            ServerConnection connection = ServerConnectionManager.GetConnectionByCameraId(cameraId);
            LocalArchiveReader ar = (connection == null) ? null : connection.GetArchiveReader();

            _cameraIds.Add(cameraId);
            _readers.Add(ar);
            if (ar == null)
            {
                return;
            }

            if (_recompression == ArchiveRecompression.None)
            {
                ar.Init(cameraId, startTime, _direction);
            }
            else
            {
                ar.Init(cameraId, startTime, _direction, _recompression);
            }

            Frame frame = ar.Read(0);
            if (frame == null)
            {
                return;
            }

            // A first frame within 4000 ms of the position is shown at once, and the frame after
            // it waits in the cache. Otherwise the first frame waits in the cache. Example:
            // position 12:00:00 and frame 12:00:03 give a difference of 3000, so the frame is
            // shown.
            double diff = Math.Abs((startTime - frame.Time).TotalMilliseconds);
            if (diff <= MAX_FRAME_DIFF_MS)
            {
                _currentFrames[cameraId] = frame;

                Frame nextFrame = ar.Read(0);
                if (nextFrame != null)
                {
                    _cachedFrames.Add(nextFrame);
                }
            }
            else
            {
                _cachedFrames.Add(frame);
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Returns the current frame of each camera after one step. When the cache is empty, the
        /// current set is cleared and an empty list is returned.
        /// </summary>
        public List<Frame> Read(double speed)
        {
            int startFrameIndex = GetCacheStartFrameIndex();

            if (startFrameIndex == -1)
            {
                _currentFrames.Clear();
            } 
            else if (_isFirstRead) 
            { 
                _isFirstRead = false;
                DateTime startTime = _cachedFrames[startFrameIndex].Time;
                ReadStartFramesFromCache(startTime, speed);
            }
            else
            {
                // Shows the chosen frame and reads its camera's next frame into the same cache
                // slot. When the reader returns nothing, the slot is removed and the camera stops
                // taking part.
                Frame newStartFrame = _cachedFrames[startFrameIndex];
                Frame startFrame = ReadCameraFrame(newStartFrame.CameraID, speed);
                _currentFrames[newStartFrame.CameraID] = newStartFrame;
                
                if (startFrame == null)
                {
                    _cachedFrames.RemoveAt(startFrameIndex);
                }
                else
                {
                    _cachedFrames[startFrameIndex] = startFrame;
                    ReadNextFramesFromCache(startFrame, speed);
                }
            }

            return _currentFrames.Select(pair => pair.Value).ToList();
        }

        /// <summary>
        /// Comparisons are strict, so on equal times the earlier cache index wins.
        /// </summary>
        int GetCacheStartFrameIndex()
        {
            if (_cachedFrames.Count == 0)
            {
                return -1;
            }

            int startIndex = -1;
            DateTime startTime = DateTime.MinValue;
            bool searchMin = (_direction == SequenceDirection.Forward);
            for (int i = 0; i < _cachedFrames.Count; ++i)
            {
                var f = _cachedFrames[i];
                if ((startIndex == -1) || ((searchMin) && (f.Time < startTime)) || ((!searchMin) && (f.Time > startTime)))
                {
                    startIndex = i;
                    startTime = f.Time;
                }
            }
            return startIndex;
        }

        /// <summary>
        /// The index only advances when a slot is kept, because RemoveAt shifts the next frame into
        /// slot i. Example: start 10:00:00.000 shows a frame at 10:00:01.500 (1500 ms) and leaves
        /// one at 10:00:02.500 (2500 ms) cached.
        /// </summary>
        void ReadStartFramesFromCache(DateTime startTime, double speed)
        {
            for (int i = 0; i < _cachedFrames.Count; )
            {
                Frame frame = _cachedFrames[i];
                double diff = Math.Abs((startTime - frame.Time).TotalMilliseconds);
                if (diff <= MAX_START_FRAME_DIFF_MS)
                {
                    _currentFrames[frame.CameraID] = frame;
                    Frame newFrame = ReadCameraFrame(frame.CameraID, speed);
                    if (newFrame == null)
                    {
                        _cachedFrames.RemoveAt(i);
                    }
                    else
                    {
                        _cachedFrames[i] = newFrame;
                        ++i;
                    }
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// newStartFrame is the frame just read for the leading camera, and FirstOrDefault matching
        /// it by reference skips that camera. Any other camera whose cached frame lies before the
        /// new time in playback order is shown and refilled.
        /// </summary>
        void ReadNextFramesFromCache(Frame newStartFrame, double speed)
        {
            DateTime newStartTime = newStartFrame.Time;
            bool forward = (_direction == SequenceDirection.Forward);
            foreach (Guid cameraId in _cameraIds)
            {
                var cachedFrame = _cachedFrames.FirstOrDefault(frame => frame.CameraID == cameraId);
                if (cachedFrame == newStartFrame)
                {
                    continue;
                }

                if ((cachedFrame != null) && 
                    ((forward && cachedFrame.Time < newStartTime) || (!forward && cachedFrame.Time > newStartTime)))
                {
                    _currentFrames[cachedFrame.CameraID] = cachedFrame;
                    Frame newFrame = ReadCameraFrame(cachedFrame.CameraID, speed);
                    // When the reader returns no frame, the camera's cached entry is dropped, so
                    // it is no longer picked later.
                    if (newFrame == null)
                    {
                        _cachedFrames.Remove(cachedFrame);
                    }
                    else
                    {
                        _cachedFrames.Replace(cachedFrame, newFrame);
                    }
                }
                else if (_currentFrames.ContainsKey(cameraId))
                {
                    Frame latestFrame = _currentFrames[cameraId];
                    double diff = Math.Abs((newStartTime - latestFrame.Time).TotalMilliseconds);
                    if (diff > MAX_FRAME_DIFF_MS * Math.Max(1, speed))
                    {
                        _currentFrames.Remove(cameraId);
                    }
                }
            }
        }

        /// <summary>
        /// ElementAtOrDefault gives null for an unknown camera, because IndexOf returns -1.
        /// </summary>
        Frame ReadCameraFrame(Guid cameraId, double speed)
        {
            int arIx = _cameraIds.IndexOf(cameraId);
            var ar = _readers.ElementAtOrDefault(arIx);

            if (ar != null)
            {
                // The reader gets speed minus one, so playback speed 1 reads at 0 and speed 4
                // reads at 3.
                speed = speed - 1;
                return ar.Read(speed);
            }
            return null;
        }

        #endregion

        #region Sequences

        /// <summary>
        /// Only cameras with a reader and at least one sequence in the range appear in the result.
        /// </summary>
        public List<CameraSequenceInfo> GetSequences(DateTime timeFrom, DateTime timeTo)
        {
            List<CameraSequenceInfo> result = new List<CameraSequenceInfo>();

            for (int i = 0; i < _cameraIds.Count; ++i)
            {
                LocalArchiveReader ar = _readers[i];
                if (ar != null)
                {
                    List<CameraSequence> sequences = ar.GetSequences(_cameraIds[i], timeFrom, timeTo);
                    if (sequences.Count > 0)
                    {
                        result.Add(new CameraSequenceInfo(_cameraIds[i], sequences));
                    }
                }
            }
            return result;
        }

        #endregion

        #region Limits

        /// <summary>
        /// Queries every server connection and skips any connection whose request throws, so one
        /// failing server only removes its own limits.
        /// </summary>
        public List<CameraPeriod> GetLimitsSafe()
        {
            var result = new List<CameraPeriod>();
            var connections = ServerConnectionManager.GetConnections();
            foreach (var connection in connections)
            {
                try
                {
                    result.AddRange(connection.GetLimits());
                }
                catch { }
            }
            return result;
        }

        #endregion

        #region Ping & Close

        public void Ping()
        {
            foreach (LocalArchiveReader ar in _readers)
            {
                if (ar != null)
                {
                    ar.Ping();
                }
            }
        }

        /// <summary>
        /// Close errors are ignored. _cameraIds is left as it is, and Init rebuilds _readers to
        /// match it.
        /// </summary>
        public void Close()
        {
            foreach (LocalArchiveReader ar in _readers)
            {
                if (ar != null)
                {
                    try { ar.Close(); } catch {}
                }
            }
            _readers.Clear();
        }

        #endregion
    }
}
