namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Типы внутренних действий архива.
    /// </summary>
    internal enum ArchiveReaderActionType
    {
        /// <summary>
        /// Инициализация.
        /// </summary>
        Init,

        /// <summary>
        /// Обновление.
        /// </summary>
        Update,

        /// <summary>
        /// Воспроизведение.
        /// </summary>
        Play,

        /// <summary>
        /// Пауза.
        /// </summary>
        Pause,

        /// <summary>
        /// Перейти к следующему кадру.
        /// </summary>
        GoToNextFrame,

        /// <summary>
        /// Перейти к следующему сегменту.
        /// </summary>
        GoToNextSequence,

        /// <summary>
        /// Обновление диапазона воспроизведения
        /// </summary>
        UpdateLimits
    }
}
