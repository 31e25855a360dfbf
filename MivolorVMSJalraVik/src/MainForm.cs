/*
 * Hosts the main window, which opens an archive on chosen disks, shows it in a history control and
 * toggles full-screen mode. Opening goes through a disk-selection dialog, closes any current
 * archive, installs one server connection for the chosen disks, then attaches the history control
 * to the toolbar and menu. Closing reverses this and disposes the connections. Full screen is held
 * by a helper, and the FullScreen property keeps the menu, the toolbar button and the
 * FullScreenChanged event in step with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivolor.VMS;
using Mivolor.VMS.Client;
using Mivolor.VMS.Core;
using Mivolor.VMS.Core.Client;
using Mivolor.VMS.Media;
using Mivolor.VMS.ServerDataTable;
using Mivolor.VMS.ServerDataTable.Client;
using Mivolor.VMS.ServerObjectDataTable;

namespace Mivolor.VMS.JalraVik
{
	partial class MainForm : Form
	{
		/// <summary>
		/// Owns the real full-screen state; FullScreen reads it rather than keeping its own flag.
		/// </summary>
		private FullscreenHelper _fullScreenHelper;

		public bool FullScreen
		{
			get { return _fullScreenHelper.IsFullscreen; } 
			set
			{
				// Acts only on a real change, so setting the same value neither touches the menu
				// nor raises FullScreenChanged.
				if (_fullScreenHelper.IsFullscreen != value)
				{
					_fullScreenHelper.IsFullscreen = value;
					mainMenu.Visible = !value;

					buttonFullscreen.Checked = value;
					
					OnFullScreenChanged(EventArgs.Empty);
				}
			}
		}

		public event EventHandler FullScreenChanged; 

		protected void OnFullScreenChanged(EventArgs args)
		{
			if (FullScreenChanged != null)
				FullScreenChanged(this, args);
		}

		public MainForm()
		{
			// The helper is bound to this form and must exist before any toggle handler runs.
			_fullScreenHelper = new FullscreenHelper(this);

			InitializeComponent();
			// The second strip starts where the first ends, as its width follows the font.
			toolbar.SizeChanged += (sender, e) => historyMainToolbar.Left = toolbar.Right;

			Text = string.Format(Properties.Resources.MainForm_CaptionX1, Brand.ProductShortName);
			// Brands other than the default get no logo image, only a plain panel in the scheme's
			// background color.
			if (!Brand.IsDefault)
			{
				pictureLogo.Image = null;
				pictureLogo.BackColor = VisualScheme.BackgroundColor;
			}
		}

		public void OpenArchive()
		{
			using (SelectDisksForm f = new SelectDisksForm())
			{
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					OpenArchive(f.DiskNames);
				}
			}
		}

		private void OpenArchive(List<string> diskNames)
		{
		    if (diskNames == null)
		        throw new ArgumentNullException();

			// Any exception from this point, from closing the previous archive to attaching the
			// controls, is shown in an error dialog and not rethrown.
			try
			{
				// The current archive and its connections go first, so only the new connection
				// list is set.
				CloseFile();

			    var connection = new ServerConnection(diskNames);
                ServerConnectionManager.SetConnections(new List<ServerConnection>() { connection });

				string diskNamesCombined = string.Empty;
				// Joins the names with commas: for disks A and B the caption ends in ": A, B".
				diskNames.ForEach(dn => diskNamesCombined += string.IsNullOrEmpty(diskNamesCombined) ? dn : ", " + dn);				
				Text = string.Format(Properties.Resources.MainForm_CaptionX1, Brand.ProductShortName) + ": " + diskNamesCombined;
				pictureLogo.Visible = false;

				historyControl.Visible = historyControl.Enabled = true;

				// Toolbar and menu are attached only after the history control is visible and
				// enabled.
				historyMainToolbar.SetHistoryControl(historyControl);
				mainMenu.SetHistoryControl(historyControl);
			}
			catch (Exception ex)
			{
				Program.ShowError(this, Properties.Resources._CannotLoadDataError, ex);
			}
		}	

		public void CloseFile()
		{
			Text = string.Format(Properties.Resources.MainForm_CaptionX1, Brand.ProductShortName);
			pictureLogo.Visible = true;

			historyControl.Visible = historyControl.Enabled = false;
			historyControl.InitNow(Guid.Empty,true);
			// Passing null detaches the toolbar and menu from the history control.
			historyMainToolbar.SetHistoryControl(null);
			mainMenu.SetHistoryControl(null);

		    // Connections are disposed last, after the history control, toolbar and menu have been
		    // reset.
		    ServerConnectionManager.DisposeConnections();
		}

		public void ShowAbout()
		{
			using (AboutForm f = new AboutForm(string.Format(Properties.Resources.AboutForm_CaptionX1,
                Brand.ProductShortName),
				string.Format(Properties.Resources.AboutForm_AppDescX1, Brand.ProductShortName),
				null,
				null))
			{
				f.ShowDialog();
			}
		}

		private void SaveSettings()
		{
			try
			{
				// The history control writes its state into the profile before the profile is
				// saved; any exception is dropped so closing goes on.
				this.historyControl.SaveToProfile();
				UserProfileManager.Save();
			}
			catch
			{

			}			
		}

		#region Events
		private void pictureLogo_DoubleClick(object sender, EventArgs e)
		{
			FullScreen = !FullScreen;
		}

		private void playerControl_DoubleClick(object sender, EventArgs e)
		{
			FullScreen = !FullScreen;
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The archive is closed before the settings are saved.
			CloseFile();
			SaveSettings();
		}

		private void buttonOpen_Click(object sender, EventArgs e)
		{
			OpenArchive();
		}

		private void buttonFullscreen_Click(object sender, EventArgs e)
		{
			FullScreen = !FullScreen;
		}
		#endregion		
	}
}
