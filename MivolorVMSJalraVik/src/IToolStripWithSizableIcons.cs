namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Представляет интерфейс элементов управления, имеющих несколько размеров иконок
    /// </summary>
    internal interface IToolStripWithSizableIcons
    {
        /// <summary>
        /// Возвращает или задает значение, указывающее, отображаются ли в панели элементов управления маленькие иконки
        /// </summary>
        bool SmallIcons { get; set; }
    }
}
