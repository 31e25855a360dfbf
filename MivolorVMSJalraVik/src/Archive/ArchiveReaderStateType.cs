namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Возможные состояния проигрывателя.
    /// </summary>
    public enum ArchiveReaderStateType
    {
        /// <summary>
        /// Нет данных.
        /// </summary>
        NothingToPlay,

        /// <summary>
        /// На паузе.
        /// </summary>
        Paused,

        /// <summary>
        /// Инициализация.
        /// </summary>
        Initializing,

        /// <summary>
        /// Загрузка данных.
        /// </summary>
        Loading,

        /// <summary>
        /// Нет данных, но реадер готов показывать данные.
        /// </summary>
        NothingToShow,

        /// <summary>
        /// Воспроизведеине вперед.
        /// </summary>
        PlayingForward,

        /// <summary>
        /// Воспроизведеине назад.
        /// </summary>
        PlayingBackward,

        /// <summary>
        /// Ошибка.
        /// </summary>
        Error
    }
}
