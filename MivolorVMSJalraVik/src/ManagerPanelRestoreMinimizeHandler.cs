namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Обработчик события восстановления или сворачивания панели.
    /// </summary>
    /// <param name="sender">Отправитель события.</param>
    /// <param name="args">Аргументы события.</param>
    public delegate void ManagerPanelRestoreMinimizeHandler(object sender, ManagerPanelRestoreMinimizeEventArgs args);
}
