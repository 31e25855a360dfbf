using System;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Флаги свойств отображения заголовка архива.
    /// </summary>
    [Flags]
    public enum ArchiveHeaderStyle
    {
        /// <summary>
        /// Ни одного параметра.
        /// </summary>
        None = 0,

        /// <summary>
        /// Показывать разрешение записи.
        /// </summary>
        Resolution = 1,

        /// <summary>
        /// Показывать формат записи.
        /// </summary>
        Format = 2,

        /// <summary>
        /// Показывать разрешение и формат записи.
        /// </summary>
        All = Resolution | Format,
    }
}
