using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Keeps the play speed and works out how long to wait between frames. The adapted speed
    /// tells the readers how many frames to pass over; it grows while showing a frame takes longer
    /// than the wait it should follow, and falls back to the speed when there is time to spare.
    /// </summary>
    internal class ArchiveSpeedHelper
    {
        private double _speed = 1;
        private double _adaptedSpeed = 1;

        public double GetSpeed()
        {
            return _speed;
        }

        /// <summary>
        /// Sets the speed, kept within 0.2x to 64x.
        /// </summary>
        /// <returns>True when the speed changed.</returns>
        public bool SetSpeed(double speed)
        {
            speed = speed.LimitToRange(ArchiveReaderConstants.MinSpeed, ArchiveReaderConstants.MaxSpeed);
            if (speed == _speed)
            {
                return false;
            }

            _speed = speed;
            ResetAdaptedSpeed();
            return true;
        }

        public double GetAdaptedSpeed()
        {
            return _adaptedSpeed;
        }

        public void ResetAdaptedSpeed()
        {
            _adaptedSpeed = _speed;
        }

        /// <summary>
        /// The milliseconds to wait after showing the frames of newTime that followed those of
        /// oldTime. A step that leaves the sequences, such as a jump over a gap, is not waited for.
        /// </summary>
        public int Process(DateTime oldTime, DateTime newTime, double processMs, List<CameraSequenceInfo> sequenceInfos)
        {
            bool inOneSequence = sequenceInfos.Any(info => info.Sequences.Any(sequence =>
                oldTime.BetweenII(sequence.RecordStart, sequence.RecordEnd) && newTime.BetweenII(sequence.RecordStart, sequence.RecordEnd)));
            if (!inOneSequence)
            {
                return 0;
            }

            double waitMs = Math.Abs((newTime - oldTime).TotalMilliseconds) / _speed - processMs;
            if (waitMs < 0 && _speed > 1)
            {
                _adaptedSpeed = Math.Min(_adaptedSpeed * 2, ArchiveReaderConstants.MaxSpeed);
            }
            else if (waitMs > processMs)
            {
                _adaptedSpeed = Math.Max(_adaptedSpeed / 2, _speed);
            }

            return waitMs > 0 ? (int)waitMs : 0;
        }
    }
}
