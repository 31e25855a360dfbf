/*
 * A menu strip that routes File, View and Help commands to the main form and the user profile, and
 * passes the history control to the Archive, Navigation and Export submenus. SetHistoryControl
 * stores the control, hands it to those three submenus, and then calls ShowButtons. ShowButtons
 * sets the Close item and the three stretch items from two inputs: whether a history control is
 * set, and the profile's ImageStretchType. Each stretch click writes the profile first and then
 * refreshes, so the check marks follow the stored value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
    internal class MainMenu : MenuStrip
    {
        /// <summary>
        /// Stays null until SetHistoryControl is called, and ShowButtons treats null as no archive
        /// open.
        /// </summary>
        private HistoryControl _historyControl;
        private IContainer components;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuView;
        private ToolStripMenuItem menuHelp;
        private ToolStripMenuItem menuFileOpen;
        private ToolStripMenuItem menuFileExit;
        private ToolStripMenuItem menuHelpAbout;
        private ToolStripSeparator menuFileSeparatorN1;
        private ToolStripMenuItem menuFileClose;
        private ToolStripMenuItem menuViewFullscreen;
        private ToolStripSeparator menuViewSeparator1;
        private ToolStripMenuItem menuViewStretchWithRatio;
        private ToolStripMenuItem menuViewStretchNoRatio;
        private ToolStripMenuItem menuViewDoNotStretch;
        private HistoryMainMenu menuArchive;
        private HistoryNavigationMenu menuNavigation;
        private HistoryExportMenu menuExport;

        public MainMenu()
        {
            this.InitializeComponent();
            // Needs the items built by InitializeComponent; with no history control yet, Close and
            // all stretch items start disabled and unchecked.
            this.ShowButtons();
        }

        public void SetHistoryControl(HistoryControl historyControl)
        {
            this._historyControl = historyControl;

            // All three submenus get the same control that ShowButtons then tests.
            this.menuArchive.SetHistoryControl(historyControl);
            this.menuNavigation.SetHistoryControl(historyControl);
            this.menuExport.SetHistoryControl(historyControl);
            this.ShowButtons();
        }

        private void ShowButtons()
        {
            // Example: with a control set and OnlyResolution stored, only the no-ratio item is
            // checked; with no control set, none is checked whatever is stored.
            var hasArchive = this._historyControl != null;
            var stretchType = UserProfileManager.CurrentProfile.ImageStretchType;

            menuFileClose.Enabled = hasArchive;

            menuViewStretchWithRatio.Enabled = hasArchive;
            menuViewStretchWithRatio.Checked = hasArchive && stretchType == ImageStretchType.All;
            menuViewStretchNoRatio.Enabled = hasArchive;
            menuViewStretchNoRatio.Checked = hasArchive && stretchType == ImageStretchType.OnlyResolution;
            menuViewDoNotStretch.Enabled = hasArchive;
            menuViewDoNotStretch.Checked = hasArchive && stretchType == ImageStretchType.None;
        }

        private void player_StateTypeChanged(object sender, EventArgs e)
        {
            this.ShowButtons();
        }

        private void player_ImageStretchTypeChanged(object sender, EventArgs e)
        {
            this.ShowButtons();
        }

        private void player_PlayAudioChanged(object sender, EventArgs e)
        {
            this.ShowButtons();
        }

        private void menuFileOpen_Click(object sender, EventArgs e)
        {
            Program.MainForm.OpenArchive();
        }

        private void menuFileClose_Click(object sender, EventArgs e)
        {
            Program.MainForm.CloseFile();
        }

        private void menuFileExit_Click(object sender, EventArgs e)
        {
            Program.MainForm.Close();
        }

        private void menuViewFullscreen_Click(object sender, EventArgs e)
        {
            // Toggles the current value, so one item both enters and leaves full screen.
            Program.MainForm.FullScreen = !Program.MainForm.FullScreen;
        }

        private void menuHelpAbout_Click(object sender, EventArgs e)
        {
            Program.MainForm.ShowAbout();
        }

        private void menuViewStretchWithRatio_Click(object sender, EventArgs e)
        {
            // The profile is written before ShowButtons so the refresh reads the new value and
            // moves the check mark.
            UserProfileManager.CurrentProfile.ImageStretchType = ImageStretchType.All;
            ShowButtons();
        }

        private void menuViewStretchNoRatio_Click(object sender, EventArgs e)
        {
            UserProfileManager.CurrentProfile.ImageStretchType = ImageStretchType.OnlyResolution;
            ShowButtons();
        }

        private void menuViewDoNotStretch_Click(object sender, EventArgs e)
        {
            UserProfileManager.CurrentProfile.ImageStretchType = ImageStretchType.None;
            ShowButtons();
        }

        #region DESIGNER

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            // The base menu strip is disposed whether or not disposing is true.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies localized resources to each item by name and wires the Click handlers. The
        /// top-level menus are then added in the order File, View, Archive, Navigation, Export,
        /// Help, with layout suspended until all are added.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainMenu));
            this.menuFile = new ToolStripMenuItem();
            this.menuFileOpen = new ToolStripMenuItem();
            this.menuFileClose = new ToolStripMenuItem();
            this.menuFileSeparatorN1 = new ToolStripSeparator();
            this.menuFileExit = new ToolStripMenuItem();
            this.menuView = new ToolStripMenuItem();
            this.menuViewFullscreen = new ToolStripMenuItem();
            this.menuViewSeparator1 = new ToolStripSeparator();
            this.menuViewStretchWithRatio = new ToolStripMenuItem();
            this.menuViewStretchNoRatio = new ToolStripMenuItem();
            this.menuViewDoNotStretch = new ToolStripMenuItem();
            this.menuHelp = new ToolStripMenuItem();
            this.menuHelpAbout = new ToolStripMenuItem();
            this.menuArchive = new HistoryMainMenu();
            this.menuNavigation = new HistoryNavigationMenu();
            this.menuExport = new HistoryExportMenu();
            this.SuspendLayout();
            // 
            // menuFile
            // 
            resources.ApplyResources(this.menuFile, "menuFile");
            this.menuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuFileOpen,
            this.menuFileClose,
            this.menuFileSeparatorN1,
            this.menuFileExit});
            this.menuFile.Name = "menuFile";
            // 
            // menuFileOpen
            // 
            resources.ApplyResources(this.menuFileOpen, "menuFileOpen");
            this.menuFileOpen.Name = "menuFileOpen";
            this.menuFileOpen.Click += new EventHandler(this.menuFileOpen_Click);
            // 
            // menuFileClose
            // 
            resources.ApplyResources(this.menuFileClose, "menuFileClose");
            this.menuFileClose.Name = "menuFileClose";
            this.menuFileClose.Click += new EventHandler(this.menuFileClose_Click);
            // 
            // menuFileSeparatorN1
            // 
            resources.ApplyResources(this.menuFileSeparatorN1, "menuFileSeparatorN1");
            this.menuFileSeparatorN1.Name = "menuFileSeparatorN1";
            // 
            // menuFileExit
            // 
            resources.ApplyResources(this.menuFileExit, "menuFileExit");
            this.menuFileExit.Name = "menuFileExit";
            this.menuFileExit.Click += new EventHandler(this.menuFileExit_Click);
            // 
            // menuView
            // 
            resources.ApplyResources(this.menuView, "menuView");
            this.menuView.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuViewFullscreen,
            this.menuViewSeparator1,
            this.menuViewStretchWithRatio,
            this.menuViewStretchNoRatio,
            this.menuViewDoNotStretch});
            this.menuView.Name = "menuView";
            // 
            // menuViewFullscreen
            // 
            resources.ApplyResources(this.menuViewFullscreen, "menuViewFullscreen");
            this.menuViewFullscreen.Name = "menuViewFullscreen";
            this.menuViewFullscreen.Click += new EventHandler(this.menuViewFullscreen_Click);
            // 
            // menuViewSeparator1
            // 
            resources.ApplyResources(this.menuViewSeparator1, "menuViewSeparator1");
            this.menuViewSeparator1.Name = "menuViewSeparator1";
            // 
            // menuViewStretchWithRatio
            // 
            resources.ApplyResources(this.menuViewStretchWithRatio, "menuViewStretchWithRatio");
            this.menuViewStretchWithRatio.Name = "menuViewStretchWithRatio";
            this.menuViewStretchWithRatio.Click += new EventHandler(this.menuViewStretchWithRatio_Click);
            // 
            // menuViewStretchNoRatio
            // 
            resources.ApplyResources(this.menuViewStretchNoRatio, "menuViewStretchNoRatio");
            this.menuViewStretchNoRatio.Name = "menuViewStretchNoRatio";
            this.menuViewStretchNoRatio.Click += new EventHandler(this.menuViewStretchNoRatio_Click);
            // 
            // menuViewDoNotStretch
            // 
            resources.ApplyResources(this.menuViewDoNotStretch, "menuViewDoNotStretch");
            this.menuViewDoNotStretch.Name = "menuViewDoNotStretch";
            this.menuViewDoNotStretch.Click += new EventHandler(this.menuViewDoNotStretch_Click);
            // 
            // menuHelp
            // 
            resources.ApplyResources(this.menuHelp, "menuHelp");
            this.menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuHelpAbout});
            this.menuHelp.Name = "menuHelp";
            // 
            // menuHelpAbout
            // 
            resources.ApplyResources(this.menuHelpAbout, "menuHelpAbout");
            this.menuHelpAbout.Name = "menuHelpAbout";
            this.menuHelpAbout.Click += new EventHandler(this.menuHelpAbout_Click);
            // 
            // menuArchive
            // 
            resources.ApplyResources(this.menuArchive, "menuArchive");
            this.menuArchive.Name = "menuArchive";
            // 
            // menuNavigation
            // 
            resources.ApplyResources(this.menuNavigation, "menuNavigation");
            this.menuNavigation.Name = "menuNavigation";
            // 
            // menuExport
            // 
            resources.ApplyResources(this.menuExport, "menuExport");
            this.menuExport.Name = "menuExport";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Items.AddRange(new ToolStripItem[] {
            this.menuFile,
            this.menuView,
            this.menuArchive,
            this.menuNavigation,
            this.menuExport,
            this.menuHelp});
            this.ResumeLayout(false);

        }

        #endregion
    }
}
