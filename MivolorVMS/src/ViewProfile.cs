using System;
using System.Collections.Generic;
using System.Linq;
using Mivolor.VMS.Web;

namespace Mivolor.VMS
{
    /// <summary>
    /// Cell options of a view profile.
    /// </summary>
    [Flags]
    public enum ViewProfileCellProperties
    {
        None = 0,
        PlayAudio = 1
    }

    /// <summary>
    /// One cell of a view profile: its span in grid cells and the camera shown in it.
    /// </summary>
    public class ViewProfileCell
    {
        public int ColSpan { get; set; } = 1;

        public int RowSpan { get; set; } = 1;

        public Guid CameraID { get; set; }

        public ViewProfileCellProperties Properties { get; set; }
    }

    /// <summary>
    /// A named camera matrix: a grid of RowCount x ColumnCount with cells that may span several
    /// grid cells, in the order <see cref="Matrix"/> places them.
    /// </summary>
    public class ViewProfile : NamedObject
    {
        /// <summary>
        /// Layouts with a name of their own ("1 x 1" for a plain grid, "5 + 1" for small cells plus
        /// spanned ones) and their matrices as MatrixConverter writes them; any other is "n * m".
        /// </summary>
        private static readonly Dictionary<string, string> Layouts = new Dictionary<string, string>
        {
            { "1 x 1", "1x1" },
            { "2 x 2", "2x2" },
            { "3 x 3", "3x3" },
            { "4 + 3", "4x4 (2x2; 2x2; 2x2; 1x1; 1x1; 1x1; 1x1)" },
            { "4 x 4", "4x4" },
            { "5 + 1", "3x3 (2x2; 1x1; 1x1; 1x1; 1x1; 1x1)" },
            { "7 + 1", "4x4 (3x3; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1)" },
            { "8 + 2", "4x4 (2x2; 2x2; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1)" },
            { "12 + 1", "4x4 (2x2; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1; 1x1)" },
        };

        private const string OTHER_LAYOUT = "n * m";

        public int RowCount { get; set; } = 1;

        public int ColumnCount { get; set; } = 1;

        public List<ViewProfileCell> Cells { get; } = new List<ViewProfileCell>();

        /// <summary>
        /// The layout's name, such as "2 x 2", "5 + 1" or "n * m".
        /// </summary>
        /// <param name="fileNameSafe">True gives a form fit for a file name: "2x2", "5+1", "nxm".</param>
        public string GetUserDescription(bool fileNameSafe = false)
        {
            string matrix = ToMatrixString();
            string description = Layouts.FirstOrDefault(layout => layout.Value == matrix).Key ?? OTHER_LAYOUT;

            return fileNameSafe ? description.Replace(" ", String.Empty).Replace('*', 'x') : description;
        }

        /// <summary>
        /// One profile for each named layout, with the camera in its first cell.
        /// </summary>
        /// <param name="cameraId">Camera of the first cell; Guid.Empty leaves all cells empty.</param>
        /// <param name="allLayouts">False gives the single cell layout only.</param>
        public static List<ViewProfile> CreateDefaultProfiles(Guid cameraId, bool allLayouts)
        {
            var profiles = new List<ViewProfile>();

            foreach (var layout in Layouts)
            {
                ViewProfile profile = MatrixConverter.ConvertMatrixToViewProfile(
                    MatrixConverter.ConvertStringToMatrix(layout.Value), new List<Guid> { cameraId });
                profile.ID = Guid.NewGuid();
                profile.Name = layout.Key;
                profiles.Add(profile);

                if (!allLayouts)
                {
                    break;
                }
            }

            return profiles;
        }

        private string ToMatrixString()
        {
            Matrix matrix;
            return MatrixConverter.TryConvertViewProfileToMatrix(this, out matrix) ? matrix.ToString() : String.Empty;
        }
    }
}
