namespace Mivolor.VMS.JalraVik.Archive
{
	using JalraVik.Properties;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using Client;
	using Client.WinForms;
	using Multimedia;
	using System.Windows.Forms;

	/// <summary>
	/// Multi-functional control for showing the archive data.
	/// Provides caption, video, ROI, audio, message, time.
	/// </summary>
	public class ArchivePaintControl : UserControl, IControlWithHeader, ICanBeDragged
	{
		#region Fields

		/// <summary>"Image cannot be empty" error may cause black image and hang if not treated carefully.</summary>
		private const int MAX_ERR_OR_NULL_FRAMES_IN_ROW = 5;

		#region Async thread

		private Guid _currentCameraIdAsync = Guid.Empty;

		private RectangleF _currentRoiAsync = RectangleF.Empty;

		private int _errOrNullFrameInRowCountAsync;

		private int _historyColorIndexAsync = -1;

		private string _frameUnpackErrorAsync;

		private AudioPlayerHelper _audioPlayerAsync;

		#endregion

		/// <summary>Whether audio should be played.</summary>
		private bool _playAudio;

		/// <summary>
		/// If set, disables user-defined profile settings and forces
		/// specific stretching settings.
		/// </summary>
		private ImageStretchType? _overrideStretchType;

		/// <summary>Alternative text to show if no data and no camera is available.</summary>
		private string _overrideEmptyText;

		private VideoGlyph _glyphVideo;

		private Guid _cameraId = Guid.Empty;

		private CenterTextGlyph _glyphMessage;

		private AnalyticsGlyph _glyphRoi;

		private ArchiveHeaderGlyph _glyphHeader;

		/// <summary>This painter does not stretch its contents, is like a usual painter.</summary>
		private MessagePainter _timePainter;

		/// <summary>Updated with the last paint time painter location.</summary>
		private Rectangle _timeRect;

		#endregion

		#region Constructors and Destructors

		/// <summary>Initializes a new instance of the ArchivePaintControl class.</summary>
		public ArchivePaintControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.InitializeComponent();

			this._glyphVideo = new VideoGlyph(this.Font);
			this._glyphMessage = new CenterTextGlyph(this.Font, VisualScheme.TextForeColor, true);
			this._glyphRoi = new AnalyticsGlyph(this.Font);
			this._glyphHeader = new ArchiveHeaderGlyph(this.Font, VisualScheme.CameraCellHeaderTextColor);
			this._timePainter = new MessagePainter(this.Font);

			this.MouseWheel += ArchivePaintControl_MouseWheel;
			this.BackColor = VisualScheme.BackgroundColor;

			if (!this.DesignMode)
			{
				ConfigureByProfile();
				ServerConnectionManager.ConfigurationChanged += this.ServerConnectionManager_ConfigurationChanged;
				UserProfileManager.StateChanged += this.UserProfileManager_StateChanged;
			}
		}

		#endregion

		#region Events

		/// <summary>Raised when header is left-clicked.</summary>
		public event EventHandler HeaderFocusedClick;

		/// <summary>Raised when time text is left-clicked.</summary>
		public event EventHandler TimeTextClick;

		#endregion

		#region Public properties

		/// <summary>Gets camera ID displayed.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Guid CameraID
		{
			get
			{
				return this._cameraId;
			}

			set
			{
				if (this._cameraId != value)
				{
					this._cameraId = value;
					// Passing a null frame closes the old camera's image and audio player before
					// the header is switched to the new camera.
					this.UpdateAsync((Frame)null, RectangleF.Empty);
					this.UpdateCaptionAndInvalidate();
					this.UpdateCanPlayAudio();
				}
			}
		}

