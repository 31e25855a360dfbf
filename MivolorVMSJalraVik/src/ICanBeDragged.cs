namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Указание на возможность перетаскивания объекта.
    /// </summary>
    internal interface ICanBeDragged
    {
        #region Properties

        /// <summary>
        /// Возможно ли перетаскивание объекта.
        /// </summary>
        bool CanBeDragged { get; }

        #endregion  Properties
    }
}
