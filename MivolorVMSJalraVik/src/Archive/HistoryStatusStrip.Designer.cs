namespace Mivolor.VMS.JalraVik.Archive {
	partial class HistoryStatusStrip {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ToolStripStatusLabel labelCameraName;
		private System.Windows.Forms.ToolStripStatusLabel labelLimits;
		private System.Windows.Forms.ToolStripStatusLabel labelDate;
		private System.Windows.Forms.ToolStripStatusLabel labelStateType;

		protected override void Dispose(bool disposing) {
			if (disposing) {
				PreDispose();
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryStatusStrip));
			this.labelCameraName = new System.Windows.Forms.ToolStripStatusLabel();
			this.labelLimits = new System.Windows.Forms.ToolStripStatusLabel();
			this.labelDate = new System.Windows.Forms.ToolStripStatusLabel();
			this.labelStateType = new System.Windows.Forms.ToolStripStatusLabel();
			this.SuspendLayout();
			// 
			// labelCameraName
			// 
			resources.ApplyResources(this.labelCameraName, "labelCameraName");
			this.labelCameraName.Name = "labelCameraName";
			this.labelCameraName.Spring = true;
			// 
			// labelLimits
			// 
			resources.ApplyResources(this.labelLimits, "labelLimits");
			this.labelLimits.Name = "labelLimits";
			// 
			// labelDate
			// 
			resources.ApplyResources(this.labelDate, "labelDate");
			this.labelDate.Name = "labelDate";
			// 
			// labelStateType
			// 
			resources.ApplyResources(this.labelStateType, "labelStateType");
			this.labelStateType.Name = "labelStateType";
			this.labelStateType.Click += new System.EventHandler(this.labelStateType_Click);
			// 
			// HistoryStatusStrip
			// 
			resources.ApplyResources(this, "$this");
			this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.labelDate,
				this.labelStateType,
				this.labelCameraName,
				this.labelLimits});
			this.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
			this.ShowItemToolTips = true;
			this.SizeChanged += new System.EventHandler(this.HistoryStatusStrip_SizeChanged);
			this.ResumeLayout(false);
		}
		#endregion Component Designer generated code
	}
}
