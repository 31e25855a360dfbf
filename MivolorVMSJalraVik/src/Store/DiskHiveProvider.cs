using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Mivolor.VMS.Archive
{
    /// <summary>
    /// Reads the disk hive of the old archive format, a single-file database with the tables
    /// Sequences (CameraID, RecordStart, RecordEnd, Reason) and Frames (CameraID, Time, Picture,
    /// Audio); times are ticks.
    /// </summary>
    public class DiskHiveProvider : IDisposable
    {
        private readonly SqliteConnection _connection;

        /// <param name="diskId">The disk that holds the hive.</param>
        /// <param name="path">The hive's file.</param>
        public DiskHiveProvider(Guid diskId, string path)
        {
            _connection = new SqliteConnection("Data Source=" + path + ";Read Only=True");
            _connection.Open();
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        /// <summary>
        /// The span of each camera's recordings.
        /// </summary>
        public List<CameraPeriod> SelectPeriods()
        {
            return Select("SELECT CameraID, MIN(RecordStart), MAX(RecordEnd) FROM Sequences GROUP BY CameraID", null,
                reader => new CameraPeriod { CameraID = Guid.Parse(reader.GetString(0)), RecordStart = new DateTime(reader.GetInt64(1)), RecordEnd = new DateTime(reader.GetInt64(2)) });
        }

        public List<Guid> SelectSequenceCameraIds()
        {
            return Select("SELECT DISTINCT CameraID FROM Sequences", null, reader => Guid.Parse(reader.GetString(0)));
        }

        /// <summary>
        /// The camera's sequences in ascending order.
        /// </summary>
        public List<CameraSequence> SelectSequences(Guid cameraId)
        {
            return Select("SELECT RecordStart, RecordEnd, Reason FROM Sequences WHERE CameraID = @camera ORDER BY RecordStart", cameraId,
                reader => new CameraSequence { CameraID = cameraId, RecordStart = new DateTime(reader.GetInt64(0)), RecordEnd = new DateTime(reader.GetInt64(1)), Reason = (RecordReason)reader.GetInt32(2) });
        }

        /// <summary>
        /// The times of the camera's frames in ascending order.
        /// </summary>
        public List<DateTime> SelectFrameTimes(Guid cameraId)
        {
            return Select("SELECT Time FROM Frames WHERE CameraID = @camera ORDER BY Time", cameraId, reader => new DateTime(reader.GetInt64(0)));
        }

        /// <summary>
        /// The camera's frame at that time with its sound, or null.
        /// </summary>
        public VideoFrame SelectFrame(Guid cameraId, DateTime time)
        {
            using (var command = new SqliteCommand("SELECT Picture, Audio FROM Frames WHERE CameraID = @camera AND Time = @time", _connection))
            {
                command.Parameters.AddWithValue("@camera", cameraId.ToString());
                command.Parameters.AddWithValue("@time", time.Ticks);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }

                    var frame = new VideoFrame { CameraID = cameraId, Time = time, Format = VideoFrameFormat.Jpeg, IsEssential = true, Data = (byte[])reader[0] };
                    if (!reader.IsDBNull(1))
                    {
                        frame.AudioFrames.Add(new AudioFrame { Data = (byte[])reader[1] });
                    }
                    return frame;
                }
            }
        }

        private List<T> Select<T>(string sql, Guid? cameraId, Func<SqliteDataReader, T> read)
        {
            var result = new List<T>();
            using (var command = new SqliteCommand(sql, _connection))
            {
                if (cameraId != null)
                {
                    command.Parameters.AddWithValue("@camera", cameraId.Value.ToString());
                }

                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(read(reader));
                    }
                }
            }
            return result;
        }
    }
}
