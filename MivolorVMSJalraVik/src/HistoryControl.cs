/*
 * Assembles the archive player: one ArchiveReaderControl in the center, a collapsible list panel
 * on the left with a splitter, and a toolbar, timeline diagram and status strip below. The
 * constructor hands that single reader to the toolbar, context menu, list panel, diagram and
 * status strip, so they all act on the same playback state. Most public members forward to the
 * reader. Play, selection and maximization changes from the reader, and several setters here, all
 * feed one StateChanged event. Layout settings are read from the current user profile whenever the
 * parent changes and written back on disposal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using Mivolor.VMS.Client.Forms;
using Mivolor.VMS.Client;
using Mivolor.VMS.JalraVik.Archive;

namespace Mivolor.VMS.JalraVik
{
	/// <summary>
	/// The control of the history media player.
	/// </summary>
	[System.Reflection.ObfuscationAttribute( Exclude = true )]
	public class HistoryControl : UserControl
	{
		#region Nested Types

		#endregion

		#region Static Members

		#endregion

		#region Instance Members

		#region Public

		/// <summary>
		/// Must follow InitializeComponent, because every child wired here, and the shared reader
		/// itself, are created there.
		/// </summary>
		public HistoryControl()
		{
			InitializeComponent();

			toolStrip.SetHistoryControls( this, archiveReader );
			context.SetHistoryControl( this );
			historyPanel.SetArchiveControl( archiveReader );
			sequenceDiagram.SetArchiveControl( archiveReader );
			statusStrip.SetArchiveControl( archiveReader );
		}

		#region Properties

		/// <summary>
		/// True whenever the reader is not already playing forward, so both paused and backward
		/// play allow a switch to forward.
		/// </summary>
		[Browsable( false )]
		public bool CanPlayForward
		{
			get { return archiveReader.PlayState != ArchivePlayState.Forward; }
		}

		[Browsable( false )]
		public bool CanPlayBackward
		{
			get { return archiveReader.PlayState != ArchivePlayState.Backward; }
		}

		[Browsable( false )]
		public bool CanPause
		{
			get { return archiveReader.IsPlaying; }
		}

		[Browsable( false )]
		public bool CanSelectCamera
		{
			get { return archiveReader.IsCellSelected; }
		}

		[Browsable( false )]
		public bool IsCellMaximized
		{
			get { return archiveReader.IsCellMaximized; }
		}

		[Browsable( false )]
		public bool CanMaximizeOrRestoreCell
		{
			get { return archiveReader.CanMaximizeOrRestoreCell; }
		}

		/// <summary>
		/// Can be <see cref="Guid.Empty"/> if archive has no cameras.
		/// </summary>
		[Browsable( false )]
		public Guid SelectedCameraID
		{
			get { return archiveReader.SelectedCameraID; }
		}

		[Browsable( false )]
		public bool CanPlayAudio
		{
			get { return archiveReader.GetCanPlayAudio(); }
		}

		[Browsable( false )]
		public bool PlayAudio
		{
			get { return archiveReader.GetPlayAudio(); }
			set
			{
				// StateChanged is raised only when the reader returns true, meaning it applied the
				// new setting.
				if( archiveReader.SetPlayAudio( value ) )
				{
					OnStateChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Hides the splitter together with the panel. The setter raises StateChanged on every
		/// assignment, even when the value is unchanged.
		/// </summary>
		[Browsable( true )]
		[DefaultValue( true )]
		public bool ShowLeftPanel
		{
			get { return _showLeftPanel; }
			set
			{
				_showLeftPanel = value;
				splitter.Visible = value;
				historyPanel.Visible = value;
				OnStateChanged( EventArgs.Empty );
			}
		}

		[Browsable( true )]
		[DefaultValue( true )]
		public bool ShowSequenceDiagram
		{
			get { return _showSequenceDiagram; }
			set
			{
				_showSequenceDiagram = value;
				sequenceDiagram.Visible = value;
				OnStateChanged( EventArgs.Empty );
			}
		}

		[DefaultValue( false )]
		public bool SequencesMinimized
		{
			get { return historyPanel.SequencesMinimized; }
			set { historyPanel.SequencesMinimized = value; }
		}

		[DefaultValue( false )]
		public bool CamerasMinimized
		{
			get { return historyPanel.CamerasMinimized; }
			set { historyPanel.CamerasMinimized = value; }
		}

		[Browsable( false )]
		public ArchiveRecompression Recompression
		{
			get { return archiveReader.GetRecompression(); }
			set
			{
				if( archiveReader.SetRecompression( value ) )
				{
					OnStateChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Setting a width that differs from the current one also fires the panel's Resize handler.
		/// LeftPanelWidthChanged is then raised from there and once more here.
		/// </summary>
		[Browsable( false )]
		public int LeftPanelWidth
		{
			get { return historyPanel.Width; }
			set
			{
				historyPanel.Width = value;
				OnLeftPanelWidthChanged( EventArgs.Empty );
			}
		}

		[Browsable( false )]
		public int SequenceDiagramScaleInMinutes
		{
			get { return sequenceDiagram.ScaleInMinutes; }
			set { sequenceDiagram.ScaleInMinutes = value; }
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Opens live.
		/// </summary>
		public void InitNow( Guid cameraId, bool playAudio )
		{
			// Starts at the present moment reading backward with no region of interest, unlike
			// InitTime, which reads forward from the given time.
			archiveReader.Init( cameraId, playAudio, DateTime.Now, null, SequenceDirection.Backward, false );
		}

		public void InitTime( Guid cameraId, DateTime time, bool playAudio, RectangleF? roi = null )
		{
			archiveReader.Init( cameraId, playAudio, time, roi, SequenceDirection.Forward, false );
		}

		public void InitNow( ViewProfile profile )
		{
			archiveReader.Init( profile, DateTime.Now, null, SequenceDirection.Backward, false );
		}

		#endregion

		/// <summary>
		/// Below 1 the speed jumps straight to 1, and at MaxSpeed it stays put. Otherwise it is
		/// truncated to int and doubled, e.g. 2 becomes 4.
		/// </summary>
		public void IncSpeed()
		{
			if( archiveReader.Speed < 1 )
			{
				archiveReader.Speed = 1;
			}
			else if( archiveReader.Speed == ArchiveReaderConstants.MaxSpeed )
			{
			}
			else
			{
				archiveReader.Speed = (int)archiveReader.Speed * 2;
			}
		}

		/// <summary>
		/// At 1 the speed drops straight to MinSpeed instead of halving, and at MinSpeed it stays.
		/// Otherwise it halves with truncation, e.g. 4 becomes 2 and 3 becomes 1.
		/// </summary>
		public void DecSpeed()
		{
			if( archiveReader.Speed == 1 )
			{
				archiveReader.Speed = ArchiveReaderConstants.MinSpeed;
			}
			else if( archiveReader.Speed == ArchiveReaderConstants.MinSpeed )
			{
			}
			else
			{
				archiveReader.Speed = (int)( archiveReader.Speed / 2 );
			}
		}

		public bool SelectCamera()
		{
			return archiveReader.SelectCamera();
		}

		public void ClearCamera()
		{
			// Acts only when a cell is selected, and then empties that cell by assigning
			// Guid.Empty as its camera.
			if( CanSelectCamera )
			{
				archiveReader.SetSelectedCellCamera( Guid.Empty );
			}
		}

		public void SelectViewProfile()
		{
			// Only the first server connection is used; with none, no dialog appears. A confirmed
			// choice reinitializes the reader at its current time, reading forward.
			ServerConnection connection = ServerConnectionManager.GetConnections().FirstOrDefault();
			if( connection != null )
			{
				using( var form = new SelectViewProfileForm( connection.ViewProfiles ) )
				{
					if( form.ShowDialog( this ) == DialogResult.OK )
					{
						archiveReader.Init( form.Selected, archiveReader.CurrentTime, null, SequenceDirection.Forward, false );
					}
				}
			}
		}

		public void GoToDateTime()
		{
			archiveReader.GoToDateTime();
		}

		public void ReInit()
		{
			archiveReader.ReInit();
		}

		public void PlayForward()
		{
			archiveReader.Play( SequenceDirection.Forward );
		}

		public void PlayBackward()
		{
			archiveReader.Play( SequenceDirection.Backward );
		}

		public void Pause()
		{
			archiveReader.Pause();
		}

		public void NextSequence()
		{
			archiveReader.GoToNextSequence( SequenceDirection.Forward );
		}

		public void PreviousSequence()
		{
			archiveReader.GoToNextSequence( SequenceDirection.Backward );
		}

		public void NextFrame()
		{
			archiveReader.GoToNextFrame( SequenceDirection.Forward );
		}

		public void PreviousFrame()
		{
			archiveReader.GoToNextFrame( SequenceDirection.Backward );
		}

		public Bitmap GetCurrentImageCopy()
		{
			return archiveReader.GetCurrentImageCopy();
		}

		public void ExportVideo()
		{
			// The export window runs from the current playback position to five minutes after it,
			// for the selected camera at the current image size.
			VideoExportConfiguration configuration = new VideoExportConfiguration(
				archiveReader.SelectedCameraID,
				archiveReader.CurrentTime,
				archiveReader.CurrentTime.AddMinutes( 5 ),
				archiveReader.GetCurrentImageSize() );
			var wizard = new Mivolor.VMS.Client.VideoExport.VideoExportWizard(
				Program.MainForm, configuration );
			// The wizard is shown modeless, so this method returns at once.
			wizard.Show();
		}

		public void ToggleForward()
		{
			archiveReader.TogglePlayPause( SequenceDirection.Forward );
		}

		public void ToggleBackward()
		{
			archiveReader.TogglePlayPause( SequenceDirection.Backward );
		}

		public void ZoomIn()
		{
			archiveReader.ZoomIn();
		}

		public void ZoomOut()
		{
			archiveReader.ZoomOut();
		}

		public void ResetZoom()
		{
			archiveReader.ResetZoom();
		}

		public ViewProfile GetCurrentProfile()
		{
			return archiveReader.GetCurrentProfile();
		}

		public void MaximizeOrRestore()
		{
			if( CanMaximizeOrRestoreCell )
			{
				archiveReader.MaximizeOrRestore();
			}
		}

		public void SaveToProfile()
		{	
			// Copies the layout settings into the in-memory current profile; nothing here writes
			// the profile to storage.
			UserProfile profile = UserProfileManager.CurrentProfile;

			profile.ArchiveShowLeftPanel = ShowLeftPanel;
			profile.ArchiveShowSequenceDiagram = ShowSequenceDiagram;
			profile.ArchiveSequencesMinimized = SequencesMinimized;
			profile.ArchiveCamerasMinimized = CamerasMinimized;
			profile.ArchiveSequenceDiagramScaleInMinutes = SequenceDiagramScaleInMinutes;
			profile.ArchiveLeftPanelWidth = LeftPanelWidth;
		}

		#endregion

		#region Protected

		private bool _showLeftPanel = true;

		private bool _showSequenceDiagram = true;

		#region Control

		/// <summary>
		/// Handled keys return true so they go no further. The comparison is exact, so Space and
		/// Shift+Space are distinct, and any other modifier combination falls through to the base
		/// handler.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			if( keyData == Keys.Add )
			{
				IncSpeed();
			}
			else if( keyData == Keys.Subtract )
			{
				DecSpeed();
			}
			else if( keyData == Keys.Space )
			{
				ToggleForward();
			}
			else if( keyData == ( Keys.Space | Keys.Shift ) )
			{
				ToggleBackward();
			}
			else if( keyData == ( Keys.Return ) )
			{
				MaximizeOrRestore();
			}
			else
			{
				return base.ProcessCmdKey( ref msg, keyData );
			}
			// all cases here except base call

			return true;
		}

		#endregion

		#region Events

		public event EventHandler StateChanged;

		protected void OnStateChanged( EventArgs args )
		{
			if( StateChanged != null )
			{
				StateChanged( this, args );
			}
		}

		/// <summary>
		/// This and the next two handlers all collapse into StateChanged, which carries no detail
		/// of which change happened.
		/// </summary>
		private void archiveReader_PlayStateChanged( object sender, EventArgs e )
		{
			OnStateChanged( EventArgs.Empty );
		}

		private void archiveReader_SelectionChanged( object sender, EventArgs e )
		{
			OnStateChanged( EventArgs.Empty );
		}

		private void archiveReader_MaximizationChanged( object sender, EventArgs e )
		{
			OnStateChanged( EventArgs.Empty );
		}

		public event EventHandler LeftPanelWidthChanged;

		protected void OnLeftPanelWidthChanged( EventArgs args )
		{
			if( LeftPanelWidthChanged != null )
			{
				LeftPanelWidthChanged( this, args );
			}
		}

		private void historyPanelList_Resize( object sender, EventArgs e )
		{
			OnLeftPanelWidthChanged( e );
		}

		/// <summary>
		/// ParentChanged fires on each reparenting, including removal, so the profile values are
		/// reapplied every time and overwrite layout changes not yet saved.
		/// </summary>
		private void HistoryControl_ParentChanged( object sender, EventArgs e )
		{
			LoadFromProfile();
		}

		#endregion

		#region Clean up

		protected override void Dispose( bool disposing )
		{
			// Runs before base disposal, while the child controls still hold their current values;
			// not for finalizer calls, which must not read other objects.
			if( disposing )
			{
				SaveToProfile();
			}

			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#endregion

		#region Private

		private void LoadFromProfile()
		{
			// Each setter below applies at once. The first two raise StateChanged, and the width
			// is set last, which raises LeftPanelWidthChanged.
			UserProfile profile = UserProfileManager.CurrentProfile;

			ShowLeftPanel = profile.ArchiveShowLeftPanel;
			ShowSequenceDiagram = profile.ArchiveShowSequenceDiagram;
			SequencesMinimized = profile.ArchiveSequencesMinimized;
			CamerasMinimized = profile.ArchiveCamerasMinimized;
			SequenceDiagramScaleInMinutes = profile.ArchiveSequenceDiagramScaleInMinutes;
			LeftPanelWidth = profile.ArchiveLeftPanelWidth;
		}

		#region Control

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelMain = new System.Windows.Forms.Panel();
			this.splitter = new System.Windows.Forms.Splitter();
			this.archiveReader = new Mivolor.VMS.JalraVik.Archive.ArchiveReaderControl();
			this.context = new Mivolor.VMS.JalraVik.HistoryContext();
			this.historyPanel = new Mivolor.VMS.JalraVik.Archive.HistoryPanel();
			this.toolStrip = new Mivolor.VMS.JalraVik.Archive.HistoryPlayToolbar();
			this.sequenceDiagram = new Mivolor.VMS.JalraVik.Archive.HistorySequenceDiagram();
			this.statusStrip = new Mivolor.VMS.JalraVik.Archive.HistoryStatusStrip();
			this.panelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add( this.splitter );
			this.panelMain.Controls.Add( this.archiveReader );
			this.panelMain.Controls.Add( this.historyPanel );
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point( 0, 0 );
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size( 532, 311 );
			this.panelMain.TabIndex = 1;
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point( 186, 0 );
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size( 3, 311 );
			this.splitter.TabIndex = 4;
			this.splitter.TabStop = false;
			// 
			// archiveReader
			// 
			this.archiveReader.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 45 ) ) ) ), ( (int)( ( (byte)( 58 ) ) ) ), ( (int)( ( (byte)( 73 ) ) ) ) );
			this.archiveReader.ContextMenuStrip = this.context;
			this.archiveReader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.archiveReader.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.archiveReader.Location = new System.Drawing.Point( 186, 0 );
			this.archiveReader.Name = "archiveReader";
			this.archiveReader.Padding = new System.Windows.Forms.Padding( 1, 0, 0, 0 );
			this.archiveReader.Size = new System.Drawing.Size( 346, 311 );
			this.archiveReader.Speed = 1;
			this.archiveReader.TabIndex = 0;
			this.archiveReader.SelectionChanged += new System.EventHandler( this.archiveReader_SelectionChanged );
			this.archiveReader.MaximizationChanged += new System.EventHandler( this.archiveReader_MaximizationChanged );
			this.archiveReader.PlayStateChanged += new System.EventHandler( this.archiveReader_PlayStateChanged );
			// 
			// context
			// 
			this.context.Name = "context";
			this.context.Size = new System.Drawing.Size( 239, 426 );
			// 
			// historyPanel
			// 
			this.historyPanel.ContextMenuStrip = this.context;
			this.historyPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.historyPanel.Location = new System.Drawing.Point( 0, 0 );
			this.historyPanel.MinimumSize = new System.Drawing.Size( 100, 0 );
			this.historyPanel.Name = "historyPanel";
			this.historyPanel.Size = new System.Drawing.Size( 186, 311 );
			this.historyPanel.TabIndex = 0;
			this.historyPanel.Resize += new System.EventHandler( this.historyPanelList_Resize );
			// 
			// toolStrip
			// 
			this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Location = new System.Drawing.Point( 0, 311 );
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip.Size = new System.Drawing.Size( 532, 25 );
			this.toolStrip.TabIndex = 1;
			this.toolStrip.Text = "archiveReaderToolStrip1";
			// 
			// sequenceDiagram
			// 
			this.sequenceDiagram.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.sequenceDiagram.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.sequenceDiagram.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ) );
			this.sequenceDiagram.Location = new System.Drawing.Point( 0, 336 );
			this.sequenceDiagram.Margin = new System.Windows.Forms.Padding( 2, 3, 2, 3 );
			this.sequenceDiagram.Name = "sequenceDiagram";
			this.sequenceDiagram.ScaleInMinutes = 1440;
			this.sequenceDiagram.Size = new System.Drawing.Size( 532, 50 );
			this.sequenceDiagram.TabIndex = 2;
			// 
			// statusStrip
			// 
			this.statusStrip.AutoSize = false;
			this.statusStrip.Location = new System.Drawing.Point( 0, 386 );
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
			this.statusStrip.ShowItemToolTips = true;
			this.statusStrip.Size = new System.Drawing.Size( 532, 19 );
			this.statusStrip.TabIndex = 3;
			// 
			// HistoryControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.panelMain );
			this.Controls.Add( this.toolStrip );
			this.Controls.Add( this.sequenceDiagram );
			this.Controls.Add( this.statusStrip );
			this.Name = "HistoryControl";
			this.Size = new System.Drawing.Size( 532, 405 );
			this.ParentChanged += new System.EventHandler( this.HistoryControl_ParentChanged );
			this.panelMain.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Panel panelMain;
		private Archive.HistoryPlayToolbar toolStrip;
		private Archive.HistorySequenceDiagram sequenceDiagram;
		/// <summary>
		/// The single reader shared by all the child widgets wired in the constructor.
		/// </summary>
		private Archive.ArchiveReaderControl archiveReader;
		private Archive.HistoryPanel historyPanel;
		private HistoryContext context;
		private Archive.HistoryStatusStrip statusStrip;
		private Splitter splitter;

		#endregion

		#endregion

		#endregion
	}
}
