namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Возможные состояния воспроизведения архива.
    /// </summary>
    public enum ArchivePlayState
    {
        /// <summary>
        /// Стоп.
        /// </summary>
        Stopped,

        /// <summary>
        /// Вперед.
        /// </summary>
        Forward,

        /// <summary>
        /// Назад.
        /// </summary>
        Backward,
    }
}
