using System;
using System.Collections.Generic;

namespace Mivolor.VMS.Web
{
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Defines a two-dimensional array with several sized cells. Auto calculates cell locations. In spite of the client API with fixed width and height cells this Matrix allows any cell sizes according to the maximal dimension sizes.<br />
    /// Maximum number of cells by row(column) is defined by the <see cref="Matrix.MaxCapacityOfDimension"/> constant.<br />
    /// Does not check cell locations intersections and cells overhead outside of matrix bounds.
    /// </summary>
    /// <example>
    /// '2x3 ( 1x2; 1x1; 1x1 )'<br />
    /// [A][A][B]<br />
    /// [A][A][C]<br />
    /// [ ][ ][ ]
    /// </example>
    [Serializable]
    [TypeConverter(typeof(MatrixConverter))]
    public class Matrix
    {
        #region Constants And Static Members

        /// <summary>
        /// Maximum number of cells by row(column).
        /// </summary>
        public const int MaxCapacityOfDimension = 10;

        /// <summary>
        /// Determines whether the defined matrix can be created.
        /// </summary>
        /// <param name="matrixSize">Size of matrix to check.</param>
        /// <param name="cellSizes">Sizes of cells ordered by creation.</param>
        /// <returns></returns>
        public static bool CheckMatrix(Size matrixSize, List<Size> cellSizes)
        {
            if (cellSizes == null)
            {
                return false;
            }

            if (matrixSize.Width < 1 || matrixSize.Width > Matrix.MaxCapacityOfDimension)
            {
                return false;
            }

            if (matrixSize.Height < 1 || matrixSize.Height > Matrix.MaxCapacityOfDimension)
            {
                return false;
            }

            if (!CheckCells(matrixSize, cellSizes))
            {
                return false;
            }

            return true;
        }
        #endregion

        private Size _size;
        private List<Size> _cellSizes;
        private List<Point> _cellLocations;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix"/> class with the specified matrix width and height and cell sizes.
        /// </summary>
        /// <param name="matrixWidth">The width of the matrix in cells.</param>
        /// <param name="matrixHeight">The height of the matrix in cells.</param>
        /// <exception cref="ArgumentOutOfRangeException">Invalid matrix size or values.</exception>
        public Matrix(int matrixWidth, int matrixHeight)
            : this(new Size(matrixWidth, matrixHeight))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix"/> class with the specified matrix size.
        /// </summary>
        /// <param name="matrixSize">The size of the matrix in cells.</param>
        /// <exception cref="ArgumentOutOfRangeException">Matrix size is invalid.</exception>
        public Matrix(Size matrixSize)
            : this(matrixSize, CreateCellsByMatrixSize(matrixSize))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix"/> class with the specified matrix size and cells.
        /// </summary>
        /// <param name="matrixSize">The size of the matrix in cells.</param>
        /// <param name="cellSizes">List of cell sizes. Cells are created in order of the list.</param>
        /// <exception cref="ArgumentOutOfRangeException">Invalid matrix size or values.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="cellSizes"/> is null.</exception>
        public Matrix(Size matrixSize, List<Size> cellSizes)
        {
            if (cellSizes == null)
            {
                throw new ArgumentNullException();
            }
            if (!CheckMatrix(matrixSize, cellSizes))
            {
                throw new ArgumentOutOfRangeException();
            }

            _size = matrixSize;
            _cellSizes = new List<Size>(cellSizes);
            _cellLocations = CalculateLocations();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the size of the matrix.
        /// </summary>
        /// <value>The size of the matrix.</value>
        public Size Size
        {
            get { return _size; }
        }

        /// <summary>
        /// Gets the number of cells in the matrix.
        /// </summary>
        /// <value>The number of cells in the matrix.</value>
        public int CellCount
        {
            get { return _cellSizes.Count; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the cell size by index.
        /// </summary>
        /// <param name="index">Cell index.</param>
        /// <returns>Size of cell specified by index.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
        public Size GetCellSize(int index)
        {
            if (index < 0 || index >= _cellSizes.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return _cellSizes[index];
        }

        /// <summary>
        /// Gets the cell location by index.
        /// </summary>
        /// <param name="index">Cell index.</param>
        /// <returns>Cell location specified by index.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Index is out of range.</exception>
        public Point GetCellLocation(int index)
        {
            if (index < 0 || index >= _cellLocations.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return _cellLocations[index];
        }
        #endregion

        #region Overridden Members

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current matrix.</param>
        /// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current matrix; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is Matrix))
            {
                return false;
            }

            Matrix matrix = (Matrix)obj;

            return (this.Size == matrix.Size) && this._cellSizes.AreItemsEqual(matrix._cellSizes);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>A hash code for the current matrix.</returns>
        public override int GetHashCode()
        {
            return this.Size.Width ^ this.Size.Height;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this Matrix.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this Matrix.</returns>
        public override string ToString()
        {
            return MatrixConverter.ConvertMatrixToString(this);
        }
        #endregion

        #region Private And Protected Members

        #region Cells And Locations Calculation

        private static bool CheckCells(Size matrixSize, List<Size> cellSizes)
        {
            bool[,] cellsUsage = new bool[matrixSize.Width, matrixSize.Height];
            foreach (Size cellSize in cellSizes)
            {
                Point? location = GetFirstEmptyCellLocation(cellsUsage);
                if (location == null)
                {
                    return false;
                }

                if ((location.Value.X + cellSize.Width) > matrixSize.Width)
                {
                    return false;
                }

                if ((location.Value.Y + cellSize.Height) > matrixSize.Height)
                {
                    return false;
                }

                if (!TryMarkArea(cellsUsage, location.Value, cellSize))
                {
                    return false;
                }
            }

            return IsAllAreaMarked(cellsUsage);
        }

        private static Point? GetFirstEmptyCellLocation(bool[,] cellsUsage)
        {
            for (int y = 0; y < cellsUsage.GetLength(1); y++)
            {
                for (int x = 0; x < cellsUsage.GetLength(0); x++)
                {
                    if (!cellsUsage[x, y])
                    {
                        return new Point(x, y);
                    }
                }
            }

            return null;
        }

        private static bool TryMarkArea(bool[,] cellsUsage, Point location, Size cellSize)
        {
            for (int y = location.Y; y < location.Y + cellSize.Height; y++)
            {
                for (int x = location.X; x < location.X + cellSize.Width; x++)
                {
                    if (cellsUsage[x, y])
                    {
                        return false;
                    }

                    cellsUsage[x, y] = true;
                }
            }

            return true;
        }

        private static bool IsAllAreaMarked(bool[,] cellsUsage)
        {
            for (int y = 0; y < cellsUsage.GetLength(1); y++)
            {
                for (int x = 0; x < cellsUsage.GetLength(0); x++)
                {
                    if (!cellsUsage[x, y])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private List<Point> CalculateLocations()
        {
            bool[,] cellsUsage = new bool[Size.Width, Size.Height];
            List<Point> locations = new List<Point>();

            foreach (Size size in this._cellSizes)
            {
                Point location = GetFirstEmptyCellLocation(cellsUsage).Value;
                TryMarkArea(cellsUsage, location, size);

                locations.Add(location);
            }

            return locations;
        }
        #endregion

        private static List<Size> CreateCellsByMatrixSize(Size matrixSize)
        {
            List<Size> sizes = new List<Size>();
            for (int i = 0; i < (matrixSize.Width * matrixSize.Height); i++)
            {
                sizes.Add(new Size(1, 1));
            }

            return sizes;
        }
        #endregion
    }
}
