/*
 * Builds a drop-down menu of history playback commands and mirrors the state of one attached
 * HistoryControl. SetHistoryControl swaps the control together with its StateChanged subscription,
 * and each attach or state change runs ShowButtons. ShowButtons recomputes enabled, checked and
 * visible flags from the control's Can* and toggle properties. Each click handler forwards to one
 * control method or flips one boolean property of the control, and the items themselves are
 * refreshed only through ShowButtons. Dispose detaches the control before releasing the designer
 * components.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
	/// <summary>
	/// Strip with history buttons.
	/// </summary>
	public class HistoryMainMenu : ToolStripMenuItem
	{
		/// <summary>
		/// Set only through SetHistoryControl, which keeps the StateChanged subscription in step
		/// with it. While it is null every command is disabled, and each click handler assumes it
		/// is not null.
		/// </summary>
		private HistoryControl _historyControl;

		#region Init

		public HistoryMainMenu()
		{
			// InitializeComponent must come first: ShowButtons writes to the items it creates, and
			// those fields are still null before it runs.
			this.InitializeComponent();

			// Runs before any history control is attached, so every command starts disabled.
			ShowButtons();
		}

		/// <summary>
		/// Passing the control that is already attached removes and re-adds the handler, so it
		/// stays subscribed exactly once; passing null detaches and leaves every command disabled.
		/// </summary>
		public void SetHistoryControl(HistoryControl historyControl)
		{
			// Detach from the previous control first, so a replaced control no longer refreshes
			// this menu or keeps it alive through its event.
			if (_historyControl != null)
			{
				_historyControl.StateChanged -= historyControl_StateChanged;
			}
			//
			this._historyControl = historyControl;
			if (_historyControl != null)
			{
				_historyControl.StateChanged += historyControl_StateChanged;
			}

			// Refresh at once because the new control's state may differ from what the items show.
			ShowButtons();
		}

		/// <summary>
		/// Recomputes enabled, checked and visible state of every item from the attached control.
		/// It is called on attach, on each StateChanged and at construction.
		/// </summary>
		private void ShowButtons()
		{
			// With no control the && chains below stop at enabled, so no property of the control
			// is read and every flag is false.
			var enabled = _historyControl != null;
			var canSelectCamera = enabled && _historyControl.CanSelectCamera;
			var canPlayForward = enabled && _historyControl.CanPlayForward;
			var canPlayBackward = enabled && _historyControl.CanPlayBackward;
			var canPause = enabled && _historyControl.CanPause;
			var canPlayAudio = enabled && _historyControl.CanPlayAudio;
			var playAudio = enabled && _historyControl.PlayAudio;

			// Clear camera uses the select-camera flag, so the two items are always enabled or
			// disabled together.
			buttonSelectCamera.Enabled = canSelectCamera;
			buttonClearCamera.Enabled = canSelectCamera;
			// Profile, reinit, direction toggles, speed, zoom and panel items need only an
			// attached control, while forward, back and pause each follow their own Can* flag.
			buttonSelectProfile.Enabled = enabled;
			buttonReinit.Enabled = enabled;
			buttonPlayForward.Enabled = canPlayForward;
			buttonPlayBack.Enabled = canPlayBackward;
			buttonPause.Enabled = canPause;
			buttonToggleForward.Enabled = enabled;
			buttonToggleBackward.Enabled = enabled;
			buttonIncSpeed.Enabled = enabled;
			buttonDecSpeed.Enabled = enabled;
			separatorPrePlayAudio.Visible = canPlayAudio;
			// The audio item and its separator are hidden, not just disabled, when audio is
			// unavailable, so the menu shows no dangling separator.
			buttonPlayAudio.Visible = buttonPlayAudio.Enabled = canPlayAudio;
			// Checked follows the control's PlayAudio even while the item is hidden; with no
			// control it is false.
			buttonPlayAudio.Checked = playAudio;
			buttonZoomIn.Enabled = enabled;
			buttonZoomOut.Enabled = enabled;
			buttonShowLeftPanel.Enabled = enabled;
			// Checked is read back from the control on each refresh, so the mark shows the
			// control's value rather than how many times the item was clicked.
			buttonShowLeftPanel.Checked = enabled && _historyControl.ShowLeftPanel;
			buttonShowDiagram.Enabled = enabled;
			buttonShowDiagram.Checked = enabled && _historyControl.ShowSequenceDiagram;
		}

		#endregion

		#region Events

		private void historyControl_StateChanged(object sender, EventArgs e)
		{
			ShowButtons();
		}

		private void buttonSelectCamera_Click(object sender, EventArgs e)
		{
			_historyControl.SelectCamera();
		}

		private void buttonClearCamera_Click(object sender, EventArgs e)
		{
			_historyControl.ClearCamera();
		}

		private void buttonSelectProfile_Click(object sender, EventArgs e)
		{
			_historyControl.SelectViewProfile();
		}

		private void buttonReinit_Click(object sender, EventArgs e)
		{
			_historyControl.ReInit();
		}

		private void buttonPlayForward_Click(object sender, EventArgs e)
		{
			_historyControl.PlayForward();
		}

		private void buttonPlayBack_Click(object sender, EventArgs e)
		{
			_historyControl.PlayBackward();
		}

		private void buttonPause_Click(object sender, EventArgs e)
		{
			_historyControl.Pause();
		}

		private void buttonIncSpeed_Click(object sender, EventArgs e)
		{
			_historyControl.IncSpeed();
		}

		private void buttonDecSpeed_Click(object sender, EventArgs e)
		{
			_historyControl.DecSpeed();
		}

		private void buttonPlayAudio_Click(object sender, EventArgs e)
		{
			// Toggles by reading the control's current value rather than the item's Checked state,
			// so a stale check mark cannot invert the action.
			_historyControl.PlayAudio = !_historyControl.PlayAudio;
		}

		private void buttonToggleForward_Click(object sender, EventArgs e)
		{
			_historyControl.ToggleForward();
		}

		private void buttonToggleBackward_Click(object sender, EventArgs e)
		{
			_historyControl.ToggleBackward();
		}

		private void buttonShowLeftPanel_Click(object sender, EventArgs e)
		{
			// The check mark is not touched here; it follows the new value once ShowButtons next
			// runs.
			_historyControl.ShowLeftPanel = !_historyControl.ShowLeftPanel;
		}

		private void buttonShowDiagram_Click(object sender, EventArgs e)
		{
			_historyControl.ShowSequenceDiagram = !_historyControl.ShowSequenceDiagram;
		}
		#endregion

		private void buttonZoomIn_Click(object sender, EventArgs e)
		{
			_historyControl.ZoomIn();
		}

		private void buttonZoomOut_Click(object sender, EventArgs e)
		{
			_historyControl.ZoomOut();
		}


		protected override void Dispose(bool disposing)
		{
			// Unsubscribes from the control before disposing, so a control that outlives this menu
			// does not call ShowButtons on a disposed item.
			SetHistoryControl(null);

			// The designer components are released only when disposing is true, while the detach
			// above runs in either case.
			if (disposing && (components != null)) { components.Dispose(); }
			base.Dispose(disposing);
		}

		#region InitializeComponent

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripMenuItem buttonPlayBack;
		private System.Windows.Forms.ToolStripMenuItem buttonPlayForward;
		private System.Windows.Forms.ToolStripMenuItem buttonPause;

		/// <summary>
		/// Creates each item, applies its resources under the item's name key, wires its Click
		/// handler and adds all items to DropDownItems; the AddRange order, not creation order,
		/// fixes the menu's top-to-bottom layout.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryMainMenu));
			this.buttonPlayBack = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonPlayForward = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonPause = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreSpeed = new System.Windows.Forms.ToolStripSeparator();
			this.buttonIncSpeed = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonDecSpeed = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreHide = new System.Windows.Forms.ToolStripSeparator();
			this.buttonShowLeftPanel = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPrePlay = new System.Windows.Forms.ToolStripSeparator();
			this.buttonSelectCamera = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonReinit = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreToggle = new System.Windows.Forms.ToolStripSeparator();
			this.buttonToggleForward = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonToggleBackward = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonShowDiagram = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonZoomIn = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonZoomOut = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreZoom = new System.Windows.Forms.ToolStripSeparator();
			this.buttonSelectProfile = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonClearCamera = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreSelectProfile = new System.Windows.Forms.ToolStripSeparator();
			this.separatorPrePlayAudio = new System.Windows.Forms.ToolStripSeparator();
			this.buttonPlayAudio = new System.Windows.Forms.ToolStripMenuItem();
			// 
			// buttonPlayBack
			// 
			resources.ApplyResources(this.buttonPlayBack, "buttonPlayBack");
			this.buttonPlayBack.Name = "buttonPlayBack";
			this.buttonPlayBack.Click += new System.EventHandler(this.buttonPlayBack_Click);
			// 
			// buttonPlayForward
			// 
			resources.ApplyResources(this.buttonPlayForward, "buttonPlayForward");
			this.buttonPlayForward.Name = "buttonPlayForward";
			this.buttonPlayForward.Click += new System.EventHandler(this.buttonPlayForward_Click);
			// 
			// buttonPause
			// 
			resources.ApplyResources(this.buttonPause, "buttonPause");
			this.buttonPause.Name = "buttonPause";
			this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
			// 
			// separatorPreSpeed
			// 
			this.separatorPreSpeed.Name = "separatorPreSpeed";
			resources.ApplyResources(this.separatorPreSpeed, "separatorPreSpeed");
			// 
			// buttonIncSpeed
			// 
			this.buttonIncSpeed.Name = "buttonIncSpeed";
			resources.ApplyResources(this.buttonIncSpeed, "buttonIncSpeed");
			this.buttonIncSpeed.Click += new System.EventHandler(this.buttonIncSpeed_Click);
			// 
			// buttonDecSpeed
			// 
			this.buttonDecSpeed.Name = "buttonDecSpeed";
			resources.ApplyResources(this.buttonDecSpeed, "buttonDecSpeed");
			this.buttonDecSpeed.Click += new System.EventHandler(this.buttonDecSpeed_Click);
			// 
			// separatorPreHide
			// 
			this.separatorPreHide.Name = "separatorPreHide";
			resources.ApplyResources(this.separatorPreHide, "separatorPreHide");
			// 
			// buttonShowLeftPanel
			// 
			this.buttonShowLeftPanel.Name = "buttonShowLeftPanel";
			resources.ApplyResources(this.buttonShowLeftPanel, "buttonShowLeftPanel");
			this.buttonShowLeftPanel.Click += new System.EventHandler(this.buttonShowLeftPanel_Click);
			// 
			// separatorPrePlay
			// 
			this.separatorPrePlay.Name = "separatorPrePlay";
			resources.ApplyResources(this.separatorPrePlay, "separatorPrePlay");
			// 
			// buttonSelectCamera
			// 
			resources.ApplyResources(this.buttonSelectCamera, "buttonSelectCamera");
			this.buttonSelectCamera.Name = "buttonSelectCamera";
			this.buttonSelectCamera.Click += new System.EventHandler(this.buttonSelectCamera_Click);
			// 
			// buttonReinit
			// 
			resources.ApplyResources(this.buttonReinit, "buttonReinit");
			this.buttonReinit.Name = "buttonReinit";
			this.buttonReinit.Click += new System.EventHandler(this.buttonReinit_Click);
			// 
			// separatorPreToggle
			// 
			this.separatorPreToggle.Name = "separatorPreToggle";
			resources.ApplyResources(this.separatorPreToggle, "separatorPreToggle");
			// 
			// buttonToggleForward
			// 
			this.buttonToggleForward.Name = "buttonToggleForward";
			resources.ApplyResources(this.buttonToggleForward, "buttonToggleForward");
			this.buttonToggleForward.Click += new System.EventHandler(this.buttonToggleForward_Click);
			// 
			// buttonToggleBackward
			// 
			this.buttonToggleBackward.Name = "buttonToggleBackward";
			resources.ApplyResources(this.buttonToggleBackward, "buttonToggleBackward");
			this.buttonToggleBackward.Click += new System.EventHandler(this.buttonToggleBackward_Click);
			// 
			// buttonShowDiagram
			// 
			this.buttonShowDiagram.Name = "buttonShowDiagram";
			resources.ApplyResources(this.buttonShowDiagram, "buttonShowDiagram");
			this.buttonShowDiagram.Click += new System.EventHandler(this.buttonShowDiagram_Click);
			// 
			// buttonZoomIn
			// 
			resources.ApplyResources(this.buttonZoomIn, "buttonZoomIn");
			this.buttonZoomIn.Name = "buttonZoomIn";
			this.buttonZoomIn.Click += new System.EventHandler(this.buttonZoomIn_Click);
			// 
			// buttonZoomOut
			// 
			resources.ApplyResources(this.buttonZoomOut, "buttonZoomOut");
			this.buttonZoomOut.Name = "buttonZoomOut";
			this.buttonZoomOut.Click += new System.EventHandler(this.buttonZoomOut_Click);
			// 
			// separatorPreZoom
			// 
			this.separatorPreZoom.Name = "separatorPreZoom";
			resources.ApplyResources(this.separatorPreZoom, "separatorPreZoom");
			// 
			// buttonSelectProfile
			// 
			resources.ApplyResources(this.buttonSelectProfile, "buttonSelectProfile");
			this.buttonSelectProfile.Name = "buttonSelectProfile";
			this.buttonSelectProfile.Click += new System.EventHandler(this.buttonSelectProfile_Click);
			// 
			// buttonClearCamera
			// 
			this.buttonClearCamera.Name = "buttonClearCamera";
			resources.ApplyResources(this.buttonClearCamera, "buttonClearCamera");
			this.buttonClearCamera.Click += new System.EventHandler(this.buttonClearCamera_Click);
			// 
			// separatorPreSelectProfile
			// 
			this.separatorPreSelectProfile.Name = "separatorPreSelectProfile";
			resources.ApplyResources(this.separatorPreSelectProfile, "separatorPreSelectProfile");
			// 
			// separatorPrePlayAudio
			// 
			this.separatorPrePlayAudio.Name = "separatorPrePlayAudio";
			resources.ApplyResources(this.separatorPrePlayAudio, "separatorPrePlayAudio");
			// 
			// buttonPlayAudio
			// 
			resources.ApplyResources(this.buttonPlayAudio, "buttonPlayAudio");
			this.buttonPlayAudio.Name = "buttonPlayAudio";
			this.buttonPlayAudio.Click += new System.EventHandler(this.buttonPlayAudio_Click);
			// 
			// HistoryMainMenu
			// 
			this.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonSelectCamera,
            this.buttonClearCamera,
            this.separatorPreSelectProfile,
            this.buttonSelectProfile,
            this.buttonReinit,
            this.separatorPrePlay,
            this.buttonPlayForward,
            this.buttonPlayBack,
            this.buttonPause,
            this.separatorPreToggle,
            this.buttonToggleForward,
            this.buttonToggleBackward,
            this.separatorPreSpeed,
            this.buttonIncSpeed,
            this.buttonDecSpeed,
            this.separatorPrePlayAudio,
            this.buttonPlayAudio,
            this.separatorPreZoom,
            this.buttonZoomIn,
            this.buttonZoomOut,
            this.separatorPreHide,
            this.buttonShowLeftPanel,
            this.buttonShowDiagram});
			resources.ApplyResources(this, "$this");

		}
		#endregion

		private System.Windows.Forms.ToolStripSeparator separatorPreSpeed;
		private System.Windows.Forms.ToolStripMenuItem buttonIncSpeed;
		private System.Windows.Forms.ToolStripMenuItem buttonDecSpeed;
		private System.Windows.Forms.ToolStripSeparator separatorPreHide;
		private System.Windows.Forms.ToolStripMenuItem buttonShowLeftPanel;
		private System.Windows.Forms.ToolStripSeparator separatorPrePlay;
		private System.Windows.Forms.ToolStripMenuItem buttonSelectCamera;
		private System.Windows.Forms.ToolStripMenuItem buttonReinit;
		private System.Windows.Forms.ToolStripSeparator separatorPreToggle;
		private System.Windows.Forms.ToolStripMenuItem buttonToggleForward;
		private System.Windows.Forms.ToolStripMenuItem buttonToggleBackward;
		private System.Windows.Forms.ToolStripMenuItem buttonShowDiagram;
		private System.Windows.Forms.ToolStripMenuItem buttonZoomIn;
		private System.Windows.Forms.ToolStripMenuItem buttonZoomOut;
		private System.Windows.Forms.ToolStripSeparator separatorPreZoom;
		private System.Windows.Forms.ToolStripMenuItem buttonSelectProfile;
		private System.Windows.Forms.ToolStripMenuItem buttonClearCamera;
		private System.Windows.Forms.ToolStripSeparator separatorPreSelectProfile;
		/// <summary>
		/// The only separator whose visibility ShowButtons changes; it is shown or hidden together
		/// with buttonPlayAudio.
		/// </summary>
		private System.Windows.Forms.ToolStripSeparator separatorPrePlayAudio;
		private System.Windows.Forms.ToolStripMenuItem buttonPlayAudio;
	}
}
