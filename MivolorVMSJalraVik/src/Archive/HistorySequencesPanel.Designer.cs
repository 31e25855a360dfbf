namespace Mivolor.VMS.JalraVik.Archive {
	partial class HistorySequencesPanel {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Label labelTotal;
		private System.Windows.Forms.TreeView tree;
		private Mivolor.VMS.Client.LineControl lineControl;
		private System.Windows.Forms.ContextMenuStrip context;
		private System.Windows.Forms.ToolStripMenuItem contextGoToStart;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem contextExport;
		private System.Windows.Forms.ToolStripMenuItem contextGoToEnd;

		protected override void Dispose(bool disposing) {
			SetArchiveControl(null);
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistorySequencesPanel));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.labelTotal = new System.Windows.Forms.Label();
			this.tree = new System.Windows.Forms.TreeView();
			this.context = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextGoToStart = new System.Windows.Forms.ToolStripMenuItem();
			this.contextGoToEnd = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.contextExport = new System.Windows.Forms.ToolStripMenuItem();
			this.lineControl = new Mivolor.VMS.Client.LineControl();
			this.context.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "camera");
			this.imageList.Images.SetKeyName(1, "sequence");
			this.imageList.Images.SetKeyName(2, "selected");
			// 
			// labelTotal
			// 
			resources.ApplyResources(this.labelTotal, "labelTotal");
			this.labelTotal.Name = "labelTotal";
			// 
			// tree
			// 
			this.tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tree.ContextMenuStrip = this.context;
			resources.ApplyResources(this.tree, "tree");
			this.tree.HideSelection = false;
			this.tree.ImageList = this.imageList;
			this.tree.Name = "tree";
			this.tree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tree_NodeMouseDoubleClick);
			this.tree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tree_KeyDown);
			this.tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tree_MouseDown);
			// 
			// context
			// 
			this.context.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.contextGoToStart,
				this.contextGoToEnd,
				this.toolStripMenuItem1,
				this.contextExport});
			this.context.Name = "context";
			resources.ApplyResources(this.context, "context");
			this.context.Opening += new System.ComponentModel.CancelEventHandler(this.context_Opening);
			// 
			// contextGoToStart
			// 
			resources.ApplyResources(this.contextGoToStart, "contextGoToStart");
			this.contextGoToStart.Name = "contextGoToStart";
			this.contextGoToStart.Click += new System.EventHandler(this.contextGoToStart_Click);
			// 
			// contextGoToEnd
			// 
			resources.ApplyResources(this.contextGoToEnd, "contextGoToEnd");
			this.contextGoToEnd.Name = "contextGoToEnd";
			this.contextGoToEnd.Click += new System.EventHandler(this.contextGoToEnd_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// contextExport
			// 
			resources.ApplyResources(this.contextExport, "contextExport");
			this.contextExport.Name = "contextExport";
			this.contextExport.Click += new System.EventHandler(this.contextExport_Click);
			// 
			// lineControl
			// 
			resources.ApplyResources(this.lineControl, "lineControl");
			this.lineControl.ForeColor = System.Drawing.SystemColors.ButtonShadow;
			this.lineControl.Name = "lineControl";
			// 
			// HistorySequencesPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tree);
			this.Controls.Add(this.lineControl);
			this.Controls.Add(this.labelTotal);
			this.Name = "HistorySequencesPanel";
			this.context.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion Component Designer generated code
	}
}
