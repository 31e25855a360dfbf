/*
 * Holds the latest decoded picture of a frame and draws it into a cell, with zoom and pan. Set
 * decodes on the caller's thread and swaps the bitmap under a lock that Show, Close and the zoom
 * and move methods also take, so a picture is never disposed while it is being drawn. GetFitRect
 * places the picture in the last rectangle given to Set or Show, according to ImageStretchType.
 * GetZoomedRect enlarges that place by the zoom about its centre and shifts it by the offset.
 * SetZoom and Move change the zoom and the offset, and LimitOffset keeps the zoomed picture
 * covering its unzoomed place.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Mivolor.VMS.Client.WinForms
{
    /// <summary>
    /// The picture of a frame, decoded and drawn into a rectangle as the stretch type says, with
    /// zoom at a point and panning while zoomed. Frames are set from the reader's thread.
    /// </summary>
    public class VideoGlyph : BaseGlyph
    {
        /// <summary>
        /// Zoom steps by 1.5 up to this cap: 1, 1.5, 2.25, 3.375, 5.0625, about 7.59, then 8.
        /// </summary>
        public const float MaxZoom = 8;
        private const float ZOOM_STEP = 1.5f;

        /// <summary>
        /// Shared between the thread that sets frames and the thread that draws; Set, Close, Show
        /// and the zoom and move methods take it.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly Font _font;
        private Frame _frame;
        private Bitmap _image;
        private float _zoom = 1;

        /// <summary>
        /// How far the zoomed picture's centre lies from the centre of its unzoomed place.
        /// </summary>
        private PointF _offset;

        /// <summary>
        /// The last rectangle from Set or Show; the fit and zoom rectangles are computed from it.
        /// </summary>
        private Rectangle _rect;
        /// <summary>
        /// Where the zoom label was last drawn, for hit tests; it is empty when the picture is not
        /// zoomed.
        /// </summary>
        private Rectangle _zoomTextRect;

        public VideoGlyph(Font font)
        {
            _font = font;
        }

        public ImageStretchType ImageStretchType { get; set; }

        public bool PreferQualityNotSpeed { get; set; }

        /// <summary>
        /// Hardware decoding hints; pictures are JPEG, which is decoded in software.
        /// </summary>
        public bool UseDXVA { get; set; }

        public bool UseIntelDecoder { get; set; }

        public override bool Visible
        {
            get { return _image != null; }
        }

        /// <summary>
        /// A zoomed picture can be moved.
        /// </summary>
        public bool CanBeMoved
        {
            // At zoom 1 the offset limits are zero, so there is nothing to move.
            get { return _zoom > 1; }
        }

        /// <summary>
        /// Decodes the frame's picture.
        /// </summary>
        /// <returns>False when it cannot be decoded.</returns>
        public bool Set(Frame frame, Rectangle rect)
        {
            var videoFrame = frame as VideoFrame;
            if (videoFrame == null || videoFrame.Data == null)
            {
                return false;
            }

            Bitmap image;
            try
            {
                // Decoding happens outside the lock, so a slow decode does not hold up drawing.
                // The copy makes the bitmap independent of the stream, which GDI+ otherwise needs
                // kept open.
                using (var stream = new MemoryStream(videoFrame.Data))
                using (var decoded = new Bitmap(stream))
                {
                    image = new Bitmap(decoded);
                }
            }
            catch (ArgumentException)
            {
                // Bad data makes the Bitmap constructor throw ArgumentException, and the old
                // picture then stays.
                return false;
            }

            lock (_syncRoot)
            {
                if (_image != null)
                {
                    // The old picture is disposed under the lock, so Show never draws a disposed
                    // bitmap.
                    _image.Dispose();
                }
                _image = image;
                _frame = frame;
                _rect = rect;
            }
            return true;
        }

        public Frame GetCurrentFrame()
        {
            return _frame;
        }

        public void Close()
        {
            lock (_syncRoot)
            {
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
                _frame = null;
                // Runs inside the lock, so the zoom reset takes effect together with the picture
                // going away.
                ResetZoom();
            }
        }

        public Bitmap GetCurrentImageCopy()
        {
            lock (_syncRoot)
            {
                // Returns a copy, so the caller may keep or dispose it while new frames replace
                // the picture.
                return _image == null ? null : new Bitmap(_image);
            }
        }

        public Size GetCurrentImageSize()
        {
            lock (_syncRoot)
            {
                return _image == null ? Size.Empty : _image.Size;
            }
        }

        /// <summary>
        /// Where the picture was last drawn.
        /// </summary>
        public Rectangle GetImageRect()
        {
            lock (_syncRoot)
            {
                // Computed from the last rectangle and the current zoom, which is where Show last
                // drew the picture if nothing has changed since.
                return GetZoomedRect();
            }
        }

        public void ResetZoom()
        {
            _zoom = 1;
            _offset = PointF.Empty;
        }

        public bool ZoomIn(Point point)
        {
            // Returns false once at MaxZoom, because SetZoom ignores an unchanged zoom.
            return SetZoom(Math.Min(_zoom * ZOOM_STEP, MaxZoom), point);
        }

        public bool ZoomOut(Point point)
        {
            // Dividing could fall below 1, so the result is clamped; 1.5 / 1.5 gives 1, and
            // zooming out at 1 returns false.
            return SetZoom(Math.Max(_zoom / ZOOM_STEP, 1), point);
        }

        /// <summary>
        /// Moves a zoomed picture, as far as it still covers its unzoomed place.
        /// </summary>
        /// <returns>True when it moved.</returns>
        public bool Move(int dx, int dy)
        {
            lock (_syncRoot)
            {
                PointF old = _offset;
                // The step is added and then clamped, so dragging past an edge stops at that edge.
                _offset = new PointF(_offset.X + dx, _offset.Y + dy);
                LimitOffset();
                // False when clamping brought the offset back to where it was, for example at an
                // edge or at zoom 1.
                return _offset != old;
            }
        }

        public bool IsMouseOverZoomText(Point point)
        {
            return CanBeMoved && _zoomTextRect.Contains(point);
        }

        public override void Show(Graphics graphics, Rectangle rect)
        {
            lock (_syncRoot)
            {
                // Stored even when there is no picture, so the next Set or zoom uses the cell's
                // current size.
                _rect = rect;
                if (_image == null)
                {
                    return;
                }

                graphics.InterpolationMode = PreferQualityNotSpeed ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                GraphicsState state = graphics.Save();
                // Clipping keeps a zoomed picture larger than the cell from drawing outside it;
                // Restore then removes the clip.
                graphics.SetClip(rect);
                graphics.DrawImage(_image, GetZoomedRect());
                graphics.Restore(state);

                _zoomTextRect = Rectangle.Empty;
                if (CanBeMoved)
                {
                    // A label such as x2.3 in the top right corner, 3 pixels in, recorded for
                    // IsMouseOverZoomText.
                    string text = "x" + _zoom.ToString("0.0");
                    Size size = Size.Ceiling(graphics.MeasureString(text, _font));
                    _zoomTextRect = new Rectangle(rect.Right - size.Width - 3, rect.Top + 3, size.Width, size.Height);
                    graphics.FillRectangle(Brushes.Black, _zoomTextRect);
                    graphics.DrawString(text, _font, Brushes.White, _zoomTextRect.Location);
                }
            }
        }

        public override void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The picture's place in the rectangle before zoom.
        /// </summary>
        private Rectangle GetFitRect()
        {
            if (_image == null || _rect.Width <= 0 || _rect.Height <= 0)
            {
                return Rectangle.Empty;
            }

            Size size = _image.Size;
            // The largest scale that fits both sides: 640 x 480 in 320 x 320 gives min(0.5, 0.667)
            // = 0.5, so 320 x 240, centred 40 pixels from the top.
            float scale = Math.Min((float)_rect.Width / size.Width, (float)_rect.Height / size.Height);
            switch (ImageStretchType)
            {
                case ImageStretchType.OnlyResolution:
                    // Stretches to the whole rectangle, ignoring the aspect ratio.
                    return _rect;
                case ImageStretchType.None:
                    // Natural size, centred; a larger picture spills over and Show clips it.
                    scale = 1;
                    break;
                case ImageStretchType.FitInCell:
                    // Shrinks to fit but never enlarges; any other stretch type keeps the fitting
                    // scale.
                    scale = Math.Min(scale, 1);
                    break;
            }

            size = new Size((int)(size.Width * scale), (int)(size.Height * scale));
            return new Rectangle(_rect.Left + (_rect.Width - size.Width) / 2, _rect.Top + (_rect.Height - size.Height) / 2, size.Width, size.Height);
        }

        private Rectangle GetZoomedRect()
        {
            Rectangle fit = GetFitRect();
            float width = fit.Width * _zoom;
            float height = fit.Height * _zoom;
            // Centred on the fit rectangle and then shifted by the offset: a 320 x 240 fit at (0,
            // 40) at zoom 2 becomes 640 x 480 at (-160, -80) before the offset.
            return Rectangle.Round(new RectangleF(fit.Left + fit.Width / 2f - width / 2 + _offset.X, fit.Top + fit.Height / 2f - height / 2 + _offset.Y, width, height));
        }

        /// <summary>
        /// Zooms keeping the point of the picture under the given point in its place.
        /// </summary>
        private bool SetZoom(float zoom, Point point)
        {
            lock (_syncRoot)
            {
                // If there is no picture, or the zoom is unchanged (already at a limit), there is
                // nothing to do.
                if (_image == null || zoom == _zoom)
                {
                    return false;
                }

                Rectangle fit = GetFitRect();
                RectangleF old = GetZoomedRect();
                // The point's place as a fraction of the current picture, or 0.5 (the centre) when
                // the picture has no size.
                float u = old.Width > 0 ? (point.X - old.Left) / old.Width : 0.5f;
                float v = old.Height > 0 ? (point.Y - old.Top) / old.Height : 0.5f;
                _zoom = zoom;
                float width = fit.Width * zoom;
                float height = fit.Height * zoom;
                // The offset is chosen so that the same fraction lands under the point, making the
                // new left equal point.X - u * width. For a 320-wide fit at left 0, zooming from 1
                // to 2 at x = 80 gives u = 0.25, a new left of -80 and an offset of 80 - 160 + 320
                // - 160 = 80, inside ±160.
                _offset = new PointF(point.X - u * width + width / 2 - fit.Left - fit.Width / 2f, point.Y - v * height + height / 2 - fit.Top - fit.Height / 2f);
                // Near the edges, clamping can move the zoomed point away from under the cursor.
                LimitOffset();
                return true;
            }
        }

        private void LimitOffset()
        {
            Rectangle fit = GetFitRect();
            // How far the centre can move is half of each side's growth, which keeps the fit
            // rectangle covered: a fit width of 320 at zoom 2 allows ±160, and zoom 1 allows only
            // 0.
            float x = fit.Width * (_zoom - 1) / 2;
            float y = fit.Height * (_zoom - 1) / 2;
            _offset = new PointF(Math.Max(-x, Math.Min(x, _offset.X)), Math.Max(-y, Math.Min(y, _offset.Y)));
        }
    }
}
