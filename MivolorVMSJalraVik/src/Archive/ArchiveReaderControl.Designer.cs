namespace Mivolor.VMS.JalraVik.Archive
{
    partial class ArchiveReaderControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PreDispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.matrixControl = new Mivolor.VMS.Client.ActiveMatrixViewControl();
            this.SuspendLayout();
            // 
            // matrixControl
            // 
            this.matrixControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.matrixControl.Location = new System.Drawing.Point(0, 0);
            this.matrixControl.Name = "matrixControl";
            this.matrixControl.Size = new System.Drawing.Size(378, 304);
            this.matrixControl.TabIndex = 0;
            this.matrixControl.SelectedIndexChanged += new System.EventHandler(this.matrixControl_SelectedIndexChanged);
            this.matrixControl.MaximizedIndexChanged += new System.EventHandler(this.matrixControl_MaximizedIndexChanged);
            // 
            // ArchiveReaderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.matrixControl);
            this.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.Name = "ArchiveReaderControl";
            this.Size = new System.Drawing.Size(378, 304);
            this.ResumeLayout(false);
        }

        #endregion

        private Mivolor.VMS.Client.ActiveMatrixViewControl matrixControl;
    }
}
