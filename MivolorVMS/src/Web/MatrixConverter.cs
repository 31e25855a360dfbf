using System;
using System.Collections.Generic;
using System.Text;

namespace Mivolor.VMS.Web
{
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Allows to convert <see cref="Matrix"/> value to string and back or to a <see cref="ViewProfile"/>.
    /// </summary>
    [Obfuscation(Exclude=true)]
    public class MatrixConverter : TypeConverter
    {
        /// <summary>
        /// Converts the string value to <see cref="Matrix"/> representation.
        /// </summary>
        /// <param name="matrixString">String representation of <see cref="Matrix"/>.</param>
        /// <returns><see cref="Matrix"/> value.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="matrixString"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid string representation of <see cref="Matrix"/>.</exception>
        public static Matrix ConvertStringToMatrix(string matrixString)
        {
            // Accepts "WxH" or "WxH (w1xh1; w2xh2; ...)". An example is "3x3 (2x2; 1x1; 1x1; 1x1;
            // 1x1; 1x1)".
            if (matrixString == null)
            {
                throw new ArgumentNullException();
            }

            int index = matrixString.IndexOf('(');
            if (index == -1)
            {
                // Without '(' the whole string is just the matrix size, and no cell list is given.
                return new Matrix(StringToSize(matrixString));
            }
            else
            {
                Size matrixSize = StringToSize(matrixString.Substring(0, index));
                // The Trim drops the closing ')'. RemoveEmptyEntries tolerates a trailing ';', and
                // "()" yields an empty cell list.
                string[] cells = matrixString.Substring(index + 1).Trim(' ', '(', ')').Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                List<Size> cellSizes = new List<Size>();
                foreach (string cell in cells)
                {
                    cellSizes.Add(StringToSize(cell));
                }

                return new Matrix(matrixSize, cellSizes);
            }
        }

        /// <summary>
        /// Tries to convert the <see cref="ViewProfile"/> value.
        /// </summary>
        /// <param name="profile">Value to convert.</param>
        /// <param name="matrix">Converted matrix or null if failed.</param>
        /// <returns><c>True</c> if the value is successfully converted, otherwise <c>false</c>.</returns>
        public static bool TryConvertViewProfileToMatrix(ViewProfile profile, out Matrix matrix)
        {
            if (profile != null)
            {
                // A profile's column count maps to width and its row count to height, and likewise
                // ColSpan to width and RowSpan to height.
                Size matrixSize = new Size(profile.ColumnCount, profile.RowCount);

                List<Size> cellSizes = new List<Size>();
                foreach (ViewProfileCell cell in profile.Cells)
                {
                    cellSizes.Add(new Size(cell.ColSpan, cell.RowSpan));
                }

                // An invalid layout returns false instead of reaching the Matrix constructor.
                if (Matrix.CheckMatrix(matrixSize, cellSizes))
                {
                    matrix = new Matrix(matrixSize, cellSizes);

                    return true;
                }
            }

            matrix = null;
            return false;
        }

        /// <summary>
        /// Converts the <see cref="Matrix"/> value to it string representation.
        /// </summary>
        /// <param name="matrix">Matrix to be converted.</param>
        /// <returns>String representation of <see cref="Matrix"/> value.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="matrix"/> is null.</exception>
        public static string ConvertMatrixToString(Matrix matrix)
        {
            if (matrix == null)
            {
                throw new ArgumentNullException();
            }

            StringBuilder sizesString = new StringBuilder();

            bool isCustomMatrixSize = false;

            // Cells are written in index order. ConvertStringToMatrix reads them back in that
            // order.
            for (int i = 0; i < matrix.CellCount; i++)
            {
                Size cellSize = matrix.GetCellSize(i);

                if (sizesString.Length > 0)
                {
                    sizesString.Append("; ");
                }

                sizesString.Append(cellSize.Width);
                sizesString.Append("x");
                sizesString.Append(cellSize.Height);

                if ((cellSize.Width != 1) || (cellSize.Height != 1))
                {
                    isCustomMatrixSize = true;
                }
            }

            // The cell list is written only when some cell is not 1x1. A 2x2 matrix of four 1x1
            // cells gives just "2x2", as does a matrix with no cells.
            if (isCustomMatrixSize)
            {
                return string.Format("{0}x{1} ({2})", matrix.Size.Width, matrix.Size.Height, sizesString.ToString());
            }
            else
            {
                return string.Format("{0}x{1}", matrix.Size.Width, matrix.Size.Height);
            }
        }

