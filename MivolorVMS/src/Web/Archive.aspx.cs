using System;
using System.Globalization;
using System.Web.UI.WebControls;

namespace Mivolor.VMS.Web
{
    /// <summary>
    /// The archive of one camera: live view's cell, with the camera's archive frame at the play
    /// position, which moves on in the play direction at the chosen speed.
    /// </summary>
    public class Archive : Default
    {
        private const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        protected TextBox textDateTime;
        protected DropDownList listSpeed;
        protected HiddenField hiddenPosition;
        protected HiddenField hiddenRate;


        private PlayState State
        {
            get { return (PlayState)(ViewState["PlayState"] ?? PlayState.Pause); }
            set { ViewState["PlayState"] = value; }
        }

        private SequenceDirection Direction
        {
            get { return (SequenceDirection)(ViewState["Direction"] ?? SequenceDirection.Forward); }
            set { ViewState["Direction"] = value; }
        }

        /// <summary>
        /// The play position; the page's script moves it on while playing and posts it back.
        /// </summary>
        private DateTime Position
        {
            get { return ArchiveGateway.TimeOrigin.AddMilliseconds(long.Parse(hiddenPosition.Value, CultureInfo.InvariantCulture)); }
            set { hiddenPosition.Value = ((long)(value - ArchiveGateway.TimeOrigin).TotalMilliseconds).ToString(CultureInfo.InvariantCulture); }
        }


        /// <summary>
        /// The archive's single cell, kept for the user's session as live view's profiles are.
        /// </summary>
        protected override ViewProfile GetCurrentProfile()
        {
            string key = "ArchiveProfile/" + User.Identity.Name;
            var profile = (ViewProfile)SessionCache.GetValueOrDefault(Session, key, null);
            if (profile == null)
            {
                profile = new ViewProfile();
                profile.Cells.Add(new ViewProfileCell());
                SessionCache.SetValue(Session, key, profile);
            }
            return profile;
        }

        protected void buttonGoTo_Click(object sender, EventArgs e)
        {
            DateTime time;
            if (DateTime.TryParse(textDateTime.Text, out time))
            {
                Position = time;
            }
            else
            {
                Common.ShowError(this, App_GlobalResources.Resources.Archive_FormatError, null);
            }
        }

        protected void buttonPlay_Command(object sender, CommandEventArgs e)
        {
            State = (PlayState)Enum.Parse(typeof(PlayState), (string)e.CommandArgument);
            if (State != PlayState.Pause)
            {
                Direction = State == PlayState.Forward ? SequenceDirection.Forward : SequenceDirection.Backward;
            }
            textDateTime.Text = Position.ToString(TIME_FORMAT);
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            this.Title = String.Format(App_GlobalResources.Resources.Archive_TitleX1, Brand.ProductShortName);
            if (!IsPostBack)
            {
                Position = DateTime.Now;
                textDateTime.Text = Position.ToString(TIME_FORMAT);
            }

            // The cell is built by live view; its texts are the archive's.
            Guid cameraID = GetCurrentProfile().Cells[0].CameraID;
            Label caption = (Label)FindControlRecursive(this, "labelCaption1");
            caption.ToolTip = App_GlobalResources.Resources.Archive_PressToSelect;
            if (cameraID == Guid.Empty)
            {
                caption.Text = App_GlobalResources.Resources.Archive_CameraNotSelected;
            }
            ((DropDownList)FindControlRecursive(this, "listCameras1")).Items[0].Text = App_GlobalResources.Resources.Archive_CameraNotSelectedItem;
            ((Image)FindControlRecursive(this, "imageCancel1")).ToolTip = App_GlobalResources.Resources.Archive_CancelSelection;

            // Playback starts anew from the position on every request, and the script asks for
            // its frames in place of the snapshots.
            HiddenField hiddenField = (HiddenField)FindControlRecursive(this, "hiddenField1");
            hiddenField.Value = String.Empty;
            try
            {
                if (cameraID != Guid.Empty)
                {
                    var token = new Token(Request, User);
                    var gateway = new ArchiveGateway();
                    hiddenField.Value = gateway.GetFrameUrl(token, gateway.Initialize(token, cameraID, Position));
                }
            }
            catch (InvalidOperationException ex)
            {
                Common.ShowError(this, ex.Message, ex.InnerException);
            }

            double speed = double.Parse(listSpeed.SelectedValue, CultureInfo.InvariantCulture);
            double rate = State == PlayState.Pause ? 0 : Direction == SequenceDirection.Forward ? speed : -speed;
            hiddenRate.Value = rate.ToString(CultureInfo.InvariantCulture);
        }
    }
}
