/*
 * Builds the history toolbar and keeps its buttons in step with two sources, an attached
 * HistoryControl and the current user profile. The constructor subscribes to the static
 * UserProfileManager.StateChanged, and SetHistoryControl subscribes to the control's StateChanged;
 * either event runs ShowButtons, which sets enabled, checked and visible flags. Clicks forward to
 * control methods or flip its display properties, and a non-left press on either zoom button
 * resets zoom. SmallIcons switches the image size between 16x16 and 24x24. Dispose drops both
 * subscriptions before releasing the designer components.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Mivolor.VMS.Client;
using Mivolor.VMS.Client.WinForms;

namespace Mivolor.VMS.JalraVik
{
	/// <summary>
	/// Strip with history buttons.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class HistoryMainToolbar : ToolStrip, IToolStripWithSizableIcons
	{
		/// <summary>
		/// Set only through SetHistoryControl. The click handlers assume it is not null; they are
		/// reachable only when the matching button is enabled.
		/// </summary>
		private HistoryControl _historyControl;

		#region SmallIcons

		public bool SmallIcons
		{
			// Small means exactly 16x16. Any other scaling size, not only 24x24, reads as large.
			get { return ImageScalingSize == new Size(16, 16); }
			// Example: at 32x32 the toolbar reads as large, so setting false does nothing; setting
			// true gives 16x16, and setting false after that gives 24x24, not 32x32.
			set
			{
				if (value != SmallIcons)
				{
					// AutoSize is switched off and back on so the strip re-measures its items at
					// the new image size.
					AutoSize = false;
					ImageScalingSize = value ? new Size(16, 16) : new Size(24, 24);
					AutoSize = true;
					// Raised only on a real change, because the check above skips setting the same
					// value.
					Common.RaiseEvent(this, SmallIconsChanged);
				}
			}
		}

		/// <summary>
		/// Raised only from the SmallIcons setter, after the new size has been applied and the
		/// strip re-measured.
		/// </summary>
		public event EventHandler SmallIconsChanged;

		#endregion

		#region Init

		public HistoryMainToolbar()
		{
			// InitializeComponent must come first, since ShowButtons writes to the items it
			// creates.
			this.InitializeComponent();

			// With no control yet, every control-dependent button starts disabled, while zoom
			// visibility already follows the current profile.
			ShowButtons();

			// A static event: Dispose removes the handler, so the profile manager does not keep
			// this toolbar.
			UserProfileManager.StateChanged += UserProfileManager_StateChanged;
		}

		public void SetHistoryControl(HistoryControl historyControl)
		{
			if (_historyControl != null)
			{
				_historyControl.StateChanged -= historyControl_StateChanged;
			}
			//
			this._historyControl = historyControl;
			// Same detach-then-attach order as in the menu. Dispose passes null to drop the
			// subscription.
			if (_historyControl != null)
			{
				_historyControl.StateChanged += historyControl_StateChanged;
			}

			// Refreshes at once; when null is passed, as Dispose does, this disables every
			// control-dependent button.
			ShowButtons();
		}

		private void ShowButtons()
		{
			var enabled = _historyControl != null;
			// Compared with Guid.Empty, so an attached control whose SelectedCameraID is empty
			// still counts as having no camera selected.
			var selected = enabled && _historyControl.SelectedCameraID != Guid.Empty;
			var canSelectCamera = enabled && _historyControl.CanSelectCamera;
			var canMaximize = enabled && _historyControl.CanMaximizeOrRestoreCell;
			var isMaximized = enabled && _historyControl.IsCellMaximized;
			// Read without a null check, so a current profile must exist whenever this runs,
			// including in the constructor.
			var showZoomButtons = UserProfileManager.CurrentProfile.ShowZoomButtons;

			buttonShowLeftPanel.Enabled = enabled;
			buttonShowLeftPanel.Checked = enabled && _historyControl.ShowLeftPanel;
			buttonShowDiagram.Enabled = enabled;
			buttonShowDiagram.Checked = enabled && _historyControl.ShowSequenceDiagram;
			//
			separatorPreZoom.Visible = showZoomButtons;
			buttonZoomIn.Visible = showZoomButtons;
			buttonZoomOut.Visible = showZoomButtons;
			// Unlike the menu, zoom, save and export need a selected camera, meaning a non-empty
			// camera ID, not just an attached control.
			buttonZoomIn.Enabled = selected;
			buttonZoomOut.Enabled = selected;
			// Enabled says whether maximize or restore is allowed and Checked whether the cell is
			// currently maximized, so the one button shows both.
			buttonMaximize.Enabled = canMaximize;
			buttonMaximize.Checked = isMaximized;
			// The split button's main part and both drop-down entries share one flag.
			buttonSelectCamera.Enabled = canSelectCamera;
			buttonSelectCameraDrop.Enabled = canSelectCamera;
			buttonClearCameraDrop.Enabled = canSelectCamera;
			buttonSelectProfile.Enabled = enabled;
			buttonSave.Enabled = selected;
			buttonExport.Enabled = selected;
		}

		#endregion

		#region Events

		/// <summary>
		/// Runs on any profile state change, so a new ShowZoomButtons value shows or hides the zoom
		/// group without waiting for the history control.
		/// </summary>
		private void UserProfileManager_StateChanged(object sender, EventArgs e)
		{
			ShowButtons();
		}

		private void historyControl_StateChanged(object sender, EventArgs e)
		{
			ShowButtons();
		}

		private void buttonShowLeftPanel_Click(object sender, EventArgs e)
		{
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

		private void buttonZoomIn_MouseDown(object sender, MouseEventArgs e)
		{
			// Any non-left button resets zoom on press. A left press is left to the Click handler,
			// which zooms one step.
			if (e.Button != MouseButtons.Left)
			{
				_historyControl.ResetZoom();
			}
		}

		private void buttonZoomOut_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				_historyControl.ResetZoom();
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			// Takes a copy of the current frame so that saving works on a bitmap independent of
			// the live view.
			var bitmap = _historyControl.GetCurrentImageCopy();
			// The time passed is the moment of the click, not a time read from the history
			// control.
			ImageExportHelper.SaveImage(bitmap, DateTime.Now, false, true);
		}

		private void buttonExport_Click(object sender, EventArgs e)
		{
			_historyControl.ExportVideo();
		}

		private void buttonMaximize_Click(object sender, EventArgs e)
		{
			_historyControl.MaximizeOrRestore();
		}

		/// <summary>
		/// The split button's main part and its first drop-down entry make the same SelectCamera
		/// call.
		/// </summary>
		private void buttonSelectCamera_ButtonClick(object sender, EventArgs e)
		{
			_historyControl.SelectCamera();
		}

		private void buttonSelectCameraDrop_Click(object sender, EventArgs e)
		{
			_historyControl.SelectCamera();
		}

		private void buttonClearCameraDrop_Click(object sender, EventArgs e)
		{
			_historyControl.ClearCamera();
		}

		private void buttonSelectProfile_Click(object sender, EventArgs e)
		{
			_historyControl.SelectViewProfile();
		}

		protected override void Dispose(bool disposing)
		{
			// Both unsubscriptions sit outside the disposing check, so they also run when
			// disposing is false.
			SetHistoryControl(null);
			UserProfileManager.StateChanged -= UserProfileManager_StateChanged;

			if (disposing && (components != null)) { components.Dispose(); }
			base.Dispose(disposing);
		}

		#region InitializeComponent

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripButton buttonShowLeftPanel;
		private System.Windows.Forms.ToolStripButton buttonZoomIn;
		private System.Windows.Forms.ToolStripButton buttonZoomOut;
		private System.Windows.Forms.ToolStripSeparator separatorPreZoom;
		private System.Windows.Forms.ToolStripSeparator separatorPreSave;
		private System.Windows.Forms.ToolStripButton buttonExport;
		private System.Windows.Forms.ToolStripButton buttonSave;
		private System.Windows.Forms.ToolStripButton buttonShowDiagram;
		private System.Windows.Forms.ToolStripSeparator separatorPreMaximize;
		private System.Windows.Forms.ToolStripButton buttonMaximize;
		private System.Windows.Forms.ToolStripButton buttonSelectProfile;
		private System.Windows.Forms.ToolStripSeparator separatorPreSelectCamera;
		/// <summary>
		/// ButtonClick fires only for the main part; the drop-down arrow opens the select and clear
		/// entries instead.
		/// </summary>
		private System.Windows.Forms.ToolStripSplitButton buttonSelectCamera;
		private System.Windows.Forms.ToolStripMenuItem buttonSelectCameraDrop;
		private System.Windows.Forms.ToolStripSeparator separatorPreClearCellDrop;
		private System.Windows.Forms.ToolStripMenuItem buttonClearCameraDrop;
		private System.Windows.Forms.ToolStripSeparator separatorPreSelectProfile;

		/// <summary>
		/// SuspendLayout and ResumeLayout(false) keep the strip from laying out after each item is
		/// set up. The Items.AddRange order fixes the toolbar order, and the two camera entries are
		/// nested under buttonSelectCamera rather than added to the strip.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryMainToolbar));
			this.buttonShowLeftPanel = new System.Windows.Forms.ToolStripButton();
			this.buttonZoomIn = new System.Windows.Forms.ToolStripButton();
			this.buttonZoomOut = new System.Windows.Forms.ToolStripButton();
			this.separatorPreZoom = new System.Windows.Forms.ToolStripSeparator();
			this.separatorPreSave = new System.Windows.Forms.ToolStripSeparator();
			this.buttonExport = new System.Windows.Forms.ToolStripButton();
			this.buttonSave = new System.Windows.Forms.ToolStripButton();
			this.buttonShowDiagram = new System.Windows.Forms.ToolStripButton();
			this.separatorPreMaximize = new System.Windows.Forms.ToolStripSeparator();
			this.buttonMaximize = new System.Windows.Forms.ToolStripButton();
			this.buttonSelectProfile = new System.Windows.Forms.ToolStripButton();
			this.separatorPreSelectCamera = new System.Windows.Forms.ToolStripSeparator();
			this.buttonSelectCamera = new System.Windows.Forms.ToolStripSplitButton();
			this.buttonSelectCameraDrop = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreClearCellDrop = new System.Windows.Forms.ToolStripSeparator();
			this.buttonClearCameraDrop = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorPreSelectProfile = new System.Windows.Forms.ToolStripSeparator();
			this.SuspendLayout();
			// 
			// buttonShowLeftPanel
			// 
			this.buttonShowLeftPanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonShowLeftPanel, "buttonShowLeftPanel");
			this.buttonShowLeftPanel.Name = "buttonShowLeftPanel";
			this.buttonShowLeftPanel.Click += new System.EventHandler(this.buttonShowLeftPanel_Click);
			// 
			// buttonZoomIn
			// 
			this.buttonZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonZoomIn, "buttonZoomIn");
			this.buttonZoomIn.Name = "buttonZoomIn";
			this.buttonZoomIn.Click += new System.EventHandler(this.buttonZoomIn_Click);
			this.buttonZoomIn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonZoomIn_MouseDown);
			// 
			// buttonZoomOut
			// 
			this.buttonZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonZoomOut, "buttonZoomOut");
			this.buttonZoomOut.Name = "buttonZoomOut";
			this.buttonZoomOut.Click += new System.EventHandler(this.buttonZoomOut_Click);
			this.buttonZoomOut.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonZoomOut_MouseDown);
			// 
			// separatorPreZoom
			// 
			this.separatorPreZoom.Name = "separatorPreZoom";
			resources.ApplyResources(this.separatorPreZoom, "separatorPreZoom");
			// 
			// separatorPreSave
			// 
			this.separatorPreSave.Name = "separatorPreSave";
			resources.ApplyResources(this.separatorPreSave, "separatorPreSave");
			// 
			// buttonExport
			// 
			this.buttonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonExport, "buttonExport");
			this.buttonExport.Name = "buttonExport";
			this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonSave, "buttonSave");
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonShowDiagram
			// 
			this.buttonShowDiagram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonShowDiagram, "buttonShowDiagram");
			this.buttonShowDiagram.Name = "buttonShowDiagram";
			this.buttonShowDiagram.Click += new System.EventHandler(this.buttonShowDiagram_Click);
			// 
			// separatorPreMaximize
			// 
			this.separatorPreMaximize.Name = "separatorPreMaximize";
			resources.ApplyResources(this.separatorPreMaximize, "separatorPreMaximize");
			// 
			// buttonMaximize
			// 
			this.buttonMaximize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonMaximize, "buttonMaximize");
			this.buttonMaximize.Name = "buttonMaximize";
			this.buttonMaximize.Click += new System.EventHandler(this.buttonMaximize_Click);
			// 
			// buttonSelectProfile
			// 
			this.buttonSelectProfile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonSelectProfile, "buttonSelectProfile");
			this.buttonSelectProfile.Name = "buttonSelectProfile";
			this.buttonSelectProfile.Click += new System.EventHandler(this.buttonSelectProfile_Click);
			// 
			// separatorPreSelectCamera
			// 
			this.separatorPreSelectCamera.Name = "separatorPreSelectCamera";
			resources.ApplyResources(this.separatorPreSelectCamera, "separatorPreSelectCamera");
			// 
			// buttonSelectCamera
			// 
			this.buttonSelectCamera.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonSelectCamera.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonSelectCameraDrop,
            this.separatorPreClearCellDrop,
            this.buttonClearCameraDrop});
			resources.ApplyResources(this.buttonSelectCamera, "buttonSelectCamera");
			this.buttonSelectCamera.Name = "buttonSelectCamera";
			this.buttonSelectCamera.ButtonClick += new System.EventHandler(this.buttonSelectCamera_ButtonClick);
			// 
			// buttonSelectCameraDrop
			// 
			this.buttonSelectCameraDrop.Name = "buttonSelectCameraDrop";
			resources.ApplyResources(this.buttonSelectCameraDrop, "buttonSelectCameraDrop");
			this.buttonSelectCameraDrop.Click += new System.EventHandler(this.buttonSelectCameraDrop_Click);
			// 
			// separatorPreClearCellDrop
			// 
			this.separatorPreClearCellDrop.Name = "separatorPreClearCellDrop";
			resources.ApplyResources(this.separatorPreClearCellDrop, "separatorPreClearCellDrop");
			// 
			// buttonClearCameraDrop
			// 
			this.buttonClearCameraDrop.Name = "buttonClearCameraDrop";
			resources.ApplyResources(this.buttonClearCameraDrop, "buttonClearCameraDrop");
			this.buttonClearCameraDrop.Click += new System.EventHandler(this.buttonClearCameraDrop_Click);
			// 
			// separatorPreSelectProfile
			// 
			this.separatorPreSelectProfile.Name = "separatorPreSelectProfile";
			resources.ApplyResources(this.separatorPreSelectProfile, "separatorPreSelectProfile");
			// 
			// HistoryMainToolbar
			// 
			this.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonShowLeftPanel,
            this.buttonShowDiagram,
            this.separatorPreMaximize,
            this.buttonMaximize,
            this.separatorPreZoom,
            this.buttonZoomIn,
            this.buttonZoomOut,
            this.separatorPreSelectCamera,
            this.buttonSelectCamera,
            this.separatorPreSave,
            this.buttonSave,
            this.buttonExport,
            this.separatorPreSelectProfile,
            this.buttonSelectProfile});
			this.ResumeLayout(false);

		}
		#endregion
	}
}
