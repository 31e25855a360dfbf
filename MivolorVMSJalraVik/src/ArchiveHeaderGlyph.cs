using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Mivolor.VMS.Client;
using Mivolor.VMS.Client.WinForms;
using Mivolor.Server;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Draws a camera's header either as a gradient bar with the text centered or as overlay text,
    /// with an optional coloured icon block.
    /// </summary>
    class ArchiveHeaderGlyph : BaseGlyph
    {
        #region Constants

        const int ICON_X_INDENT = 3;
        const int ICON_Y_INDENT = 4;
        const int ICON_WIDTH = 13;

        #endregion

        #region Variables

        /// <summary>
        /// Display or not a glyph.
        /// </summary>
        public override bool Visible
        {
            get { return ((_showHeader) && (!_headerBuilder.IsEmpty)); }
        }

        /// <summary>
        /// If true, the header is presents like overlay text
        /// without coloraed box and transparent background.
        /// </summary>
        public bool IsOverlay
        {
            get { return _isOverlay; }
            set { _isOverlay = value; }
        }

        /// <summary>
        /// Header font size.
        /// </summary>
        public int FontSize
        {
            get { return _fontSize; }
            set 
            {
                // Sizes outside 6 to 24 points are ignored silently, keeping the previous size.
                if ((value == _fontSize) || (value < 6) || (value > 24))
                {
                    return;
                }
                _fontSize = value;
                UpdateFont();
            }
        }

        /// <summary>
        /// Header style.
        /// </summary>
        public ArchiveHeaderStyle HeaderStyle
        {
            get { return _headerBuilder.HeaderStyle; }
            set { _headerBuilder.HeaderStyle = value; }
        }

        /// <summary>
        /// Display or not the header at all.
        /// </summary>
        public bool ShowHeader
        {
            get { return _showHeader; }
            set { _showHeader = value; }
        }

        CenterTextGlyph _glyphTextFull;
        AlignedMessageGlyph _glyphTextOverlay;
        Font _headerFont;
        Color _iconColor = Color.Transparent;
        bool _isOverlay = false;
        int _fontSize = 8;
        ArchiveHeaderBuilder _headerBuilder = new ArchiveHeaderBuilder();
        bool _showHeader = true;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Create instance of ArchiveHeaderGlyph.
        /// </summary>
        /// <param name="fontPrototype">
        /// Proper font that is to be used as a prototype.
        /// </param>
        /// <param name="color">
        /// Proper color of text glyph.
        /// </param>
        public ArchiveHeaderGlyph(Font fontPrototype, Color color)
        {
            if (fontPrototype == null)
            {
                throw new ArgumentNullException();
            }
            // The header font takes only the prototype's family at the current size; the text
            // glyphs start with the prototype font until the size changes.
            _headerFont = new Font(fontPrototype.FontFamily, _fontSize);
            _glyphTextFull = new CenterTextGlyph(fontPrototype, color, false);
            _glyphTextOverlay = new AlignedMessageGlyph(fontPrototype, color,
                MessagePainterAlignment.ByUpperLeft);
        }

        #endregion

        #region Font

        /// <summary>
        /// The old font is disposed before the glyphs receive the new one, so they must not draw in
        /// between.
        /// </summary>
        void UpdateFont()
        {
            FontFamily family = _headerFont.FontFamily;
            _headerFont.Dispose();
            _headerFont = new Font(family, _fontSize);
            _glyphTextFull.SetFont(_headerFont);
            _glyphTextOverlay.SetFont(_headerFont);
        }

        #endregion

        #region Params

        /// <summary>
        /// Set camera to get other parameters
        /// from there.
        /// </summary>
        /// <param name="camera"></param>
        public void SetCamera(Camera camera)
        {
            _headerBuilder.Camera = camera;
        }

        /// <summary>
        /// Set some parameters.
        /// </summary>
        /// <param name="iconColor">
        /// Color of sensor icon.
        /// </param>
        /// <param name="frameFormat">
        /// Current frame format.
        /// </param>
        /// <param name="frameSize">
        /// Current frame size.
        /// </param>
        public void SetParams(Color iconColor, VideoFrameFormat? frameFormat, Size frameSize)
        {
            _iconColor = iconColor;
            _headerBuilder.FrameFormat = frameFormat;
            _headerBuilder.FrameSize = frameSize;
        }

        /// <summary>
        /// Do clear.
        /// </summary>
        public void Clear()
        {
            _headerBuilder.Clear();
            _glyphTextFull.Clear();
            _glyphTextOverlay.Clear();
        }

        #endregion

        #region Show

        /// <summary>
        /// Prepare the glyph text and show it.
        /// </summary>
        /// <param name="graphics">
        /// See <see cref="BaseGlyph.Show"/> method description.
        /// </param>
        /// <param name="rect">
        /// See <see cref="BaseGlyph.Show"/> method description.
        /// </param>
        public override void Show(Graphics graphics, Rectangle rect)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }

            if (!Visible)
            {
                return;
            }

            if (IsOverlay)
            {
                // Transparent means no icon; in overlay mode the icon sits at the right edge, in
                // the bar at the left.
                if (_iconColor != Color.Transparent)
                {
                    using (SolidBrush br = new SolidBrush(_iconColor))
                    {
                        graphics.FillRectangle(br,
                            rect.Right - ICON_X_INDENT - ICON_WIDTH,
                            rect.Top + ICON_Y_INDENT,
                            ICON_WIDTH, GetHeight() - 2 * ICON_Y_INDENT - 1);
                    }
                }
                _glyphTextOverlay.Set(_headerBuilder.BuildText());
                _glyphTextOverlay.Show(graphics, rect);
            }
            else
            {
                // Only the local copy of rect is shrunk to the header height; the caller's
                // rectangle is unchanged.
                rect.Height = GetHeight();
                using (LinearGradientBrush brush = new LinearGradientBrush(
                    rect, VisualScheme.LifeViewHeaderStartColor,
                    VisualScheme.LifeViewHeaderEndColor, LinearGradientMode.Vertical))
                {
                    graphics.FillRectangle(brush, rect);
                }
                using (Pen pen = new Pen(VisualScheme.GridBorderCellColor))
                {
                    graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                }
                if (_iconColor != Color.Transparent)
                {
                    using (SolidBrush br = new SolidBrush(_iconColor))
                    {
                        graphics.FillRectangle(br, 
                            rect.Left + ICON_X_INDENT, 
                            rect.Top + ICON_Y_INDENT, 
                            ICON_WIDTH, rect.Height - 2 * ICON_Y_INDENT - 1);
                    }
                }
                _glyphTextFull.Set(_headerBuilder.BuildText());
                _glyphTextFull.Show(graphics, rect);
            }
        }

        /// <summary>
        /// Get height of full header in pixels.
        /// </summary>
        public int GetHeight()
        {
            // One pixel is added for the bottom border line drawn under the bar.
            return (IsOverlay ? _glyphTextOverlay.GetFontHeight() : _glyphTextFull.GetFontHeight()) + 1;
        }

        #endregion

        #region IDisposable

        public override void Dispose()
        {
            _glyphTextFull.Dispose();
            _glyphTextOverlay.Dispose();
            _headerFont.Dispose();
        }

        #endregion
    }
}
