/*
 * Defines server properties as key/value pairs and reads the settings store's camera, camera group
 * and property tables into lists. The constructor opens a read-only connection that stays open
 * until Dispose. Each public query goes through the shared Select helper, which maps every row
 * with a delegate. The queries have no ORDER BY, so rows arrive in whatever order the database
 * returns them.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Mivolor.VMS.Data
{
    /// <summary>
    /// A setting of the server, by key.
    /// </summary>
    public class ServerProperty
    {
        public const string DBVersionKey = "DBVersion";

        public string Key { get; set; }

        public string Value { get; set; }

        public static ServerProperty Search(List<ServerProperty> properties, string key)
        {
            // Returns the first property with that exact, case-sensitive key, or null when none
            // matches.
            return properties.Find(property => property.Key == key);
        }
    }

    /// <summary>
    /// Reads the settings store, a single-file database with the tables CameraGroups (ID, Name,
    /// GroupID), Cameras (ID, Name, GroupID, Disabled, ReceiveAudio) and ServerProperties (Key,
    /// Value).
    /// </summary>
    public class SettingsProvider : IDisposable
    {
        private readonly SqliteConnection _connection;

        public SettingsProvider(string path)
        {
            _connection = new SqliteConnection("Data Source=" + path + ";Read Only=True");
            _connection.Open();
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        public List<Camera> SelectCameras()
        {
            // IDs and group IDs are stored as text and read with Guid.Parse, which throws on
            // malformed text, so one bad row fails the whole call. Disabled and ReceiveAudio are
            // read as booleans from integer columns.
            return Select("SELECT ID, Name, GroupID, Disabled, ReceiveAudio FROM Cameras", reader => new Camera
            {
                ID = Guid.Parse(reader.GetString(0)),
                Name = reader.GetString(1),
                GroupID = Guid.Parse(reader.GetString(2)),
                Disabled = reader.GetBoolean(3),
                ReceiveAudio = reader.GetBoolean(4)
            });
        }

        public List<CameraGroup> SelectCameraGroups()
        {
            return Select("SELECT ID, Name, GroupID FROM CameraGroups", reader => new CameraGroup
            {
                ID = Guid.Parse(reader.GetString(0)),
                Name = reader.GetString(1),
                GroupID = Guid.Parse(reader.GetString(2))
            });
        }

        public List<ServerProperty> SelectServerProperties()
        {
            return Select("SELECT Key, Value FROM ServerProperties", reader => new ServerProperty { Key = reader.GetString(0), Value = reader.GetString(1) });
        }

        private List<T> Select<T>(string sql, Func<SqliteDataReader, T> read)
        {
            var result = new List<T>();
            // The command and reader are disposed before returning, and the rows are copied into a
            // list, so callers can use the result after the provider is disposed.
            using (var command = new SqliteCommand(sql, _connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(read(reader));
                }
            }
            return result;
        }
    }
}
