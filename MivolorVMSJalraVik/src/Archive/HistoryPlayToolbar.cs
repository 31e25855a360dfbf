/*
 * Drives archive playback from a ToolStrip. Most buttons forward clicks to a HistoryControl, the
 * speed button opens an ArchiveSpeedForm that writes the chosen speed to an ArchiveReaderControl,
 * and the rewind slider takes over direction and speed while it is held. Until SetHistoryControls
 * attaches both controls, ShowButtons keeps every item whose handler uses them disabled. After
 * that, each StateChanged from the history control recomputes enablement and each SpeedChanged
 * from the reader refreshes the speed text. Resize switches to a compact layout below SHORT_WIDTH.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik.Archive
{
	/// <summary>
	/// Панель для воспроизведения архива.
	/// </summary>
	public class HistoryPlayToolbar : ToolStrip
	{
		/// <summary>
		/// Toolbar width in pixels below which the camera button shows only its image and the
		/// rewind label is hidden.
		/// </summary>
		private const int SHORT_WIDTH = 605;	// ширина панели, при которой на кнопке выбора камеры отображается только кнопка без слова камера.

		/// <summary>
		/// Speed to restore when the rewind slider is released; zero means nothing is saved.
		/// </summary>
		private double			_preRewindSpeed;
		/// <summary>
		/// Target of every click handler; null until SetHistoryControls, and ShowButtons keys all
		/// enablement on it.
		/// </summary>
		private HistoryControl	_historyControl;
		/// <summary>
		/// Rewind reads PlayState and writes Speed here directly, while direction changes go
		/// through _historyControl.
		/// </summary>
		private ArchiveReaderControl _archiveReader;

		private IContainer components;
		private ToolStripButton buttonReinit;
		private ToolStripSeparator separatorPreSequence;
		private ToolStripButton buttonPrevSequence;
		private ToolStripButton buttonPlayBack;
		private ToolStripButton buttonPause;
		private ToolStripButton buttonPlayForward;
		private ToolStripButton buttonNextSequence;
		private ToolStripSeparator separatorPreFrame;
		private ToolStripButton buttonPrevFrame;
		private ToolStripButton buttonNextFrame;
		private ToolStripSeparator separatorPreSpeed;
		private ToolStripButton buttonSpeed;
		private ToolStripSeparator separatorPreQuickRewind;
		private ToolStripLabel labelRewind;
		private ArchivePlayerTrackbarItem trackBarRewind;
		private ToolStripButton buttonGoTo;
		private ToolStripButton buttonSelectProfile;
		private ToolStripSeparator separatorPreSelectProfile;
		private ToolStripSplitButton buttonSelectCamera;
		private ToolStripMenuItem buttonSelectCameraDrop;
		private ToolStripSeparator separatorDrop;
		private ToolStripMenuItem buttonClearCameraDrop;

		#region Constructors

		/// <summary>
		/// With no controls attached yet, ShowButtons disables every item whose handler would
		/// dereference them.
		/// </summary>
		public HistoryPlayToolbar()
		{
			InitializeComponent();
			ShowButtons();
		}

		#endregion

		#region Interface

		/// <summary>
		/// State changes from the history control re-run ShowButtons, and reader speed changes
		/// refresh the speed button text.
		/// </summary>
		public void SetHistoryControls( HistoryControl historyControl, ArchiveReaderControl archiveReader )
		{
			// Both are required, and the check runs before any field is changed.
			if ( historyControl == null || archiveReader == null )
			{
				throw new ArgumentNullException();
			}

			_historyControl = historyControl;
			_historyControl.StateChanged += new EventHandler( historyControl_StateChanged );
			_archiveReader = archiveReader;
			_archiveReader.SpeedChanged += new EventHandler( ArchiveReader_SpeedChanged );
			// The reader must be set before ShowSpeed, which reads its speed. The constructor
			// therefore skips it.
			ShowSpeed();

			ShowButtons();
		}
		#endregion

		/// <summary>
		/// Navigation, speed and rewind items depend only on whether a control is attached. Camera
		/// selection and the three play buttons also need the matching Can property, so an attached
		/// control with CanPause false leaves pause disabled while the frame buttons stay enabled.
		/// </summary>
		private void ShowButtons()
		{
			bool enabled = ( _historyControl != null );
			// Short-circuit keeps the Can properties unread while no control is attached.
			bool selectCameraEnabled = ( enabled && _historyControl.CanSelectCamera );
			bool playForwardEnabled = ( enabled && _historyControl.CanPlayForward );
			bool playBackwardEnabled = ( enabled && _historyControl.CanPlayBackward );
			bool pauseEnabled = ( enabled && _historyControl.CanPause );

			buttonSelectCameraDrop.Enabled = selectCameraEnabled;
			buttonClearCameraDrop.Enabled = selectCameraEnabled;
			buttonSelectCamera.Enabled = selectCameraEnabled;
			buttonSelectProfile.Enabled = enabled;
			buttonGoTo.Enabled = enabled;
			buttonReinit.Enabled = enabled;

			buttonPrevSequence.Enabled = enabled;
			buttonPlayBack.Enabled = playBackwardEnabled;
			buttonPause.Enabled = pauseEnabled;
			buttonPlayForward.Enabled = playForwardEnabled;
			buttonNextSequence.Enabled = enabled;
			buttonPrevFrame.Enabled = enabled;
			buttonNextFrame.Enabled = enabled;

			buttonSpeed.Enabled = enabled;

			labelRewind.Enabled = enabled;
			trackBarRewind.Enabled = enabled;
		}

		/// <summary>
		/// Called on each slider change. On release the saved speed comes back and playback pauses.
		/// While the slider is held, the speed is saved only on the first move, direction switches
		/// only when it differs, and the speed follows the slider.
		/// </summary>
		private void Rewind()
		{
			if ( !trackBarRewind.IsRewinding )
			{
				// Example: playing at 2.0, dragging to +8 saves 2.0 and sets 8, and releasing
				// restores 2.0 and pauses. A release with no saved speed only pauses.
				if ( _preRewindSpeed != 0 )
				{
					_archiveReader.Speed = _preRewindSpeed;
					_preRewindSpeed = 0;
				}
				_archiveReader.Pause();
			}
			else
			{
				if ( trackBarRewind.IsRewindingForward )
				{
					// Saving only while zero keeps the speed from before the drag, not a slider
					// speed set by an earlier move of the same drag.
					if ( _preRewindSpeed == 0 )
					{
						_preRewindSpeed = _archiveReader.Speed;
					}
					// Checking PlayState keeps PlayForward from being called again on every slider
					// move once playback already runs forward.
					if ( _archiveReader.PlayState != ArchivePlayState.Forward )
					{
						_historyControl.PlayForward();
					}
				}
				else if ( trackBarRewind.IsRewindingBackward )
				{
					if ( _preRewindSpeed == 0 )
					{
						_preRewindSpeed = _archiveReader.Speed;
					}
					if ( _archiveReader.PlayState != ArchivePlayState.Backward )
					{
						_historyControl.PlayBackward();
					}
				}
				// The slider's sign gives the direction and the reader gets the magnitude, so a
				// rewind speed of -4 means backward play at 4.
				if ( _archiveReader.Speed != Math.Abs( trackBarRewind.RewindSpeed ) )
				{
					_archiveReader.Speed = Math.Abs( trackBarRewind.RewindSpeed );
				}
			}
		}

		private void ShowSpeed()
		{
			// Needs _archiveReader set, so it runs only after SetHistoryControls or from the
			// reader's own event.
			double speed = _archiveReader.Speed;
			// Two decimals under 10, one from 10 up: 2.5 shows "2.50x", 16 shows "16.0x".
			buttonSpeed.Text = ( speed >= 10.0 ? speed.ToString( "f1" ) : speed.ToString( "f2" ) ) + "x";
		}

		private void buttonSpeed_Click( object sender, EventArgs e )
		{
			// The form is anchored at the horizontal middle of the button's top edge, converted
			// from toolbar to screen coordinates.
			System.Drawing.Point p = buttonSpeed.Bounds.Location;
			p.X += buttonSpeed.Bounds.Width / 2;
			p = this.PointToScreen( p );

			// A new form is created on each click, seeded with the current speed; its SpeedChanged
			// event is how a chosen value reaches the reader.
			ArchiveSpeedForm f = new ArchiveSpeedForm( _archiveReader.Speed );
			f.SpeedChanged += new EventHandler( speedForm_SpeedChanged );
			f.Show( p );
		}

		private void speedForm_SpeedChanged( object sender, EventArgs e )
		{
			// The sender is always an ArchiveSpeedForm, since this handler is attached only in
			// buttonSpeed_Click.
			double speed = ( sender as ArchiveSpeedForm ).Speed;
			// Writing only on a change leaves the reader untouched when the form reports the speed
			// it already has.
			if ( speed != _archiveReader.Speed )
			{
				_archiveReader.Speed = speed;
			}
		}
		private void HistoryPlayToolbar_Resize( object sender, EventArgs e )
		{
			// Example: at width 600 with the camera button in ImageAndText, isShort is true and
			// isImage false, so the button turns image-only and the label hides. Growing back to
			// 610 reverses both.
			bool isShort = this.Width < SHORT_WIDTH;
			bool isImage = ( buttonSelectCamera.DisplayStyle == ToolStripItemDisplayStyle.Image );

			// Only a change across the threshold touches the items, so ordinary resizes leave them
			// alone.
			if ( isShort != isImage )
			{
				buttonSelectCamera.DisplayStyle = ( isShort ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText );
				labelRewind.Visible = !isShort;
			}
		}
		private void historyControl_StateChanged( object sender, EventArgs e )
		{
			ShowButtons();
		}
		private void buttonSelectCamera_ButtonClick( object sender, EventArgs e )
		{
			_historyControl.SelectCamera();
		}
		private void buttonSelectCameraDrop_Click( object sender, EventArgs e )
		{
			_historyControl.SelectCamera();
		}
		private void buttonClearCameraDrop_Click( object sender, EventArgs e )
		{
			_historyControl.ClearCamera();
		}
		private void buttonSelectProfile_Click( object sender, EventArgs e )
		{
			_historyControl.SelectViewProfile();
		}
		private void buttonGoTo_Click( object sender, EventArgs e )
		{
			_historyControl.GoToDateTime();
		}
		private void buttonReinit_Click( object sender, EventArgs e )
		{
			_historyControl.ReInit();
		}
		private void buttonPrevSequence_Click( object sender, EventArgs e )
		{
			_historyControl.PreviousSequence();
		}
		private void buttonPlayBack_Click( object sender, EventArgs e )
		{
			_historyControl.PlayBackward();
		}
		private void buttonPause_Click( object sender, EventArgs e )
		{
			_historyControl.Pause();
		}
		private void buttonPlayForward_Click( object sender, EventArgs e )
		{
			_historyControl.PlayForward();
		}
		private void buttonNextSequence_Click( object sender, EventArgs e )
		{
			_historyControl.NextSequence();
		}
		private void buttonPrevFrame_Click( object sender, EventArgs e )
		{
			_historyControl.PreviousFrame();
		}
		private void buttonNextFrame_Click( object sender, EventArgs e )
		{
			_historyControl.NextFrame();
		}
		/// <summary>
		/// Обновляет скорость воспроизведения архива, если пользователь изменил скорость перемотки.
		/// </summary>
		private void trackBarRewind_RewindSpeedChanged( object sender, EventArgs e )
		{
			Rewind();
		}
		/// <summary>
		/// Обновляет скорость воспроизведения архива на кнопке, если ее изменили не с панели.
		/// </summary>
		private void ArchiveReader_SpeedChanged( object sender, EventArgs e )
		{
			ShowSpeed();
		}
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Item text, images and layout come from this class's resources under each item's name.
		/// The Items order fixes left-to-right placement, from the camera split button to the
		/// rewind slider. The Resize handler is attached here so the compact layout follows width
		/// changes.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof( HistoryPlayToolbar ) );
			this.buttonReinit = new ToolStripButton();
			this.separatorPreSequence = new ToolStripSeparator();
			this.buttonPrevSequence = new ToolStripButton();
			this.buttonPlayBack = new ToolStripButton();
			this.buttonPause = new ToolStripButton();
			this.buttonPlayForward = new ToolStripButton();
			this.buttonNextSequence = new ToolStripButton();
			this.separatorPreFrame = new ToolStripSeparator();
			this.buttonPrevFrame = new ToolStripButton();
			this.buttonNextFrame = new ToolStripButton();
			this.separatorPreSpeed = new ToolStripSeparator();
			this.buttonSpeed = new ToolStripButton();
			this.separatorPreQuickRewind = new ToolStripSeparator();
			this.labelRewind = new ToolStripLabel();
			this.buttonGoTo = new ToolStripButton();
			this.buttonSelectProfile = new ToolStripButton();
			this.separatorPreSelectProfile = new ToolStripSeparator();
			this.buttonSelectCamera = new ToolStripSplitButton();
			this.buttonSelectCameraDrop = new ToolStripMenuItem();
			this.separatorDrop = new ToolStripSeparator();
			this.buttonClearCameraDrop = new ToolStripMenuItem();
			this.trackBarRewind = new ArchivePlayerTrackbarItem();
			this.SuspendLayout();
			// 
			// buttonReinit
			// 
			this.buttonReinit.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonReinit, "buttonReinit" );
			this.buttonReinit.Name = "buttonReinit";
			this.buttonReinit.Click += new EventHandler( this.buttonReinit_Click );
			// 
			// separatorPreSequence
			// 
			this.separatorPreSequence.Name = "separatorPreSequence";
			resources.ApplyResources( this.separatorPreSequence, "separatorPreSequence" );
			// 
			// buttonPrevSequence
			// 
			this.buttonPrevSequence.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonPrevSequence, "buttonPrevSequence" );
			this.buttonPrevSequence.Name = "buttonPrevSequence";
			this.buttonPrevSequence.Click += new EventHandler( this.buttonPrevSequence_Click );
			// 
			// buttonPlayBack
			// 
			this.buttonPlayBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonPlayBack, "buttonPlayBack" );
			this.buttonPlayBack.Name = "buttonPlayBack";
			this.buttonPlayBack.Click += new EventHandler( this.buttonPlayBack_Click );
			// 
			// buttonPause
			// 
			this.buttonPause.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonPause, "buttonPause" );
			this.buttonPause.Name = "buttonPause";
			this.buttonPause.Click += new EventHandler( this.buttonPause_Click );
			// 
			// buttonPlayForward
			// 
			this.buttonPlayForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonPlayForward, "buttonPlayForward" );
			this.buttonPlayForward.Name = "buttonPlayForward";
			this.buttonPlayForward.Click += new EventHandler( this.buttonPlayForward_Click );
			// 
			// buttonNextSequence
			// 
			this.buttonNextSequence.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonNextSequence, "buttonNextSequence" );
			this.buttonNextSequence.Name = "buttonNextSequence";
			this.buttonNextSequence.Click += new EventHandler( this.buttonNextSequence_Click );
			// 
			// separatorPreFrame
			// 
			this.separatorPreFrame.Name = "separatorPreFrame";
			resources.ApplyResources( this.separatorPreFrame, "separatorPreFrame" );
			// 
			// buttonPrevFrame
			// 
			this.buttonPrevFrame.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonPrevFrame, "buttonPrevFrame" );
			this.buttonPrevFrame.Name = "buttonPrevFrame";
			this.buttonPrevFrame.Click += new EventHandler( this.buttonPrevFrame_Click );
			// 
			// buttonNextFrame
			// 
			this.buttonNextFrame.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonNextFrame, "buttonNextFrame" );
			this.buttonNextFrame.Name = "buttonNextFrame";
			this.buttonNextFrame.Click += new EventHandler( this.buttonNextFrame_Click );
			// 
			// separatorPreSpeed
			// 
			this.separatorPreSpeed.Name = "separatorPreSpeed";
			resources.ApplyResources( this.separatorPreSpeed, "separatorPreSpeed" );
			// 
			// buttonSpeed
			// 
			resources.ApplyResources( this.buttonSpeed, "buttonSpeed" );
			this.buttonSpeed.Name = "buttonSpeed";
			this.buttonSpeed.Click += new EventHandler( this.buttonSpeed_Click );
			// 
			// separatorPreQuickRewind
			// 
			this.separatorPreQuickRewind.Name = "separatorPreQuickRewind";
			resources.ApplyResources( this.separatorPreQuickRewind, "separatorPreQuickRewind" );
			// 
			// labelRewind
			// 
			this.labelRewind.Name = "labelRewind";
			resources.ApplyResources( this.labelRewind, "labelRewind" );
			// 
			// buttonGoTo
			// 
			this.buttonGoTo.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonGoTo, "buttonGoTo" );
			this.buttonGoTo.Name = "buttonGoTo";
			this.buttonGoTo.Click += new EventHandler( this.buttonGoTo_Click );
			// 
			// buttonSelectProfile
			// 
			this.buttonSelectProfile.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources( this.buttonSelectProfile, "buttonSelectProfile" );
			this.buttonSelectProfile.Name = "buttonSelectProfile";
			this.buttonSelectProfile.Click += new EventHandler( this.buttonSelectProfile_Click );
			// 
			// separatorPreSelectProfile
			// 
			this.separatorPreSelectProfile.Name = "separatorPreSelectProfile";
			resources.ApplyResources( this.separatorPreSelectProfile, "separatorPreSelectProfile" );
			// 
			// buttonSelectCamera
			// 
			this.buttonSelectCamera.DropDownItems.AddRange( new ToolStripItem[] {
				this.buttonSelectCameraDrop,
				this.separatorDrop,
				this.buttonClearCameraDrop } );
			resources.ApplyResources( this.buttonSelectCamera, "buttonSelectCamera" );
			this.buttonSelectCamera.Name = "buttonSelectCamera";
			this.buttonSelectCamera.ButtonClick += new EventHandler( this.buttonSelectCamera_ButtonClick );
			// 
			// buttonSelectCameraDrop
			// 
			resources.ApplyResources( this.buttonSelectCameraDrop, "buttonSelectCameraDrop" );
			this.buttonSelectCameraDrop.Name = "buttonSelectCameraDrop";
			this.buttonSelectCameraDrop.Click += new EventHandler( this.buttonSelectCameraDrop_Click );
			// 
			// separatorDrop
			// 
			this.separatorDrop.Name = "separatorDrop";
			resources.ApplyResources( this.separatorDrop, "separatorDrop" );
			// 
			// buttonClearCameraDrop
			// 
			this.buttonClearCameraDrop.Name = "buttonClearCameraDrop";
			resources.ApplyResources( this.buttonClearCameraDrop, "buttonClearCameraDrop" );
			this.buttonClearCameraDrop.Click += new EventHandler( this.buttonClearCameraDrop_Click );
			// 
			// trackBarRewind
			// 
			resources.ApplyResources( this.trackBarRewind, "trackBarRewind" );
			this.trackBarRewind.Name = "UserControl1";
			this.trackBarRewind.RewindSpeedChanged += new EventHandler( this.trackBarRewind_RewindSpeedChanged );
			// 
			// HistoryPlayToolbar
			// 
			this.GripStyle = ToolStripGripStyle.Hidden;
			this.Items.AddRange( new ToolStripItem[] {
				this.buttonSelectCamera,
				this.separatorPreSelectProfile,
				this.buttonSelectProfile,
				this.buttonGoTo,
				this.buttonReinit,
				this.separatorPreSequence,
				this.buttonPrevSequence,
				this.buttonPlayBack,
				this.buttonPause,
				this.buttonPlayForward,
				this.buttonNextSequence,
				this.separatorPreFrame,
				this.buttonPrevFrame,
				this.buttonNextFrame,
				this.separatorPreSpeed,
				this.buttonSpeed,
				this.separatorPreQuickRewind,
				this.labelRewind,
				this.trackBarRewind } );
			this.Resize += new EventHandler( this.HistoryPlayToolbar_Resize );
			this.ResumeLayout( false );
		}
	}
}
