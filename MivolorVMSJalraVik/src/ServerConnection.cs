/*
 * Builds a local, server-less view of an archive from a list of disk names. The constructor
 * records each name as a Disk and sets process-wide archive flags from what it finds on those
 * disks. It then reads camera and camera-group settings from the first settings file it can
 * locate, adds cameras that exist only on disk, creates a root user with rights over them, and
 * caches the archive periods. After construction the object only answers queries: configuration,
 * cached limits, new archive readers and camera access checks. Dispose swaps every collection for
 * an empty one, after which Connected reports false.
 */
namespace Mivolor.VMS.JalraVik
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Mivolor.VMS.Archive;
    using Mivolor.VMS.Common;
    using Mivolor.VMS.Data;

    /// <summary>
    /// Содержит в себе всю необходимую информацию и объекты для взаимодействия с сервером
    /// </summary>
    class ServerConnection : IObject, IDisposable
    {
        private object _syncRoot = new object();

        /// <summary>
        /// Локальная конфигурация
        /// </summary>
        private ServerConfiguration _configuration = new ServerConfiguration();

        /// <summary>
        /// Лимиты текущего архива
        /// </summary>
        private List<CameraPeriod> _limits;

        /// <summary>
        /// Общий описатель данного объекта
        /// </summary>
        private Guid _id = Guid.NewGuid();

        /// <summary>
        /// Профили вывода, доступные пользователю
        /// </summary>
        private List<ViewProfile> _viewProfiles;

        /// <summary>
        /// Воспроизводящие диски
        /// </summary>
        private List<Disk> _disks = new List<Disk>();

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public Guid ID
        {
            get { return this._id; }
        }

        /// <summary>
        /// Возвращает имя сервера
        /// </summary>
        public string ServerName
        {
            // A fixed text; it does not depend on the disks or on the loaded configuration.
            get { return "admin@localhost"; }
        }

        /// <summary>
        /// Возвращает конфигурацию сервера
        /// </summary>
        public ServerConfiguration Configuration
        {
            get { return this._configuration; }
        }

        /// <summary>
        /// Состояние соединения
        /// </summary>
        public bool Connected
        {
            // True exactly when the constructor received at least one disk name and Dispose has
            // not run, because Dispose replaces the disk list with an empty one.
            get { return this._disks.Count > 0; }
        }

        /// <summary>
        /// Holds the list returned by ViewProfile.CreateDefaultProfiles in the constructor; Dispose
        /// replaces it with an empty list.
        /// </summary>
        public List<ViewProfile> ViewProfiles
        {
            get { return this._viewProfiles; }
        }

        /// <summary>
        /// Инициализация локального подключения
        /// </summary>
        public ServerConnection(List<string> diskNames)
        {
            // An empty list is accepted and yields a connection with no disks, whose Connected is
            // false.
            if (diskNames == null)
            {
                throw new ArgumentNullException();
            }
            // Each disk gets a fresh random ID. Only Name is set here, and it is the first part of
            // every path the loaders below build.
            diskNames.ForEach(dn => this._disks.Add(new Disk { ID = Guid.NewGuid(), Name = dn }));
            // The process-wide archive flags are set before anything else reads the disks. The
            // configuration, including the rights CanAccessCamera relies on, is complete before
            // the periods are loaded.
            this.ConfigureMixedArchive();
            this.LoadConfiguration();
            this.LoadLimits();
            this._viewProfiles = ViewProfile.CreateDefaultProfiles(Guid.Empty, true);
        }

        /// <summary>
        /// Получает коллекцию интервалов видео
        /// </summary>
        /// <returns>Коллекция интервалов видео</returns>
        public List<CameraPeriod> GetLimits()
        {
            // Answers from the periods cached by LoadLimits during construction; the disks are not
            // scanned again.
            return this._limits.CloneAllItems<CameraPeriod>();
        }

        /// <summary>
        /// Получает объект для чтения архива
        /// </summary>
        /// <returns>Объект для чтения архива</returns>
        public LocalArchiveReader GetArchiveReader()
        {
            // A new reader on each call, built over the connection's current disk list.
            return new LocalArchiveReader(this._disks);
        }

        /// <summary>
        /// Проверяет права доступа к камере
        /// </summary>
        /// <returns>Есть ли доступ к камере</returns>
        public bool CanAccessCamera(Guid cameraId, AccessPermissions permissions)
        {
            // Relies on UserActualRights, which InitRootUser builds during construction. After
            // Dispose, the empty replacement configuration is consulted instead.
            return this.Configuration.UserActualRights.CanAccessCamera(cameraId, permissions, this.Configuration.Cameras, this.Configuration.CameraGroups);
        }

        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public void Dispose()
        {
            // Nothing is closed here. Each field is replaced by an empty instance, so later calls
            // see no disks, cameras, periods or profiles.
            this._configuration = new ServerConfiguration();
            this._limits = new List<CameraPeriod>();
            this._viewProfiles = new List<ViewProfile>();
            this._disks = new List<Disk>();
        }

        /// <summary>
        /// Загрузка конфигурации
        /// </summary>
        private void LoadConfiguration()
        {
            // Lookup order: the first disk holding the settings file, then the 64-bit Program
            // Files location under a config folder, then the x86 Program Files location without
            // that folder. When none exists, Cameras and CameraGroups keep whatever the fresh
            // ServerConfiguration holds.
            var configPath = string.Empty;

            foreach (var disk in this._disks)
            {
                var sdfPath = Path.Combine(disk.Name, disk.Path, DiskPathHelper.SettingsFileName);
                if (File.Exists(sdfPath))
                {
                    configPath = sdfPath;
                    // Stops at the first disk that has the file, so settings files on later disks
                    // are never read.
                    break;
                }
            }

            if (string.IsNullOrEmpty(configPath))
            {
                //Либо RSVision, либо внутренняя структура. Программе Player обе подходят
                var path64 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Brand.ProductShortName, "config", DiskPathHelper.SettingsFileName);
                if (File.Exists(path64))
                {
                    configPath = path64;
                }
                else
                {
                    var path86 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Brand.ProductShortName, DiskPathHelper.SettingsFileName);
                    if (File.Exists(path86))
                    {
                        configPath = path86;
                    }
                }
            }

            if (!string.IsNullOrEmpty(configPath))
            {
                using (var sp = new SettingsProvider(configPath))
                {
                    this._configuration.Cameras = sp.SelectCameras();
                    this._configuration.CameraGroups = sp.SelectCameraGroups();
                }
            }

            // Runs after the settings file is read, so cameras already known from it are not added
            // a second time.
            this.LoadCamerasFromDisks();

            // Must come last: the rights it builds are computed from the final camera and
            // camera-group lists.
            this.InitRootUser();
        }

        /// <summary>
        /// Adds a generated camera for each ID that appears on the disks but not in the
        /// configuration. IDs come from two sources: subfolder names of each disk's streams folder
        /// that parse as GUIDs, and the sequence camera IDs in the disk's hive file. Folders with
        /// other names are ignored.
        /// </summary>
        private void LoadCamerasFromDisks()
        {
            var camIds = new List<Guid>();

            foreach (var disk in this._disks)
            {
                var streams = Mivolor.VMS.Archive.DiskPathHelper.GetStreamsPath(disk.Name);
                if (Directory.Exists(streams))
                {
                    var camDirs = Directory.GetDirectories(streams);
                    foreach (var dir in camDirs)
                    {
                        var dirName = Path.GetFileName(dir);
                        Guid camId;
                        if (Guid.TryParse(dirName, out camId))
                        {
                            // camIds holds each ID once, so a camera found on several disks, or in
                            // both sources, gets a single entry.
                            if (!camIds.Contains(camId))
                            {
                                if (this._configuration.Cameras.Search(camId) == null)
                                {
                                    camIds.Add(camId);
                                }
                            }
                        }
                    }
                }

                var hivePath = Path.Combine(disk.Name, disk.Path, DiskPathHelper.HiveFileName);
                if (File.Exists(hivePath))
                {
                    using (var dhp = new DiskHiveProvider(Guid.Empty, hivePath))
                    {
                        var ids = dhp.SelectSequenceCameraIds();
                        foreach (var id in ids)
                        {
                            if (!camIds.Contains(id))
                            {
                                if (this._configuration.Cameras.Search(id) == null)
                                {
                                    camIds.Add(id);
                                }
                            }
                        }
                    }
                }
            }

            // The digit count of the camera total, used as the zero-padding width. For 12 cameras,
            // (int)1.079 + 1 = 2, so names run from Camera #01 to Camera #12; for 9 cameras the
            // width is 1. With no cameras the loop below does not run.
            var n = (int)Math.Log10(camIds.Count) + 1;
            for (int i = 0; i < camIds.Count; i++)
            {
                var camera = new Camera();
                camera.ID = camIds[i];
                // Numbers follow discovery order: disks in list order, and on each disk the
                // streams folders before the hive IDs.
                camera.Name = "Camera #" + (i + 1).ToString("d" + n);

                camera.ReceiveAudio = true;

                this._configuration.Cameras.Add(camera);
            }
        }

        /// <summary>
        /// Генерация пользователя admin
        /// </summary>
        private void InitRootUser()
        {
            var user = User.CreateRootUser();
            this._configuration.User = user;
            this._configuration.Users.Add(user);
            // The root user is both the current user and the only entry added to Users. Its rights
            // are resolved with an empty user-group list against the cameras and groups loaded so
            // far.
            this._configuration.UserActualRights = ActualAccessRights.Build(user.Rights, user.GroupID, new List<UserGroup>(), this._configuration.Cameras, this._configuration.CameraGroups);
        }

        /// <summary>
        /// Проверить, что версия бд выше минимальной
        /// </summary>
        /// <param name="provider">Объект для доступа к серверному sdf</param>
        private static void CheckConfigurationVersion(SettingsProvider provider)
        {
            var props = provider.SelectServerProperties();
            var versionProperty = ServerProperty.Search(props, ServerProperty.DBVersionKey);
            // A missing property leaves verValue null. A stored value that is not a version string
            // makes the Version constructor throw.
            Version verValue = versionProperty == null ? null : new Version(versionProperty.Value);
            var verMin = new Version("1.9.10.782");

            // Both a missing version and any version below the minimum throw. The message shows
            // the found version, which is empty when it is missing.
            if (verValue == null || verValue < verMin)
            {
                throw new ApplicationException(string.Format(Properties.Resources.ServerConnection_InvalidDBVersionX, verValue));
            }
        }

        /// <summary>
        /// Загружает лимиты архива
        /// </summary>
        private void LoadLimits()
        {
            // Periods across all disks, computed once at construction; GetLimits reads from this
            // list.
            this._limits = ArchiveFactory.SelectPeriods(this._disks);
        }

        /// <summary>
        /// Выставить флаги для нового формата архива
        /// </summary>
        private void ConfigureMixedArchive()
        {
            // Finds the latest RecordEnd among the periods in every disk's hive file, and whether
            // any disk has a streams folder. Hive periods without streams select the old format
            // only. Both together set the cutoff to that latest end: periods ending at T1 on one
            // disk and at T2 > T1 on another give T2. With no hive periods the flags are left
            // untouched.
            var rsVisionArchiveCutoffTime = DateTime.MinValue;

            bool hasStreams = false;
            foreach (var disk in this._disks)
            {
                // Once one disk has a streams folder the check is skipped for the rest, but the
                // hive file is still read on every disk.
                if (!hasStreams)
                {
                    var streamsPath = Mivolor.VMS.Archive.DiskPathHelper.GetStreamsPath(disk.Name);
                    hasStreams = Directory.Exists(streamsPath);
                }

                var dbPath = Path.Combine(disk.Name, disk.Path, DiskPathHelper.HiveFileName);
                if (File.Exists(dbPath))
                {
                    using (var ddp = new DiskHiveProvider(Guid.Empty, dbPath))
                    {
                        var periods = ddp.SelectPeriods();
                        foreach (var period in periods)
                        {
                            if (period.RecordEnd > rsVisionArchiveCutoffTime)
                            {
                                rsVisionArchiveCutoffTime = period.RecordEnd;
                            }
                        }
                    }
                }
            }

            if (rsVisionArchiveCutoffTime != DateTime.MinValue)
            {
                if (!hasStreams)
                {
                    ArchiveFlags.OverrideUseOld();
                }
                else
                {
                    ArchiveFlags.OverrideUpdateTime(rsVisionArchiveCutoffTime);
                }
            }

            // Set in every case, including when no hive file was found on any disk.
            DiskHiveManager.CompatibilityMode = true;
        }
    }
}