		/// <summary>Overrides background color setting with forced visual scheme color.</summary>
		[Browsable(false)]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}

			set
			{
				// Any value assigned is replaced with the scheme color, so the background always
				// follows VisualScheme.
				base.BackColor = VisualScheme.BackgroundColor;
			}
		}
		
		/// <summary>Gets if header is visible and mouse is over it.</summary>
		[Browsable(false)]
		public bool IsMouseOverHeader
		{
			get
			{
				var mousePoint = this.PointToClient(Control.MousePosition);
				// The header counts as hit for every point at or above its bottom edge, including
				// points above the control.
				return this._glyphHeader.Visible && !(mousePoint.Y > this._glyphHeader.GetHeight());
			}
		}
		
		/// <summary>Gets if the control can be dragged, i.e. the image cannot be moved.</summary>
		[Browsable(false)]
		public bool CanBeDragged
		{
			get
			{
				return !this._glyphVideo.CanBeMoved;
			}
		}

		/// <summary>Gets if mouse cursor over zoom text.</summary>
		[Browsable(false)]
		public bool IsMouseOverZoomText
		{
			get
			{
				return this._glyphVideo.IsMouseOverZoomText(this.PointToClient(Control.MousePosition));
			}
		}

		/// <summary>Gets if mouse cursor over time text.</summary>
		[Browsable(false)]
		public bool IsMouseOverTimeText
		{
			get
			{
				return this._timeRect.Contains(this.PointToClient(Control.MousePosition));
			}
		}

		/// <summary>Forces a stretch type instead of the profile setting.</summary>
		[DefaultValue(null)]
		public ImageStretchType? OverrideStretchType
		{
			get
			{
				return this._overrideStretchType;
			}

			set
			{
				if (this._overrideStretchType != value)
				{
					this._overrideStretchType = value;
					this.ConfigureByProfile();
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>Updates the displayed frame, ROI and history color.</summary>
		public void UpdateAsync(Frame frame, RectangleF roi, int historyColorIndex = -1, bool audioPlayAllowedByState = false)
		{
			// One lock serializes camera switches, frame unpacking and audio player changes, so a
			// second caller cannot interleave with a half-applied update.
			lock (this._syncRootUpdate)
			{
				var cameraId = frame != null ? frame.CameraID : Guid.Empty;
				var cameraIdChanged = cameraId != this._currentCameraIdAsync;
				// A null frame never counts as an image change, so the last decoded image stays
				// set until the camera changes and Close is called.
				var imageChanged = frame != null && this._glyphVideo.GetCurrentFrame() != frame;
				var isAudioPlayerNeeded = audioPlayAllowedByState && this._playAudio;
				var historyColorIndexChanged = this._historyColorIndexAsync != historyColorIndex;

				// A ROI-only change repaints too, so the outline follows it.
				var needUiUpdate = imageChanged || cameraIdChanged || historyColorIndexChanged || roi != this._currentRoiAsync;

				if (cameraIdChanged)
				{
					this._currentCameraIdAsync = cameraId;
					// Closing on a camera switch keeps a frame or unpack error of the previous
					// camera from being shown under the new camera's header.
					this._glyphVideo.Close();
					this._errOrNullFrameInRowCountAsync = 0;
					this._frameUnpackErrorAsync = null;
				}

				this._currentRoiAsync = roi;

				if (imageChanged)
				{
					UnpackFrameAsync(frame);
				}
				
				// This runs on every update, not only on changes, so audio of each frame is queued
				// even when the image is unchanged.
				ConfigureAndPlayAudioAsync(isAudioPlayerNeeded, cameraIdChanged, frame);
				
				if (historyColorIndexChanged)
				{
					this._historyColorIndexAsync = historyColorIndex;
				}

				if (needUiUpdate)
				{
					this.Invalidate();
				}
			}
		}

		/// <summary>Gets an unsynchronized copy of currently displayed image.</summary>
		public Bitmap GetCurrentImageCopy()
		{
			return this._glyphVideo.GetCurrentImageCopy();
		}

		/// <summary>Gets unscaled size of currently displayed image (or empty if there's no image).</summary>
		public Size GetCurrentImageSize()
		{
			return this._glyphVideo.GetCurrentImageSize();
		}

		/// <summary>Applies one more zoom to the image.</summary>
		public void ZoomIn()
		{
			this.ZoomIn(new Point(this.ClientSize.Width / 2, this.ClientSize.Height / 2));
		}

		/// <summary>Applies one less zoom to the image.</summary>
		public void ZoomOut()
		{
			this.ZoomOut(new Point(this.ClientSize.Width / 2, this.ClientSize.Height / 2));
		}

		/// <summary>Resets any previous zoom.</summary>
		public void ResetZoom()
		{
			this._glyphVideo.ResetZoom();
			this.Invalidate();
		}

		/// <summary>Gets if audio can be played.</summary>
		public bool GetCanPlayAudio()
		{
			return this._canPlayAudio;
		}
		
		/// <summary>Just gets the current audio setting. IControlWithAudioManager supposed to do the rest.</summary>
		public bool GetPlayAudio()
		{
			return this._playAudio;
		}

		/// <summary>Sets if audio should be played. IControlWithAudioManager supposed to do the rest.</summary>
		/// <returns>True if value actually changed, else false.</returns>
		public bool SetPlayAudio(bool value)
		{
			// Audio can only be switched on while the camera allows it; a request to enable audio
			// on a camera without audio permission leaves the setting off and returns false.
			var trueValue = value && this._canPlayAudio;
			if (trueValue == this._playAudio)
			{
				return false;
			}

			this._playAudio = trueValue;
			return true;
		}

		/// <summary>Sets substitute text to show if there's no camera/image.</summary>
		public void OverrideEmptyText(string emptyText)
		{
			this._overrideEmptyText = emptyText;
			this.Invalidate();
		}

		#endregion

		#region Methods

		private void UpdateCanPlayAudio()
		{
			var camera = this._cameraId == Guid.Empty ? null : ServerConnectionManager.GetObject<Camera>(this._cameraId);
			var connection = (camera == null) ? null : ServerConnectionManager.GetConnectionByCameraId(camera.ID);
			// All four conditions must hold; missing camera, missing connection, disabled audio
			// receive or no CanViewAudio permission each turns audio off.
			if ((camera != null) && (connection != null) && camera.ReceiveAudio && connection.CanAccessCamera(camera.ID, AccessPermissions.CanViewAudio))
			{
				this._canPlayAudio = true;
				return;
			}

			this._canPlayAudio = false;
			// Losing the permission also clears the user's play setting, so it does not come back
			// on its own when access is restored.
			this._playAudio = false;
		}

		private void ZoomIn(Point mousePosition)
		{
			if (this._glyphVideo.ZoomIn(mousePosition))
			{
				this.Invalidate();
			}
		}

		private void ZoomOut(Point mousePosition)
		{
			if (this._glyphVideo.ZoomOut(mousePosition))
			{
				this.Invalidate();
			}
		}

		private void PreDispose()
		{
			// Passing a null frame makes UpdateAsync close the image and dispose the audio player
			// under the update lock before the handlers are detached.
			this.UpdateAsync(null, RectangleF.Empty);
			
			// If we're forced to stop painting without finishing current paint session,
			// this dispose() does not wait for any image change AND image decoding+painting to complete.
			// But desynchronizing, cloning, closing image may temporarily cost even more resources.
			
			if (!this.DesignMode)
			{
				// The managers are static, so without unsubscribing they would keep this control
				// referenced and keep calling into it after disposal.
				ServerConnectionManager.ConfigurationChanged -= this.ServerConnectionManager_ConfigurationChanged;
				UserProfileManager.StateChanged -= this.UserProfileManager_StateChanged;
			}
		}

		private void UnpackFrameAsync(Frame frame)
		{
			try
			{
				// success
				if (this._glyphVideo.Set(frame, this.GetClientRectNoCaption()))
				{
					this._errOrNullFrameInRowCountAsync = 0;
					this._frameUnpackErrorAsync = null;
					return;
				}

				// if not
				this.ProcessFrameUnpackError(frame, Resources.ArchivePaintControl_CannotUnpack);
			}
			catch (Exception ex)
			{
				this.ProcessFrameUnpackError(frame, ex.Message);
			}
		}

		private void ConfigureAndPlayAudioAsync(bool isAudioPlayerNeeded, bool audioPlayerReinitNeeded, Frame frame)
		{
			// The player is dropped when audio is not wanted or when the camera changed, so audio
			// from a previous camera never continues into the next one.
			if (!isAudioPlayerNeeded || audioPlayerReinitNeeded)
			{
				// can't just Reset it, need to re-init, even when no audio data remains
				if (this._audioPlayerAsync != null)
				{
					this._audioPlayerAsync.Dispose();
					this._audioPlayerAsync = null;
				}
			}

			// A player is created lazily, only once a frame with audio arrives, so cells without
			// audio never hold one.
			if (isAudioPlayerNeeded && frame != null && frame.AudioFrames.Count > 0)
			{
				if (this._audioPlayerAsync == null)
				{
					this._audioPlayerAsync = new AudioPlayerHelper();
				}

				this._audioPlayerAsync.PlayAsyncSafe(frame.AudioFrames);
			}
		}

		private void ProcessFrameUnpackError(Frame frame, string errorMessage)
		{
			// The counter is reset by a successful Set and by a camera switch, so a run of failures
			// keeps adding up across frames of the same camera.
			this._errOrNullFrameInRowCountAsync++;
			
			// do not show consequent errors
			if (frame.IsEssential || this._errOrNullFrameInRowCountAsync >= MAX_ERR_OR_NULL_FRAMES_IN_ROW)
			{
				this._glyphVideo.Close();
				this._frameUnpackErrorAsync = errorMessage;
			}
		}

		/// <summary>Determines if caption pane is in game and returns base rect without it.</summary>
		private Rectangle GetClientRectNoCaption()
		{
			var captionHeight = this.GetCaptionHeight();
			// The extra pixel keeps a one-line gap between a separate header and the image; with
			// no caption the image starts at y = 1.
			return new Rectangle(0, captionHeight + 1, this.Width, this.Height - captionHeight - 1);
		}

		/// <summary>Determines caption height.</summary>
		private int GetCaptionHeight()
		{
			// An overlaid header takes no space of its own, so the video uses the full height
			// under it.
			return (!this._glyphHeader.ShowHeader || !this.IsCameraSet || this._glyphHeader.IsOverlay) ? 0 : this._glyphHeader.GetHeight();
		}
		
		#region Paint

		private void PaintCaption(Graphics graphics, int historyColorIndex, VideoFrameFormat? frameFormat, Size frameSize)
		{
			// The color comes from the stored index, not from the parameter.
			this._glyphHeader.SetParams(HistoryColorHelper.GetColorByIndex(this._historyColorIndexAsync), frameFormat, frameSize);
			this._glyphHeader.Show(graphics, this.ClientRectangle);
		}
		
		private void PaintBitmap(Graphics graphics, int headerHeight, ref string errorMessage, out Size frameSize)
		{
			frameSize = Size.Empty;

			try
			{
				frameSize = this._glyphVideo.GetCurrentImageSize();
				this._glyphVideo.Show(graphics, this.GetClientRectNoCaption());
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		private void PaintRoi(Graphics graphics, RectangleF roi, bool isFrameNull)
		{
			// With no frame the ROI is cleared so an old outline is not drawn over the empty-state
			// message.
			if (roi == RectangleF.Empty || isFrameNull)
			{
				this._glyphRoi.Clear();
			}
			else
			{
				this._glyphRoi.SetRoiRects(new[] { roi });
			}

			var imageRect = this._glyphVideo.GetImageRect();
			this._glyphRoi.Show(graphics, imageRect);
		}

		private void ConfigureAndPaintMessage(Graphics graphics, Frame frame, string errorMessage)
		{
			var hasError = !string.IsNullOrEmpty(errorMessage);
			var isFrameNull = (frame == null);
			
			if (hasError)
			{
				this._glyphMessage.Set(string.Format(Resources.ArchivePaintControl_ErrorX1, errorMessage));
			}
			else if (!this.IsCameraSet)
			{
				// The override text replaces only the no-camera message; errors still win over it.
				this._glyphMessage.Set(_overrideEmptyText ?? Resources.ArchivePaintControl_NoCameraSet);
			}
			else if (isFrameNull)
			{
				this._glyphMessage.Set(Resources.ArchivePaintControl_NoDataToShow);
			}
			else
			{
				this._glyphMessage.Clear();
			}

			this._glyphMessage.Show(graphics, this.ClientRectangle);
		}

		/// <summary>Configures mouse cursor according to the control state.</summary>
		private void ConfigureCursor()
		{
			var cursor = Cursors.Default;
			if (this.IsMouseOverZoomText || this.IsMouseOverTimeText)
			{
				cursor = Cursors.Hand;
			}
			else if (this._glyphVideo.CanBeMoved)
			{
				cursor = Cursors.NoMove2D;
			}

			if (this.Cursor != cursor)
			{
				this.Cursor = cursor;
			}
		}

		/// <summary>Prepares text for time painter and shows it.</summary>
		private void PaintTime(Graphics graphics, Frame frame)
		{
			if (frame == null)
			{
				// The empty rect keeps time clicks from hitting where no time is drawn.
				this._timeRect = Rectangle.Empty;
				return;
			}

			this._timePainter.Reset();
			this._timePainter.AddStringIfNotEmpty(frame.Time.ToShortDateString() + " " + frame.Time.ToLongTimeWithMs());
			this._timeRect = this._timePainter.Paint(graphics, this.ClientRectangle, MessagePainterAlignment.BottomLeft, true);
		}

		#endregion
		
		/// <summary>Sets camera-specific header graphical params and invalidates the control.</summary>
		private void UpdateCaptionAndInvalidate()
		{
			var camera = this._cameraId == Guid.Empty ? null : ServerConnectionManager.GetObject<Camera>(this._cameraId);
			this._glyphHeader.SetCamera(camera);

			this._glyphVideo.UseDXVA = camera != null && camera.ClientUseDXVA && UserProfileManager.CurrentProfile.AllowDXVA;
			this._glyphVideo.UseIntelDecoder = camera != null && camera.UseIntelDecoder;

			this.Invalidate();
		}

		private void ConfigureByProfile()
		{
			// An override wins over the profile for stretching only; the other settings always
			// come from the profile.
			var trueStretchType = this._overrideStretchType.HasValue ? this._overrideStretchType.Value : UserProfileManager.CurrentProfile.ImageStretchType;
			var changed =
				(this._glyphVideo.ImageStretchType != trueStretchType) ||
				(this._glyphVideo.PreferQualityNotSpeed != UserProfileManager.CurrentProfile.PreferQualityNotSpeed) ||
				(this._glyphHeader.IsOverlay != UserProfileManager.CurrentProfile.CellHeaderOverlay) ||
				(this._glyphHeader.FontSize != UserProfileManager.CurrentProfile.CellHeaderFontSize) ||
				(this._glyphHeader.HeaderStyle != UserProfileManager.CurrentProfile.ArchiveHeaderStyle) ||
				(this._glyphHeader.ShowHeader != UserProfileManager.CurrentProfile.ShowCellHeaders);

			// Invalidate is skipped when nothing changed, since profile state events may fire for
			// unrelated settings.
			if (!changed)
			{
				return;
			}
			
			this._glyphVideo.ImageStretchType = trueStretchType;
			this._glyphVideo.PreferQualityNotSpeed = UserProfileManager.CurrentProfile.PreferQualityNotSpeed;
			this._glyphHeader.IsOverlay = UserProfileManager.CurrentProfile.CellHeaderOverlay;
			this._glyphHeader.FontSize = UserProfileManager.CurrentProfile.CellHeaderFontSize;
			this._glyphHeader.HeaderStyle = UserProfileManager.CurrentProfile.ArchiveHeaderStyle;
			this._glyphHeader.ShowHeader = UserProfileManager.CurrentProfile.ShowCellHeaders;
			this.Invalidate();
		}

		/// <summary>Remembers whether the control was focused when the mouse was pressed.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// set before OnClick.
			this._mouseDownWhenControlActive = this.Focused;
			base.OnMouseDown(e);
		}

		/// <summary>Just paints the glyph.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Paint reads the fields written by UpdateAsync without the lock, taking each value
			// once into a local so that one paint uses the same values throughout.
			var currentFrame = this._glyphVideo.GetCurrentFrame();
			var currentRoi = this._currentRoiAsync;
			var errorMessage = this._frameUnpackErrorAsync;
			var historyColorIndex = this._historyColorIndexAsync;
			var headerHeight = this.GetCaptionHeight();

			VideoFrameFormat? frameFormat = currentFrame == null ? (VideoFrameFormat?)null : currentFrame.Format;
			var frameSize = Size.Empty;
			// The bitmap is painted first so that the header, ROI, message and time are drawn over
			// it; its size is then passed to the header.
			this.PaintBitmap(e.Graphics, headerHeight, ref errorMessage, out frameSize);
			this.PaintCaption(e.Graphics, historyColorIndex, frameFormat, frameSize);
			this.PaintRoi(e.Graphics, currentRoi, (currentFrame == null));
			// The message uses the painting error when one occurred, otherwise the stored unpack
			// error.
			this.ConfigureAndPaintMessage(e.Graphics, currentFrame, errorMessage);

			this.ConfigureCursor();
			this.PaintTime(e.Graphics, currentFrame);
		}

		/// <summary>Base click allowed only if control is active and clicked on camera position.</summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			// Header clicks take priority over zoom and time text, which lie under the header
			// while it is overlaid.
			if (e.Button == MouseButtons.Left && this.IsMouseOverHeader && this._mouseDownWhenControlActive)
			{
				Common.RaiseEvent(this, this.HeaderFocusedClick);
			}
			else if (e.Button == MouseButtons.Left && this.IsMouseOverZoomText)
			{
				this.ResetZoom();
			}
			else if (e.Button == MouseButtons.Left && this.IsMouseOverTimeText)
			{
				Common.RaiseEvent(this, this.TimeTextClick);
			}

			base.OnMouseClick(e);
		}

		#endregion

		#region Private methods, event handlers

		private void ServerConnectionManager_ConfigurationChanged(object sender, ConfigurationChangeEventArgs args)
		{
			// Only changes to this cell's camera refresh the header and decoder settings.
			var weHaveCamera = this.IsCameraSet && args.ContainsOperationWithObjectID(this.CameraID);

			if (!weHaveCamera)
			{
				return;
			}

			UpdateCaptionAndInvalidate();
		}

		private void ArchivePaintControl_MouseWheel(object sender, MouseEventArgs e)
		{
			if (!this.IsCameraSet)
			{
				return;
			}

			// A zero delta counts as zoom out.
			if (e.Delta > 0)
			{
				this.ZoomIn(this.PointToClient(Control.MousePosition));
			}
			else
			{
				this.ZoomOut(this.PointToClient(Control.MousePosition));
			}
		}

		private Point _moveFrom;

		private void ArchivePaintControl_MouseDown(object sender, MouseEventArgs e)
		{
			this._moveFrom = e.Location;
		}
		
		private void ArchivePaintControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The glyph must be visible and movable before a drag can pan the image.
				if (this._glyphVideo.Visible &&
					this._glyphVideo.CanBeMoved &&
					this._glyphVideo.Move(e.X - this._moveFrom.X, e.Y - this._moveFrom.Y))
				{
					this.Invalidate();
				}

				// The anchor follows the mouse on every move, so each Move gets only the step
				// since the last event.
				this._moveFrom = e.Location;
			}

			this.ConfigureCursor();
		}

		private void UserProfileManager_StateChanged(object sender, EventArgs e)
		{
			this.ConfigureByProfile();
		}

		#region Dispose and InitializeComponent
		
		private object _syncRootUpdate = new object();

		private bool _canPlayAudio;

		private bool _mouseDownWhenControlActive;

		/// <summary>Required designer variable.</summary>
		private IContainer components = null;
		
		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.PreDispose();
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ForeColor = Color.WhiteSmoke;
			this.Name = "ArchivePaintControl";
			this.Size = new Size(378, 304);
			this.MouseDown += this.ArchivePaintControl_MouseDown;
			this.MouseMove += this.ArchivePaintControl_MouseMove;

			this.ResumeLayout(false);
		}

		#endregion

		private bool IsCameraSet
		{
			get
			{
				return this.CameraID != Guid.Empty;
			}
		}
		#endregion
	}
}
