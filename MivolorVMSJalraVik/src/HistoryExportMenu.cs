/*
 * Builds a drop-down menu of export commands for a HistoryControl: save or copy the current image,
 * export video, and open Explorer. SetHistoryControl swaps the control whose StateChanged event it
 * listens to, and each change re-runs ShowButtons to enable or disable the items. Click handlers
 * pass the control's current image copy to ImageExportHelper or call ExportVideo on the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Mivolor.VMS.Client;
using Mivolor.VMS.Controls;

namespace Mivolor.VMS.JalraVik
{
    public class HistoryExportMenu : ToolStripMenuItem
    {
        /// <summary>
        /// The history view that the image and video commands act on; it is null until
        /// SetHistoryControl is given one.
        /// </summary>
        HistoryControl _historyControl;

        private IContainer components;
        private ToolStripMenuItem buttonSaveAs;
        private ToolStripMenuItem buttonCopy;
        private ToolStripMenuItem buttonSave;
        private ToolStripMenuItem buttonExportVideo;
        private ToolStripSeparator separator;
        private ToolStripMenuItem buttonExplorer;

        public HistoryExportMenu()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because ShowButtons reads the button fields;
            // with no control yet, the four export items start disabled.
            ShowButtons();
        }

        public void SetHistoryControl(HistoryControl historyControl)
        {
            // The handler is unsubscribed before the field is replaced, so the old control stops
            // calling into this menu; passing null only detaches.
            if (_historyControl != null)
            {
                _historyControl.StateChanged -= new EventHandler(historyControl_StateChanged);
            }

            _historyControl = historyControl;

            if (_historyControl != null)
            {
                _historyControl.StateChanged += new EventHandler(historyControl_StateChanged);
            }

            ShowButtons();
        }

        void ShowButtons()
        {           
            // The export items need a set control with a non-empty SelectedCameraID; Explorer
            // stays enabled because it needs no control.
            bool isRealCamera = _historyControl != null && _historyControl.SelectedCameraID != Guid.Empty;

            buttonSaveAs.Enabled = isRealCamera;
            buttonCopy.Enabled = isRealCamera;
            buttonSave.Enabled = isRealCamera;
            buttonExportVideo.Enabled = isRealCamera;

            buttonExplorer.Enabled = true;
        }

        void historyControl_StateChanged(object sender, EventArgs e)
        {
            ShowButtons();
        }

        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            // These handlers rely on ShowButtons disabling their items while no control is set.
            Image image = _historyControl.GetCurrentImageCopy();

            ImageExportHelper.SaveImage(image, DateTime.Now, false, true);
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            Image image = _historyControl.GetCurrentImageCopy();

            ImageExportHelper.CopyImageToClipboard(image, true);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            Image image = _historyControl.GetCurrentImageCopy();

            // The only difference from Save As is that SaveImage gets true as its third argument.
            ImageExportHelper.SaveImage(image, DateTime.Now, true, true);
        }

        private void buttonExportVideo_Click(object sender, EventArgs e)
        {
            _historyControl.ExportVideo();
        }

        private void buttonExplorer_Click(object sender, EventArgs e)
        {
            ImageExportHelper.RunExplorer();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaching here removes the StateChanged subscription on every Dispose call, whatever
            // the value of disposing.
            SetHistoryControl(null);

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryExportMenu));
            this.buttonSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonSave = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonExportVideo = new System.Windows.Forms.ToolStripMenuItem();
            this.separator = new System.Windows.Forms.ToolStripSeparator();
            this.buttonExplorer = new System.Windows.Forms.ToolStripMenuItem();
            // 
            // buttonSaveAs
            // 
            resources.ApplyResources(this.buttonSaveAs, "buttonSaveAs");
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // buttonCopy
            // 
            this.buttonCopy.Name = "buttonCopy";
            resources.ApplyResources(this.buttonCopy, "buttonCopy");
            this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Name = "buttonSave";
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonExportVideo
            // 
            resources.ApplyResources(this.buttonExportVideo, "buttonExportVideo");
            this.buttonExportVideo.Name = "buttonExportVideo";
            this.buttonExportVideo.Click += new System.EventHandler(this.buttonExportVideo_Click);
            // 
            // separator
            // 
            this.separator.Name = "separator";
            resources.ApplyResources(this.separator, "separator");
            // 
            // buttonExplorer
            // 
            this.buttonExplorer.Name = "buttonExplorer";
            resources.ApplyResources(this.buttonExplorer, "buttonExplorer");
            this.buttonExplorer.Click += new System.EventHandler(this.buttonExplorer_Click);
            // 
            // HistoryExportMenu
            // 
            this.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonSaveAs,
            this.buttonSave,
            this.buttonCopy,
            this.buttonExportVideo,
            this.separator,
            this.buttonExplorer});
            resources.ApplyResources(this, "$this");
        }
        #endregion
    }
}
