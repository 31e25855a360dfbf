using System.Drawing;

namespace Mivolor.VMS.Client
{
    /// <summary>
    /// The colours of the video views: the brand's where it sets them, else the defaults.
    /// </summary>
    public static class VisualScheme
    {
        public static readonly Color BackgroundColor = Brand.BackgroundColor ?? Color.FromArgb(45, 58, 73);

        public static readonly Color TextForeColor = Brand.TextForeColor ?? Color.WhiteSmoke;

        public static readonly Color CameraCellHeaderTextColor = Brand.CameraCellHeaderTextColor ?? Color.White;

        public static readonly Color LifeViewHeaderStartColor = Brand.LifeViewHeaderStartColor ?? Color.FromArgb(79, 105, 131);

        public static readonly Color LifeViewHeaderEndColor = Brand.LifeViewHeaderEndColor ?? Color.FromArgb(45, 58, 73);

        public static readonly Color GridBorderCellColor = Brand.GridBorderCellColor ?? Color.FromArgb(30, 38, 48);

        public static readonly Color GridSelectedCellColor = Brand.GridSelectedCellColor ?? Color.Orange;
    }

    public static class HistoryColorHelper
    {
        private static readonly Color[] Colors = { Color.LimeGreen, Color.DeepSkyBlue, Color.Orange, Color.Violet, Color.Gold, Color.Tomato, Color.Aquamarine, Color.Khaki };

        /// <summary>
        /// The colour that marks the camera with that index in the sequence diagram and its cell;
        /// a negative index has none (Transparent).
        /// </summary>
        public static Color GetColorByIndex(int index)
        {
            return index < 0 ? Color.Transparent : Colors[index % Colors.Length];
        }
    }
}
