using System;
using System.Windows.Forms;
using Mivolor.VMS;
using Mivolor.VMS.Client;
using Mivolor.VMS.Core;
using Mivolor.VMS.Core.Client;
using Mivolor.VMS.Media;

namespace Mivolor.VMS.JalraVik
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.pictureLogo = new System.Windows.Forms.PictureBox();
			this.toolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.buttonOpen = new System.Windows.Forms.ToolStripButton();
			this.toolstripSeparatorN1 = new System.Windows.Forms.ToolStripSeparator();
			this.buttonFullscreen = new System.Windows.Forms.ToolStripButton();
			this.historyMainToolbar = new HistoryMainToolbar();
			this.historyControl = new HistoryControl();
			this.mainMenu = new MainMenu();
			((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).BeginInit();
			this.toolStripPanel.SuspendLayout();
			this.toolbar.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureLogo
			// 
			this.pictureLogo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(45)))), ((int)(((byte)(58)))), ((int)(((byte)(73)))));
			resources.ApplyResources(this.pictureLogo, "pictureLogo");
			this.pictureLogo.Name = "pictureLogo";
			this.pictureLogo.TabStop = false;
			this.pictureLogo.DoubleClick += new System.EventHandler(this.pictureLogo_DoubleClick);
			// 
			// toolStripPanel
			// 
			this.toolStripPanel.Controls.Add(this.toolbar);
			this.toolStripPanel.Controls.Add(this.historyMainToolbar);
			resources.ApplyResources(this.toolStripPanel, "toolStripPanel");
			this.toolStripPanel.Name = "toolStripPanel";
			this.toolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.toolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// toolbar
			// 
			resources.ApplyResources(this.toolbar, "toolbar");
			this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolbar.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.buttonOpen,
			this.toolstripSeparatorN1,
			this.buttonFullscreen});
			this.toolbar.Name = "toolbar";
			// 
			// buttonOpen
			// 
			resources.ApplyResources(this.buttonOpen, "buttonOpen");
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// toolstripSeparatorN1
			// 
			this.toolstripSeparatorN1.Name = "toolstripSeparatorN1";
			resources.ApplyResources(this.toolstripSeparatorN1, "toolstripSeparatorN1");
			// 
			// buttonFullscreen
			// 
			this.buttonFullscreen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonFullscreen, "buttonFullscreen");
			this.buttonFullscreen.Name = "buttonFullscreen";
			this.buttonFullscreen.Click += new System.EventHandler(this.buttonFullscreen_Click);
			// 
			// historyMainToolbar
			// 
			resources.ApplyResources(this.historyMainToolbar, "historyMainToolbar");
			this.historyMainToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.historyMainToolbar.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.historyMainToolbar.Name = "historyMainToolbar";
			this.historyMainToolbar.SmallIcons = false;
			// 
			// historyControl
			// 
			resources.ApplyResources(this.historyControl, "historyControl");
			this.historyControl.LeftPanelWidth = 186;
			this.historyControl.Name = "historyControl";
			this.historyControl.PlayAudio = false;
			this.historyControl.Recompression = ArchiveRecompression.None;
			this.historyControl.SequenceDiagramScaleInMinutes = 1440;
			// 
			// mainMenu
			// 
			resources.ApplyResources(this.mainMenu, "mainMenu");
			this.mainMenu.Name = "mainMenu";
			// 
			// MainForm
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pictureLogo);
			this.Controls.Add(this.historyControl);
			this.Controls.Add(this.toolStripPanel);
			this.Controls.Add(this.mainMenu);
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).EndInit();
			this.toolStripPanel.ResumeLayout(false);
			this.toolStripPanel.PerformLayout();
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private MainMenu mainMenu;
		private System.Windows.Forms.PictureBox pictureLogo;
		private HistoryControl historyControl;
		private System.Windows.Forms.ToolStripPanel toolStripPanel;
		private HistoryMainToolbar historyMainToolbar;
		private System.Windows.Forms.ToolStrip toolbar;
		private System.Windows.Forms.ToolStripButton buttonOpen;
		private System.Windows.Forms.ToolStripButton buttonFullscreen;
		private System.Windows.Forms.ToolStripSeparator toolstripSeparatorN1;
	}
}
