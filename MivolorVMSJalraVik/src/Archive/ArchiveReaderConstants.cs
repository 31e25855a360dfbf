namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Константы, определяющие параметры медиаплеера.
    /// </summary>
    internal static class ArchiveReaderConstants
    {
        /// <summary>
        /// Минимальная скорость воспроизведения.
        /// </summary>
        public const double MinSpeed = 0.2;

        /// <summary>
        /// Максимальная скорость воспроизведения.
        /// </summary>
        public const double MaxSpeed = 64.0;
    }
}
