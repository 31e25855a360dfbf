namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Представляет метод, предназначенный для обработки события изменения свойств объекта архива
    /// </summary>
    public delegate void ArchiveStateChangeHandler();
}
