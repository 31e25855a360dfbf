/*
 * Holds the process-wide list of ServerConnection objects behind one lock and answers lookups
 * across them. SetConnections and DisposeConnections dispose the current connections before
 * replacing or clearing the list. They then raise StateChanged with a null sender after the lock
 * is released. Readers get copies of the list, or the first connection or object that matches in
 * list order, so callers never hold the live list.
 */
namespace Mivolor.VMS.JalraVik
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    static class ServerConnectionManager
    {
        /// <summary>
        /// Guards every read and write of _connections; the events are raised outside it.
        /// </summary>
        private static object _syncRoot = new object();
        /// <summary>
        /// Replaced as a whole by SetConnections, so it never shares an instance with a caller's
        /// list.
        /// </summary>
        private static List<ServerConnection> _connections = new List<ServerConnection>();

        /// <summary>
        /// Событие, сигнализирующее об изменениях состояния подключений
        /// </summary>
        public static event EventHandler StateChanged;

        public static event ConfigurationChangeHandler ConfigurationChanged;

        private static void OnStateChanged()
        {
            if (ServerConnectionManager.StateChanged != null)
            {
                // The sender is null because the event belongs to the static manager, not to one
                // connection.
                ServerConnectionManager.StateChanged(null, EventArgs.Empty);
            }
        }

        private static void OnConfigurationChanged(ServerConnection sender, ConfigurationChangeEventArgs args)
        {
            if (ServerConnectionManager.ConfigurationChanged != null)
            {
                ServerConnectionManager.ConfigurationChanged(sender, args);
            }
        }

        /// <summary>
        /// Задет параметры подключения
        /// </summary>
        /// <param name="connections">Новые подключения</param>
        public static void SetConnections(List<ServerConnection> connections)
        {
            lock (ServerConnectionManager._syncRoot)
            {
                ServerConnectionManager._connections.ForEach(c => c.Dispose());
                // A copy is stored, so later changes to the caller's list do not reach the
                // manager. The previous connections have already been disposed at this point.
                ServerConnectionManager._connections = new List<ServerConnection>(connections);
            }

            // Raised once, outside the lock, so handlers can call back into the manager without
            // waiting on it and see the new connections.
            ServerConnectionManager.OnStateChanged();
        }

        /// <summary>
        /// Получает список подключений
        /// </summary>
        /// <returns>список подключений</returns>
        public static List<ServerConnection> GetConnections()
        {
            List<ServerConnection> toRet;
            lock (ServerConnectionManager._syncRoot)
            {
                // A snapshot: later SetConnections or DisposeConnections calls do not change the
                // returned list, though they may dispose its elements.
                toRet = new List<ServerConnection>(ServerConnectionManager._connections);
            }
            return toRet;
        }

        /// <summary>
        /// Осовободить ресурсы
        /// </summary>
        public static void DisposeConnections()
        {
            lock (ServerConnectionManager._syncRoot)
            {
                ServerConnectionManager._connections.ForEach(c => c.Dispose());
                // Clear empties the same list instance, whereas SetConnections swaps in a new one.
                ServerConnectionManager._connections.Clear();
            }

            ServerConnectionManager.OnStateChanged();
        }

        /// <summary>
        /// Получает подключение по камере
        /// </summary>
        /// <param name="cameraId">Идентификатор камеры</param>
        /// <returns>Подключение</returns>
        public static ServerConnection GetConnectionByCameraId(Guid cameraId)
        {
            return GetConnectionByObjectId<Camera>(cameraId);
        }

        /// <summary>
        /// Получает подключение по объекту
        /// </summary>
        /// <typeparam name="T">Тип объекта</typeparam>
        /// <param name="objectId">Идентификатор объекта</param>
        /// <returns>Подключение</returns>
        public static ServerConnection GetConnectionByObjectId<T>(Guid objectId) where T : BaseObject
        {
            ServerConnection toRet;
            lock (ServerConnectionManager._syncRoot)
            {
                // Takes the first connection, in list order, whose configuration holds an object
                // of type T with this ID; null when none does.
                toRet = ServerConnectionManager._connections.FirstOrDefault(c => c.Configuration.SearchByObjectId<T>(objectId) != null);
            }
            return toRet;
        }

        /// <summary>
        /// Получает объект
        /// </summary>
        /// <typeparam name="T">Тип объекта</typeparam>
        /// <param name="objectId">Идентификатор объекта</param>
        /// <returns>Объект</returns>
        public static T GetObject<T>(Guid objectId) where T : BaseObject
        {
            lock (ServerConnectionManager._syncRoot)
            {
                // The same search as GetConnectionByObjectId, but it returns the object itself,
                // taken from the first connection that has it.
                foreach (var connection in ServerConnectionManager._connections)
                {
                    var result = connection.Configuration.SearchByObjectId<T>(objectId);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            // Reached only when no connection holds an object of type T with this ID.
            return null;
        }

        /// <summary>
        /// Each handler relays to the manager's own event, so subscribers listen in one place
        /// whichever connection raised the change.
        /// </summary>
        private static void connection_ConnectionRecovered(object sender, EventArgs e)
        {
            ServerConnectionManager.OnStateChanged();
        }

        private static void connection_ConnectionLost(object sender, EventArgs e)
        {
            ServerConnectionManager.OnStateChanged();
        }

        private static void connection_ConfigurationChanged(ServerConnection sender, ConfigurationChangeEventArgs args)
        {
            ServerConnectionManager.OnConfigurationChanged(sender, args);
        }
    }
}
