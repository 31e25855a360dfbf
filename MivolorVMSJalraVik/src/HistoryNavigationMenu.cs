/*
 * Adds a dropdown menu item for moving through the archive. Its entries are go-to-date, next and
 * previous sequence, and next and previous frame, and each forwards to an attached HistoryControl.
 * SetHistoryControl swaps the control together with its StateChanged subscription. Every entry is
 * enabled exactly when a control is attached, and Dispose detaches before releasing components.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
	/// <summary>
	/// Кнопка для перехода по архиву.
	/// </summary>
	public class HistoryNavigationMenu: ToolStripMenuItem
	{
		/// <summary>
		/// Null while detached, and the only object the click handlers call.
		/// </summary>
		private HistoryControl _historyControl;

		private IContainer components;
		private ToolStripMenuItem buttonGoTo;
		private ToolStripMenuItem buttonNextSequence;
		private ToolStripMenuItem buttonPrevSequence;
		private ToolStripSeparator separatorPreFrame;
		private ToolStripMenuItem buttonPrevFrame;
		private ToolStripMenuItem buttonNextFrame;
		private ToolStripSeparator separatorPreSequence;

		#region Constructors

		/// <summary>
		/// No control is attached yet, so all five entries start disabled.
		/// </summary>
		public HistoryNavigationMenu()
		{

			InitializeComponent();

			ShowButtons();
		}

		#endregion

		#region Interface

		/// <summary>
		/// Accepts null to detach. The handler is taken off the previous control before the new one
		/// is stored, so only one control ever notifies this menu.
		/// </summary>
		public void SetHistoryControl( HistoryControl historyControl )
		{
			if ( _historyControl != null )
			{
				// Removing with a fresh delegate works because delegates compare equal when target
				// and method match.
				_historyControl.StateChanged -= new EventHandler( historyControl_StateChanged );
			}
			_historyControl = historyControl;
			if ( _historyControl != null )
			{
				_historyControl.StateChanged += new EventHandler( historyControl_StateChanged );
			}
			ShowButtons();
		}
		#endregion

		private void ShowButtons()
		{
			// Click handlers call the control without a null check; they stay usable only while a
			// control is attached.
			bool enabled = ( _historyControl != null );

			buttonNextSequence.Enabled = enabled;
			buttonPrevSequence.Enabled = enabled;
			buttonNextFrame.Enabled = enabled;
			buttonPrevFrame.Enabled = enabled;
			buttonGoTo.Enabled = enabled;
		}
		/// <summary>
		/// Enablement here depends only on attachment, so a state change leaves each entry as it
		/// was.
		/// </summary>
		private void historyControl_StateChanged( object sender, EventArgs e )
		{
			ShowButtons();
		}
		private void buttonGoTo_Click( object sender, EventArgs e )
		{
			_historyControl.GoToDateTime();
		}
		private void buttonNextSequence_Click( object sender, EventArgs e )
		{
			_historyControl.NextSequence();
		}
		private void buttonPrevSequence_Click( object sender, EventArgs e )
		{
			_historyControl.PreviousSequence();
		}
		private void buttonNextFrame_Click( object sender, EventArgs e )
		{
			_historyControl.NextFrame();
		}
		private void buttonPrevFrame_Click( object sender, EventArgs e )
		{
			_historyControl.PreviousFrame();
		}

		protected override void Dispose( bool disposing )
		{
			// Detaching first drops the subscription, so the control's event no longer holds this
			// menu after disposal.
			SetHistoryControl( null );
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The resources supply each entry's text, and "$this" supplies the menu's own. Go-to comes
		/// first, then a separator and the two sequence entries, then a separator and the two frame
		/// entries.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof( HistoryNavigationMenu ) );
			this.buttonGoTo = new ToolStripMenuItem();
			this.buttonNextSequence = new ToolStripMenuItem();
			this.buttonPrevSequence = new ToolStripMenuItem();
			this.separatorPreFrame = new ToolStripSeparator();
			this.buttonPrevFrame = new ToolStripMenuItem();
			this.buttonNextFrame = new ToolStripMenuItem();
			this.separatorPreSequence = new ToolStripSeparator();
			// 
			// buttonGoTo
			// 
			resources.ApplyResources( this.buttonGoTo, "buttonGoTo" );
			this.buttonGoTo.Name = "buttonGoTo";
			this.buttonGoTo.Click += new EventHandler( this.buttonGoTo_Click );
			// 
			// buttonNextSequence
			// 
			resources.ApplyResources( this.buttonNextSequence, "buttonNextSequence" );
			this.buttonNextSequence.Name = "buttonNextSequence";
			this.buttonNextSequence.Click += new EventHandler( this.buttonNextSequence_Click );
			// 
			// buttonPrevSequence
			// 
			resources.ApplyResources( this.buttonPrevSequence, "buttonPrevSequence" );
			this.buttonPrevSequence.Name = "buttonPrevSequence";
			this.buttonPrevSequence.Click += new EventHandler( this.buttonPrevSequence_Click );
			// 
			// separatorPreFrame
			// 
			resources.ApplyResources( this.separatorPreFrame, "separatorPreFrame" );
			this.separatorPreFrame.Name = "separatorPreFrame";
			// 
			// buttonPrevFrame
			// 
			resources.ApplyResources( this.buttonPrevFrame, "buttonPrevFrame" );
			this.buttonPrevFrame.Name = "buttonPrevFrame";
			this.buttonPrevFrame.Click += new EventHandler( this.buttonPrevFrame_Click );
			// 
			// buttonNextFrame
			// 
			resources.ApplyResources( this.buttonNextFrame, "buttonNextFrame" );
			this.buttonNextFrame.Name = "buttonNextFrame";
			this.buttonNextFrame.Click += new EventHandler( this.buttonNextFrame_Click );
			// 
			// separatorPreSequence
			// 
			resources.ApplyResources( this.separatorPreSequence, "separatorPreSequence" );
			this.separatorPreSequence.Name = "separatorPreSequence";
			// 
			// HistoryNavigationMenu
			// 
			resources.ApplyResources( this, "$this" );
			this.DropDownItems.AddRange( new ToolStripItem[] {
				this.buttonGoTo,
				this.separatorPreSequence,
				this.buttonNextSequence,
				this.buttonPrevSequence,
				this.separatorPreFrame,
				this.buttonNextFrame,
				this.buttonPrevFrame } );
		}
	}
}
