using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivolor.VMS.Web;

namespace Mivolor.VMS.Client
{
    /// <summary>
    /// Lays its child controls (the cells) out as a matrix places them, marks the selected cell
    /// and shows a maximized cell alone. A click selects a cell and focuses it; a middle click
    /// maximizes or restores it.
    /// </summary>
    public class ActiveMatrixViewControl : Control
    {
        private const int BORDER = 2;
        private Matrix _matrix = new Matrix(1, 1);
        private int _selectedIndex = -1;
        private int _maximizedIndex = -1;

        public event EventHandler SelectedIndexChanged;

        public event EventHandler MaximizedIndexChanged;

        public ActiveMatrixViewControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = VisualScheme.GridBorderCellColor;
        }

        /// <summary>
        /// Whether a middle click maximizes or restores a cell.
        /// </summary>
        public bool MiddleButtonMaximizes { get; set; } = true;

        /// <summary>
        /// The selected cell, or -1.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value != _selectedIndex && value >= -1 && value < Controls.Count)
                {
                    _selectedIndex = value;
                    Invalidate();
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The cell shown alone, or -1.
        /// </summary>
        public int MaximizedIndex
        {
            get { return _maximizedIndex; }
            set
            {
                if (value != _maximizedIndex && value >= -1 && value < Controls.Count)
                {
                    _maximizedIndex = value;
                    PerformLayout();
                    Invalidate();
                    MaximizedIndexChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Whether a cell is maximized, which can be restored, or one of several is selected,
        /// which can be maximized.
        /// </summary>
        public bool CanDeselectOrMaximize
        {
            get { return _maximizedIndex != -1 || (_selectedIndex != -1 && Controls.Count > 1); }
        }

        /// <summary>
        /// Shows the cells in the places of the matrix, the first one selected; no event is raised,
        /// the caller knows of the change.
        /// </summary>
        public void SetCells(Matrix matrix, IList<Control> cells)
        {
            SuspendLayout();
            while (Controls.Count > 0)
            {
                Controls[0].MouseDown -= cell_MouseDown;
                Controls.RemoveAt(0);
            }

            _matrix = matrix;
            _maximizedIndex = -1;
            _selectedIndex = cells.Count > 0 ? 0 : -1;
            foreach (Control cell in cells)
            {
                cell.MouseDown += cell_MouseDown;
                Controls.Add(cell);
            }
            ResumeLayout(true);
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Rectangle area = ClientRectangle;
            for (int i = 0; i < Controls.Count && i < _matrix.CellCount; i++)
            {
                Control cell = Controls[i];
                cell.Visible = _maximizedIndex == -1 || _maximizedIndex == i;
                Rectangle bounds = area;
                if (_maximizedIndex == -1)
                {
                    Point location = _matrix.GetCellLocation(i);
                    Size size = _matrix.GetCellSize(i);
                    int left = area.Width * location.X / _matrix.Size.Width;
                    int top = area.Height * location.Y / _matrix.Size.Height;
                    bounds = new Rectangle(left, top, area.Width * (location.X + size.Width) / _matrix.Size.Width - left, area.Height * (location.Y + size.Height) / _matrix.Size.Height - top);
                }
                bounds.Inflate(-BORDER, -BORDER);
                cell.Bounds = bounds;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_selectedIndex != -1 && Controls.Count > 1 && Controls[_selectedIndex].Visible)
            {
                Rectangle frame = Controls[_selectedIndex].Bounds;
                frame.Inflate(BORDER - 1, BORDER - 1);
                using (var pen = new Pen(VisualScheme.GridSelectedCellColor, BORDER))
                {
                    e.Graphics.DrawRectangle(pen, frame);
                }
            }
        }

        private void cell_MouseDown(object sender, MouseEventArgs e)
        {
            // The selected cell takes the focus, so that it gets the mouse wheel and the keys.
            int index = Controls.IndexOf((Control)sender);
            SelectedIndex = index;
            ((Control)sender).Focus();
            if (e.Button == MouseButtons.Middle && MiddleButtonMaximizes && CanDeselectOrMaximize)
            {
                MaximizedIndex = _maximizedIndex == -1 ? index : -1;
            }
        }
    }
}
