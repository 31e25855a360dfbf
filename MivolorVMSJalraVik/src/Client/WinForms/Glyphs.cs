/*
 * Overlays that a control paints over a video cell, each drawn by Show into the rectangle it is
 * given. BaseGlyph is the common base with Visible and Dispose. TextGlyph holds a text, a font and
 * a colour and draws them through a StringFormat built by its subclasses for centred or top- or
 * bottom-left placement, and it disposes that format. MessagePainter collects lines and draws them
 * as one block on a half-transparent box in a corner, returning that box. AnalyticsGlyph scales
 * regions given as fractions of the picture to the picture's rectangle and outlines them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Mivolor.VMS.Client.WinForms
{
    /// <summary>
    /// Something a control draws over its area.
    /// </summary>
    public abstract class BaseGlyph : IDisposable
    {
        public virtual bool Visible
        {
            // Glyphs with no state of their own always count as visible.
            get { return true; }
        }

        public abstract void Show(Graphics graphics, Rectangle rect);

        public virtual void Dispose()
        {
        }
    }

    public enum MessagePainterAlignment
    {
        /// <summary>
        /// ByUpperLeft places a block at the top of the rectangle and BottomLeft at the bottom,
        /// both at the left.
        /// </summary>
        ByUpperLeft,
        BottomLeft
    }

    public interface IControlWithHeader
    {
        bool IsMouseOverHeader { get; }
    }

    /// <summary>
    /// A text drawn in a rectangle with its font, colour and alignment.
    /// </summary>
    public abstract class TextGlyph : BaseGlyph
    {
        private readonly Color _color;
        private readonly StringFormat _format;
        /// <summary>
        /// Not readonly, because SetFont swaps it; the font belongs to the caller and is not
        /// disposed here.
        /// </summary>
        private Font _font;
        /// <summary>
        /// Never null, so Visible and DrawString need no null check.
        /// </summary>
        private string _text = string.Empty;

        protected TextGlyph(Font font, Color color, StringFormat format)
        {
            _font = font;
            _color = color;
            _format = format;
        }

        public override bool Visible
        {
            get { return _text.Length > 0; }
        }

        public void Set(string text)
        {
            // A null text clears the glyph rather than storing null.
            _text = text ?? string.Empty;
        }

        public void Clear()
        {
            _text = string.Empty;
        }

        public void SetFont(Font font)
        {
            _font = font;
        }

        public int GetFontHeight()
        {
            return _font.Height;
        }

        public override void Show(Graphics graphics, Rectangle rect)
        {
            if (Visible)
            {
                using (var brush = new SolidBrush(_color))
                {
                    // Insets 3 pixels on each side, on the copy of the rectangle passed by value.
                    rect.Inflate(-3, 0);
                    graphics.DrawString(_text, _font, brush, rect, _format);
                }
            }
        }

        public override void Dispose()
        {
            // Only the format is disposed, because the subclass constructor created it for this
            // glyph alone.
            _format.Dispose();
        }
    }

    /// <summary>
    /// A text in the middle of the rectangle.
    /// </summary>
    public class CenterTextGlyph : TextGlyph
    {
        /// <param name="multiline">False keeps the text on one line, cut with an ellipsis.</param>
        public CenterTextGlyph(Font font, Color color, bool multiline)
            : base(font, color, new StringFormat(multiline ? 0 : StringFormatFlags.NoWrap)
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            })
        {
        }
    }

    /// <summary>
    /// A line of text at the top or the bottom left of the rectangle.
    /// </summary>
    public class AlignedMessageGlyph : TextGlyph
    {
        public AlignedMessageGlyph(Font font, Color color, MessagePainterAlignment alignment)
            : base(font, color, new StringFormat(StringFormatFlags.NoWrap)
            {
                Alignment = StringAlignment.Near,
                LineAlignment = alignment == MessagePainterAlignment.ByUpperLeft ? StringAlignment.Near : StringAlignment.Far,
                Trimming = StringTrimming.EllipsisCharacter
            })
        {
        }
    }

    /// <summary>
    /// Lines of text on a dark box in a corner of a rectangle.
    /// </summary>
    public class MessagePainter
    {
        /// <summary>
        /// Gap in pixels between the box and the rectangle's left edge and its top or bottom edge.
        /// </summary>
        private const int MARGIN = 3;
        private readonly Font _font;
        private readonly List<string> _lines = new List<string>();

        public MessagePainter(Font font)
        {
            _font = font;
        }

        public void Reset()
        {
            _lines.Clear();
        }

        public void AddStringIfNotEmpty(string line)
        {
            // Null and empty lines are skipped, so they leave no blank line in the block.
            if (!string.IsNullOrEmpty(line))
            {
                _lines.Add(line);
            }
        }

        /// <returns>Where the text was drawn.</returns>
        public Rectangle Paint(Graphics graphics, Rectangle rect, MessagePainterAlignment alignment, bool drawBackground)
        {
            if (_lines.Count == 0)
            {
                // With no lines nothing is drawn, and the empty rectangle tells the caller that no
                // area was used.
                return Rectangle.Empty;
            }

            string text = string.Join(Environment.NewLine, _lines);
            // Rounded up so the box covers the whole text.
            Size size = Size.Ceiling(graphics.MeasureString(text, _font));
            // ByUpperLeft puts the box at top + 3. Otherwise the box's bottom sits 3 pixels above
            // the rectangle's bottom, so a 20-pixel-high text in a rectangle ending at 200 starts
            // at 177.
            var box = new Rectangle(rect.Left + MARGIN, alignment == MessagePainterAlignment.ByUpperLeft ? rect.Top + MARGIN : rect.Bottom - MARGIN - size.Height, size.Width, size.Height);
            if (drawBackground)
            {
                // Alpha 128 of 255 gives black at about half opacity, so the picture shows
                // through.
                using (var background = new SolidBrush(Color.FromArgb(128, Color.Black)))
                {
                    graphics.FillRectangle(background, box);
                }
            }
            graphics.DrawString(text, _font, Brushes.White, box.Location);
            return box;
        }
    }

    /// <summary>
    /// The regions of interest, given as parts (0 to 1) of the picture, drawn over it.
    /// </summary>
    public class AnalyticsGlyph : BaseGlyph
    {
        /// <summary>
        /// Starts empty, not null, so Visible and Show work before any set.
        /// </summary>
        private RectangleF[] _rois = new RectangleF[0];

        public AnalyticsGlyph(Font font)
        {
        }

        public override bool Visible
        {
            get { return _rois.Length > 0; }
        }

        public void Clear()
        {
            _rois = new RectangleF[0];
        }

        public void SetRoiRects(RectangleF[] rois)
        {
            // A null array clears the regions instead of storing null.
            _rois = rois ?? new RectangleF[0];
        }

        public override void Show(Graphics graphics, Rectangle imageRect)
        {
            using (var pen = new Pen(Color.Yellow, 2))
            {
                foreach (RectangleF roi in _rois)
                {
                    // Fractions are scaled to the picture: a region (0.25, 0.5, 0.5, 0.25) in a
                    // 400 x 300 picture at (10, 20) becomes a rectangle at (110, 170) sized 200 x
                    // 75.
                    graphics.DrawRectangle(pen, imageRect.Left + roi.Left * imageRect.Width, imageRect.Top + roi.Top * imageRect.Height, roi.Width * imageRect.Width, roi.Height * imageRect.Height);
                }
            }
        }
    }
}
