namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Обработчик события изменения конфигурации на сервере.
    /// </summary>
    /// <param name="sender">Отправитель события.</param>
    /// <param name="args">Аргументы события.</param>
    internal delegate void ConfigurationChangeHandler(ServerConnection sender, ConfigurationChangeEventArgs args);
}
