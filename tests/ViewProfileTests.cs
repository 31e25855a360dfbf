/*
 * Checks how ViewProfile layouts become matrices. Profile builds a grid whose cells take their
 * column span from a Size's width and their row span from its height. The tests cover conversion,
 * matrix string round trips, layouts whose cells do not tile, and the names shown to users.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Mivolor.VMS.Web;
using Xunit;

namespace Mivolor.VMS.Tests
{
    public class ViewProfileTests
    {
        private static ViewProfile Profile(int columns, int rows, params Size[] cells)
        {
            var profile = new ViewProfile { ColumnCount = columns, RowCount = rows };
            foreach (Size cell in cells)
            {
                profile.Cells.Add(new ViewProfileCell { ColSpan = cell.Width, RowSpan = cell.Height });
            }
            return profile;
        }

        [Fact]
        public void ProfileConvertsToMatrixWithCellLocations()
        {
            ViewProfile profile = Profile(3, 2, new Size(2, 2), new Size(1, 1), new Size(1, 1));

            Matrix matrix;
            Assert.True(MatrixConverter.TryConvertViewProfileToMatrix(profile, out matrix));
            Assert.Equal("3x2 (2x2; 1x1; 1x1)", matrix.ToString());
            // The 2 by 2 cell fills columns 0 to 1 in both rows. Cell 1 then goes to (2, 0) and
            // cell 2 to (2, 1).
            Assert.Equal(new Point(2, 1), matrix.GetCellLocation(2));
            Assert.Equal(matrix, MatrixConverter.ConvertStringToMatrix(matrix.ToString()));
        }

        [Fact]
        public void ProfileWhoseCellsDoNotTileHasNoMatrix()
        {
            Matrix matrix;
            // A 2 by 2 cell plus a 1 by 1 cell needs five places in a four-place grid, while a
            // single 1 by 1 cell leaves three places empty.
            Assert.False(MatrixConverter.TryConvertViewProfileToMatrix(Profile(2, 2, new Size(2, 2), new Size(1, 1)), out matrix));
            Assert.False(MatrixConverter.TryConvertViewProfileToMatrix(Profile(2, 2, new Size(1, 1)), out matrix));
            Assert.False(MatrixConverter.TryConvertViewProfileToMatrix(Profile(11, 1), out matrix));
            // After a failed conversion the out matrix is null.
            Assert.Null(matrix);
        }

        [Fact]
        public void UserDescriptionNamesPlainAndSpannedLayouts()
        {
            ViewProfile grid = Profile(2, 2, new Size(1, 1), new Size(1, 1), new Size(1, 1), new Size(1, 1));
            ViewProfile spanned = Profile(3, 3, new Size(2, 2), new Size(1, 1), new Size(1, 1), new Size(1, 1), new Size(1, 1), new Size(1, 1));

            Assert.Equal("2 x 2", grid.GetUserDescription());
            // Five single cells and one 2 by 2 cell fill the 3 by 3 grid, and the name counts them
            // as 5 + 1.
            Assert.Equal("5 + 1", spanned.GetUserDescription());
            Assert.Equal("n * m", Profile(2, 1, new Size(1, 1), new Size(1, 1)).GetUserDescription());
            Assert.Equal("nxm", Profile(2, 1, new Size(1, 1), new Size(1, 1)).GetUserDescription(true));
        }
    }
}
