using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivolor.VMS.Client
{
    /// <summary>
    /// A horizontal separator line in the fore colour.
    /// </summary>
    public class LineControl : Control
    {
        public LineControl()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            Height = 2;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(ForeColor))
            {
                e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
            }
        }
    }

    /// <summary>
    /// A table layout that paints without flicker.
    /// </summary>
    public class TableLayoutPanelEx : TableLayoutPanel
    {
        public TableLayoutPanelEx()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>
    /// The caption of a panel, with an icon that minimizes or restores it.
    /// </summary>
    public class PanelCaptionControl : UserControl
    {
        private const int ICON_SIZE = 9;
        private string _caption = string.Empty;
        private bool _showIcon = true;
        private bool _minimized;

        public event EventHandler IconClick;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; Invalidate(); }
        }

        public bool ShowIcon
        {
            get { return _showIcon; }
            set { _showIcon = value; Invalidate(); }
        }

        public bool Minimized
        {
            get { return _minimized; }
            set { _minimized = value; Invalidate(); }
        }

        public PanelCaptionControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Height = Font.Height + 6;
        }

        private Rectangle IconRect
        {
            get { return new Rectangle(Width - ICON_SIZE - 5, (Height - ICON_SIZE) / 2, ICON_SIZE, ICON_SIZE); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, _caption, Font, new Rectangle(3, 0, Width - ICON_SIZE - 10, Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (_showIcon)
            {
                Rectangle icon = IconRect;
                e.Graphics.DrawRectangle(SystemPens.ControlDark, icon);
                e.Graphics.DrawLine(SystemPens.ControlText, icon.Left + 2, icon.Top + icon.Height / 2, icon.Right - 2, icon.Top + icon.Height / 2);
                if (_minimized)
                {
                    e.Graphics.DrawLine(SystemPens.ControlText, icon.Left + icon.Width / 2, icon.Top + 2, icon.Left + icon.Width / 2, icon.Bottom - 2);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (_showIcon && e.Button == MouseButtons.Left && IconRect.Contains(e.Location) && IconClick != null)
            {
                IconClick(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A tree with check boxes where checking a node checks the nodes under it.
    /// </summary>
    public class TriStateTreeView : TreeView
    {
        public TriStateTreeView()
        {
            CheckBoxes = true;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            foreach (TreeNode node in e.Node.Nodes)
            {
                node.Checked = e.Node.Checked;
            }
        }
    }

    /// <summary>
    /// Shows a form over the whole screen, without its border, and back.
    /// </summary>
    public class FullscreenHelper
    {
        private readonly Form _form;
        private FormBorderStyle _borderStyle;
        private FormWindowState _windowState;
        private Rectangle _bounds;
        private bool _isFullscreen;

        public FullscreenHelper(Form form)
        {
            _form = form;
        }

        public bool IsFullscreen
        {
            get { return _isFullscreen; }
            set
            {
                if (value == _isFullscreen)
                {
                    return;
                }

                _isFullscreen = value;
                if (value)
                {
                    _borderStyle = _form.FormBorderStyle;
                    _windowState = _form.WindowState;
                    _bounds = _form.Bounds;
                    _form.WindowState = FormWindowState.Normal;
                    _form.FormBorderStyle = FormBorderStyle.None;
                    _form.Bounds = Screen.FromControl(_form).Bounds;
                }
                else
                {
                    _form.FormBorderStyle = _borderStyle;
                    _form.Bounds = _bounds;
                    _form.WindowState = _windowState;
                }
            }
        }
    }

    public static class ClientCulture
    {
        /// <summary>
        /// Windows Forms formats with the current thread's culture.
        /// </summary>
        public static void Initialize()
        {
            Application.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }
    }
}
