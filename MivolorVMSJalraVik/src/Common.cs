using System;
using System.Globalization;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Small helpers of the player's controls.
    /// </summary>
    internal static class Common
    {
        public static void RaiseEvent(object sender, EventHandler handler)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the date in the long form of the interface culture rather than the system's.
        /// </summary>
        public static void FixDateTimePickerLongDateFormat(DateTimePicker picker)
        {
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
        }
    }
}
