/*
 * Master page that builds the shared menu: on each load it shows or hides the sign-out, archive,
 * surveillance and LPR-owner links according to login state, then offers the session's view
 * profiles either as image buttons (one to 25 profiles) or as a drop-down list (more than 25).
 * Profiles, cameras and the LPR flag are read from SessionCache on every property access. The
 * drop-down's last selected index is kept in session so it survives redirects. Choosing a profile
 * by button or list redirects to /Default.aspx with the profile's ID in the query string.
 */
using System;
using System.Drawing.Imaging;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Mivolor.VMS.Configuration;

namespace Mivolor.VMS.Web
{
	public class SiteMaster : MasterPage
	{
		/// <summary>
		/// Up to this many profiles are shown as image buttons; above it the drop-down list
		/// replaces them.
		/// </summary>
		private const int MAX_PROFILE_BUTTONS = 25;

		protected ContentPlaceHolder HeadContent;
		protected HtmlImage imageLogo;
		protected PlaceHolder placeHolderProfiles;
		protected HyperLink linkSurveillance;
		protected DropDownList listProfiles;
		protected Label labelSeparatorPreArchive;
		protected HyperLink linkArchive;
		protected HtmlTableCell tdLabelSeparatorPreLPROwners;
		protected Label labelSeparatorPreLPROwners;
		protected HtmlTableCell tdLinkLPROwners;
		protected HyperLink linkLPROwners;
		protected Label labelSeparatorPreSignOut;
		protected LinkButton linkSignOut;
		protected ContentPlaceHolder MainContent;

		private List<ViewProfile> ViewProfiles { get { return SessionCache.GetViewProfiles (Session, Request); } }
		private List<CameraDescriptor> Cameras { get { return SessionCache.GetCameras (Session, Request); } }
		private bool IsLPRActivated { get { return SessionCache.GetIsLPRActivated (Session, Request); } }
		private int SelectedProfileComboIndex
		{
			// -1, the default when the key is absent, means no remembered drop-down selection.
			get { return (int) SessionCache.GetValueOrDefault (Session, "SelectedProfileComboIndex", -1); }
			set { SessionCache.SetValue (Session, "SelectedProfileComboIndex", value); }
		}
		
		protected void Page_Load (object sender, EventArgs e)
		{
			var loggedIn = System.Web.HttpContext.Current.User.Identity.IsAuthenticated;
			// Buttons appear only for 1 to 25 profiles; with 30 profiles they are hidden and the
			// list takes over.
			var isProfileSelectionToolsVisible = loggedIn && ViewProfiles.Count > 0 && ViewProfiles.Count <= MAX_PROFILE_BUTTONS;
			
			this.linkSignOut.Visible = this.linkArchive.Visible = this.labelSeparatorPreArchive.Visible = this.labelSeparatorPreSignOut.Visible = loggedIn;
			this.placeHolderProfiles.Visible = loggedIn && isProfileSelectionToolsVisible;
			this.linkLPROwners.Visible = this.labelSeparatorPreLPROwners.Visible = this.tdLabelSeparatorPreLPROwners.Visible = this.tdLinkLPROwners.Visible = loggedIn && IsLPRActivated;

			if (Request.Url.LocalPath.Equals ("/Default.aspx", StringComparison.OrdinalIgnoreCase)) this.linkSurveillance.CssClass = "activemenulink";
			// On the archive page the list is hidden and the remembered index is reset to -1, so
			// the next surveillance page starts from the first item unless the list keeps its own
			// selection; the surveillance link shows only when no profile buttons lead back.
			if (Request.Url.LocalPath.Equals ("/Archive.aspx", StringComparison.OrdinalIgnoreCase))
			{
				this.linkArchive.CssClass = "activemenulink";
				this.linkSurveillance.Visible = loggedIn && !isProfileSelectionToolsVisible;
				this.listProfiles.Visible = false;
				this.SelectedProfileComboIndex = -1;
			}
			else
			{
				this.linkSurveillance.Visible = false;
				// Outside the archive page the list is shown only when there are more than 25
				// profiles.
				this.listProfiles.Visible = loggedIn && ViewProfiles.Count > MAX_PROFILE_BUTTONS;
			}

			if (loggedIn)
			{
				// Any failure while building the profile controls is swallowed, and the page
				// renders without them.
				try
				{
					ShowProfilesAsImages();
					ShowProfilesInComboBox();
				}
				catch
				{ }
			}
		}

