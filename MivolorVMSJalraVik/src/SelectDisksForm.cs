/*
 * Dialog for choosing the drives to use. InitForm lists every fixed and network drive as a
 * checkbox, pre-checked when the default archive folder already exists on it. FillDocument rejects
 * an empty selection with a warning. SaveDocument copies the checked drive names into DiskNames.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Analytics.Client.WinForms;

namespace Mivolor.VMS.JalraVik
{
    public class SelectDisksForm : DialogForm
    {
        private IContainer components;
        private CheckedListBox listBox;

        public List<string> DiskNames
        {
            get { return _diskNames; }
        }
        /// <summary>
        /// The same list instance is kept and refilled on each save, so a caller's reference to it
        /// sees the new content.
        /// </summary>
        private List<string> _diskNames = new List<string>();

        public SelectDisksForm()
        {
            InitializeComponent();
        }

        protected override void InitForm()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            // Removable, optical and other drive types are never offered.
            foreach (DriveInfo drive in drives)
                if (drive.DriveType.In(DriveType.Fixed, DriveType.Network))
                {
                    // drive.Name is the root, such as "C:\", so the check looks for the default
                    // archive folder directly under that root.
                    bool folderExists = Directory.Exists(Path.Combine(drive.Name, Mivolor.VMS.Archive.Disk.DefaultPath));
                    listBox.Items.Add(drive.Name, folderExists);
                }
        }

        protected override bool FillDocument()
        {
            // Проверить, что выбрано хоть что-то
            if (listBox.CheckedItems.Count == 0)
            {
                Program.ShowWarning(this, Properties.Resources.SelectDisksForm_SelectDisks);
                return false;
            }

            return true;
        }

        protected override void SaveDocument()
        {
            // Применить изменения
            _diskNames.Clear();
            // The items are the drive name strings added in InitForm, so ToString returns them
            // unchanged.
            foreach (object diskName in listBox.CheckedItems)
                _diskNames.Add(diskName.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectDisksForm));
            this.listBox = new CheckedListBox();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            // 
            // listBox
            // 
            resources.ApplyResources(this.listBox, "listBox");
            this.listBox.FormattingEnabled = true;
            this.listBox.Name = "listBox";
            // 
            // SelectDisksForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.listBox);
            this.Name = "SelectDisksForm";
            this.Controls.SetChildIndex(this.buttonOk, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.listBox, 0);
            this.ResumeLayout(false);
        }
    }
}
