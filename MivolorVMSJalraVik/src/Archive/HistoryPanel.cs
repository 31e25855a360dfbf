/*
 * Hosts two stacked sub-panels, a sequence list and a camera list, inside one ManagerPanel, and
 * exposes each one by its position there. The constructor adds them in a fixed order, and the
 * typed properties cast by index, so the index constants must match that order. SetArchiveControl
 * gives an archive reader to both children, and calling it with null stops the camera panel's
 * work; Dispose relies on that. Minimize changes reported by the ManagerPanel are mapped by index
 * to one of two public events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik.Archive
{
	[System.Reflection.ObfuscationAttribute( Exclude = true )]
	internal class HistoryPanel : UserControl
	{
		#region Nested Types

		/// <summary>
		/// Positions in managerPanel, fixed by the order of the AddControl calls in the
		/// constructor.
		/// </summary>
		private const int SEQUENCES_CONTROL_INDEX = 0;
		private const int CAMERAS_CONTROL_INDEX = 1;

		#endregion

		#region Instance Members

		#region Public

		public HistoryPanel()
		{
			InitializeComponent();

			// Sequences go first and cameras second, which gives the indices 0 and 1 that the
			// constants and typed properties rely on.
			managerPanel.AddControl( new HistorySequencesPanel(), Resources.HistoryPanel_Records, false );
			managerPanel.AddControl( new HistoryCamerasPanel(), Resources.HistoryPanel_Cameras, false );
		}

		#region Properties

		public HistorySequencesPanel SequencesControl
		{
			get { return (HistorySequencesPanel)managerPanel.GetControl( SEQUENCES_CONTROL_INDEX ); }
		}

		public HistoryCamerasPanel CamerasControl
		{
			get { return (HistoryCamerasPanel)managerPanel.GetControl( CAMERAS_CONTROL_INDEX ); }
		}

		[DefaultValue( false )]
		public bool SequencesMinimized
		{
			get { return managerPanel.GetControlMinimized( SEQUENCES_CONTROL_INDEX ); }
			set { managerPanel.SetControlMinimized( SEQUENCES_CONTROL_INDEX, value ); }
		}

		[DefaultValue( false )]
		public bool CamerasMinimized
		{
			get { return managerPanel.GetControlMinimized( CAMERAS_CONTROL_INDEX ); }
			set { managerPanel.SetControlMinimized( CAMERAS_CONTROL_INDEX, value ); }
		}

		#endregion

		/// <summary>
		/// With a reader, the sequence panel gets it first and the camera panel then starts work on
		/// it. With null, only the camera panel's work ends, and the sequence panel keeps the
		/// reader it last had.
		/// </summary>
		public void SetArchiveControl( ArchiveReaderControl archiveControl )
		{
			if( archiveControl == null )
			{
				CamerasControl.EndWork();
			}
			else
			{
				SequencesControl.SetArchiveControl( archiveControl );
				CamerasControl.BeginWork( archiveControl );
			}
		}

		#endregion

		#region Protected

		#region Events

		#region HistoryPanel.SequencesMinimizedChanged event

		public event EventHandler SequencesMinimizedChanged;

		protected void OnSequencesMinimizedChanged( EventArgs args )
		{
			if( SequencesMinimizedChanged != null )
			{
				SequencesMinimizedChanged( this, args );
			}
		}

		#endregion

		#region HistoryPanel.CamerasMinimizedChanged event

		public event EventHandler CamerasMinimizedChanged;

		protected void OnCamerasMinimizedChanged( EventArgs args )
		{
			if( CamerasMinimizedChanged != null )
			{
				CamerasMinimizedChanged( this, args );
			}
		}

		#endregion

		/// <summary>
		/// Maps the index the ManagerPanel reports to one of the two public events; an index other
		/// than 0 or 1 raises nothing.
		/// </summary>
		private void managerPanel_ControlRestoreMinimize( object sender, ManagerPanelRestoreMinimizeEventArgs args )
		{
			if( args.Index == SEQUENCES_CONTROL_INDEX )
			{
				OnSequencesMinimizedChanged( EventArgs.Empty );
			}
			else if( args.Index == CAMERAS_CONTROL_INDEX )
			{
				OnCamerasMinimizedChanged( EventArgs.Empty );
			}
		}

		#endregion

		#region Clean up

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Ends the camera panel's work before the designer components are released.
				SetArchiveControl( null );

				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#endregion

		#region Private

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
			this.managerPanel = new Mivolor.VMS.JalraVik.ManagerPanel();
			this.SuspendLayout();
			// 
			// managerPanel
			// 
			this.managerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.managerPanel.Location = new System.Drawing.Point( 0, 0 );
			this.managerPanel.MinimumSize = new System.Drawing.Size( 120, 0 );
			this.managerPanel.Name = "managerPanel";
			this.managerPanel.Size = new System.Drawing.Size( 186, 470 );
			this.managerPanel.TabIndex = 0;
			this.managerPanel.ControlRestoreMinimize += new Mivolor.VMS.JalraVik.ManagerPanelRestoreMinimizeHandler( this.managerPanel_ControlRestoreMinimize );
			// 
			// HistoryPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.managerPanel );
			this.MinimumSize = new System.Drawing.Size( 120, 0 );
			this.Name = "HistoryPanel";
			this.Size = new System.Drawing.Size( 186, 470 );
			this.ResumeLayout( false );

		}

		#endregion

		private ManagerPanel managerPanel;
		#endregion

		#endregion

		#endregion
	}
}