		protected void linkSignOut_Click (object sender, EventArgs e)
		{
			// The session cache is cleared before sign-out so cached profiles and cameras are not
			// reused after the next sign-in.
			SessionCache.Clear (Session);
			FormsAuthentication.SignOut();
			FormsAuthentication.RedirectToLoginPage();
		}

		protected void listProfiles_SelectedIndexChanged (object sender, EventArgs e)
		{
			var profileValue = listProfiles.SelectedValue;
			// The index is saved before the redirect, which ends the request; the next load
			// rebuilds the list from this value.
			SelectedProfileComboIndex = listProfiles.SelectedIndex;
            Response.RedirectPermanent ("/Default.aspx?ProfileID=" + profileValue);
		}

		private void imageButton_Command (object sender, CommandEventArgs e)
		{
			// CommandName holds the target URL set in ShowProfilesAsImages.
			Response.RedirectPermanent (e.CommandName);
		}

		private void ConfigureBrandImageIfNeed_OBSOLETE()
		{
			try
			{
				if (!Brand.IsDefault && Brand.Logo != null)
				{
					var brandImageFileName = Path.Combine (HostingEnvironment.ApplicationPhysicalPath, "Images", Brand.BrandName + ".jpg");
					if (!File.Exists (brandImageFileName))
					{
						using (System.Drawing.Image brandImage = Brand.ExtractLogoSafe())
							brandImage.Save (brandImageFileName, ImageFormat.Jpeg);
					}

					imageLogo.Src = "/Images/" + Brand.BrandName + ".jpg";
				}
			}
			catch { }
		}

		private void ShowProfilesAsImages()
		{
			// Controls are cleared first because Page_Load calls this on every request.
			placeHolderProfiles.Controls.Clear();
			if (ViewProfiles.Count <= MAX_PROFILE_BUTTONS)
			{
				for (int i = 0; i < ViewProfiles.Count; i++)
				{
					ViewProfile viewProfile = ViewProfiles [i];
					// The profile index in the ID keeps each button's ID distinct within the
					// placeholder.
					var imageButton = new ImageButton { ID = "ImageButton_" + i.ToString() };
					// The image is named from the file-name-safe layout description: a 2 x 2
					// profile uses /Images/2x2.png, and any unnamed layout uses /Images/nxm.png.
					imageButton.ImageUrl = string.Format ("/Images/{0}.png", viewProfile.GetUserDescription (true));
					imageButton.Command  += imageButton_Command;
					imageButton.CommandName = "/Default.aspx?ProfileID=" + viewProfile.ID.ToString();
					imageButton.ToolTip = viewProfile.Name;
					imageButton.Style.Add ("padding", "5px 5px 5px 0px");

					placeHolderProfiles.Controls.Add (imageButton);
				}
			}
		}

		private void ShowProfilesInComboBox()
		{
			// Takes the selection the list still holds from the posted request; if there is none,
			// falls back to the index kept in session.
			int index = this.listProfiles.SelectedIndex;
			if (index == -1) index = SelectedProfileComboIndex;

			listProfiles.Items.Clear();
			if (ViewProfiles.Count > MAX_PROFILE_BUTTONS)
			{
				foreach (var viewProfile in ViewProfiles)
				{
					var listItem = new ListItem (viewProfile.Name, viewProfile.ID.ToString());
					listProfiles.Items.Add (listItem);
				}

				// A missing or stale index, such as 40 after the profile count drops to 30, falls
				// back to the first item.
				if (index == -1 || index >= listProfiles.Items.Count) index = 0;
				if (index < listProfiles.Items.Count) listProfiles.SelectedIndex = index;
			}
		}
	}
}