        /// <summary>
        /// Converts the <see cref="Matrix"/> value to a <see cref="ViewProfile"/> value.
        /// </summary>
        /// <param name="matrix">Matrix value to convert.</param>
        /// <param name="cameraIds">List of cameras to apply. Order by creation.</param>
        /// <returns><see cref="ViewProfile"/> value.</returns>
        /// <exception cref="ArgumentNullException">Some parameter value is <c>null</c>.</exception>
        public static ViewProfile ConvertMatrixToViewProfile(Matrix matrix, List<Guid> cameraIds)
        {
            if (matrix == null || cameraIds == null)
            {
                throw new ArgumentNullException();
            }

            ViewProfile profile = new ViewProfile();
            profile.ColumnCount = matrix.Size.Width;
            profile.RowCount = matrix.Size.Height;

            for (int i = 0; i < matrix.CellCount; i++)
            {
                Size cellSize = matrix.GetCellSize(i);

                ViewProfileCell cell = new ViewProfileCell();
                // Cameras are assigned by cell index. Cells beyond the list get Guid.Empty, and
                // surplus IDs are ignored.
                cell.CameraID = i < cameraIds.Count ? cameraIds[i] : Guid.Empty;
                cell.ColSpan = cellSize.Width;
                cell.RowSpan = cellSize.Height;

                profile.Cells.Add(cell);
            }

            return profile;
        }

        /// <summary>
        /// Determines whether a <see cref="TypeConverter"/> can convert an object in the specified source type to the native type of the converter.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor support lets the designer serialize a Matrix as code.
            return (destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given object to the converter's native type.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="info">The <see cref="CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="object"/> to convert.</param>
        /// <returns>An <see cref="object"/> that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                return MatrixConverter.ConvertStringToMatrix((string)value);
            }

            return base.ConvertFrom(context, info, value);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
        /// <param name="value">The <see cref="object"/> to convert.</param>
        /// <param name="destinationType">The <see cref="Type"/> to convert the <c>value</c> parameter to.</param>
        /// <returns>An <see cref="object"/> that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (value is Matrix)
            {
                Matrix valueMatrix = (Matrix)value;

                if (destinationType == typeof(string))
                {
                    return MatrixConverter.ConvertMatrixToString(valueMatrix);
                }

                if (destinationType == typeof(InstanceDescriptor))
                {
                    // The method name is looked up by string. If it no longer matches, lookup
                    // returns null and the conversion falls through to base.
                    MethodInfo constructor = typeof(MatrixConverter).GetMethod("ConvertStringToMatrix", BindingFlags.Public | BindingFlags.Static);
                    if (constructor != null)
                    {
                        // base.ConvertTo(object, Type) calls the virtual four-argument overload.
                        // That lands back in this override and produces ConvertMatrixToString's
                        // form, so the descriptor rebuilds the value by calling
                        // ConvertStringToMatrix with that string.
                        return new InstanceDescriptor(constructor, new object[] { base.ConvertTo(valueMatrix, typeof(string)) });
                    }
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Create a list of <see cref="Matrix"/> cell sizes. 
        /// </summary>
        /// <param name="valueMatrix"><see cref="Matrix"/> value.</param>
        /// <returns>List of cell sizes.</returns>
        private List<Size> CreateMatrixCellSizes(Matrix valueMatrix)
        {
            List<Size> sizes = new List<Size>();
            for (int i = 0; i < valueMatrix.CellCount; i++)
            {
                sizes.Add(valueMatrix.GetCellSize(i));
            }

            return sizes;
        }

        private static Size StringToSize(string str)
        {
            // Exactly one 'x' is required. Spaces around either number are allowed, so "2 x 3"
            // parses as width 2 and height 3.
            string[] dims = str.Trim().Split('x');

            int width, height;
            if ((dims.Length == 2) && int.TryParse(dims[0].Trim(), out width) && int.TryParse(dims[1].Trim(), out height))
            {
                return new Size(width, height);
            }
            else
            {
                // Non-numeric parts, or any count of parts other than two, throw here.
                throw new ArgumentException("Invalid matrix string representation.");
            }
        }
    }
}
