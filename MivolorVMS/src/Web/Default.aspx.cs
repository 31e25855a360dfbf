/*
 * Builds the camera wall page. The current view profile is turned into a Matrix layout and
 * rendered as a table with one numbered cell per camera slot. Each cell is then filled from the
 * profile's camera choices, and a generated script polls snapshot images into the cells. Page_Load
 * must run CreateControlsDynamically before StartCameras and RegisterScript, because both later
 * steps and the dropdown handler find the per-cell controls by ID through FindControlRecursive.
 * Cell numbers are 1-based in control IDs and client script but 0-based in the profile's Cells
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Image = System.Web.UI.WebControls.Image;

namespace Mivolor.VMS.Web
{
    public partial class Default : Page
    {
        /// <summary>
        /// Key under which the polling script is registered; Page_Load checks it so the script is
        /// added to a response only once.
        /// </summary>
        private const string SCRIPT_NAME = "alertMe";

        /// <summary>
        /// Container that CreateControlsDynamically clears and refills with the generated table on
        /// every request.
        /// </summary>
        protected PlaceHolder placeHolder;
        /// <summary>
        /// Tells the client how many table cells were built, e.g. 1 when no profile is found and
        /// the fallback matrix is used.
        /// </summary>
        protected HiddenField hiddenCellCount;


        /// <summary>
        /// Профили отображения
        /// </summary>
        private List<ViewProfile> ViewProfiles
        {
            get
            {
                // Each read of this property calls SessionCache.GetViewProfiles again with the
                // current Session and Request.
                return SessionCache.GetViewProfiles(Session, Request);
            }
        }


        /// <summary>
        /// Камеры
        /// </summary>
        private List<CameraDescriptor> Cameras
        {
            get
            {
                return SessionCache.GetCameras(Session, Request);
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    this.Title = String.Format(
                        App_GlobalResources.Resources.Default_TitleX1,
                        Brand.ProductShortName);
                }

                // Controls are rebuilt on every request, postbacks included, so the dynamic
                // dropdowns exist for view state and for their SelectedIndexChanged events;
                // skipping this on postback would leave the handler with no control to fire on.
                CreateControlsDynamically();
                // Runs once the controls exist and fills captions, selections and snapshot URLs
                // from the profile's saved camera IDs; on a postback, a dropdown change event is
                // handled later in the page cycle, after this load.
                StartCameras();

                if (!ClientScript.IsStartupScriptRegistered(this.GetType(), SCRIPT_NAME))
                {
                    RegisterScript();
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or filling the cells is shown as a load error
                // instead of failing the request.
                Common.ShowError(this, App_GlobalResources.Resources._CannotLoadDataError, ex);
            }
        }

        /// <summary>
        /// The cell number comes from the dropdown's ID, e.g. 'listCameras3' gives 3, which
        /// addresses controls labelCaption3 and hiddenField3 and profile cell Cells[2].
        /// </summary>
        protected void listCameras_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList list = (DropDownList)sender;
            int cellIndex = Convert.ToInt32(list.ID.Replace("listCameras", String.Empty));

            Label caption = (Label)FindControlRecursive(this, "labelCaption" + cellIndex.ToString());
            HiddenField hiddenField = (HiddenField)FindControlRecursive(this, "hiddenField" + cellIndex.ToString());

            // The CameraID written below changes the profile object obtained through ViewProfiles.
            ViewProfile currentProfile = GetCurrentProfile();

            try
            {
                // Index 0 is the 'not selected' item holding Guid.Empty, and -1 means nothing is
                // selected. Both clear the cell's snapshot URL, so the reloaded page's script
                // attaches no polling handler for it.
                if (list.SelectedIndex <= 0)
                {
                    hiddenField.Value = String.Empty;
                    caption.Text = App_GlobalResources.Resources.Default_CameraNotSelected;
                    currentProfile.Cells[cellIndex - 1].CameraID = Guid.Empty;
                }
                else
                {
                    string host = DebugParams.IsDevelopMode ?
                        String.Format("{0}://{1}:{2}",
                            Common.GetProtocol(Request),
                            Common.GetHost(Request),
                            Common.GetPort(Request)) : String.Empty;

                    // The snapshot URL carries the URL-encoded user name, the URL-encoded result
                    // of Common.HashPassword_Universal for that user, and Common.ClientID.
                    // StartCameras builds the same string, so a format change has to be made in
                    // both places.
                    hiddenField.Value = String.Format(
                        "{0}/rsapi/snapshot?id={1}&user={2}&password={3}&source=webclient&clientid={4}",
                        host,
                        list.SelectedValue,
                        Server.UrlEncode(Common.GetUserName(User)),
                        Server.UrlEncode(Common.HashPassword_Universal(Common.GetUserName(User), Common.GetPassword(User))),
                        Common.ClientID
                        );

                    caption.Text = list.SelectedItem.Text;
                    currentProfile.Cells[cellIndex - 1].CameraID = Guid.Parse(list.SelectedValue);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves the profile ID from the ProfileID query parameter. When it is missing or not a
        /// GUID, the first profile's ID is used, and with no profiles Guid.Empty is returned. A
        /// well-formed GUID that names no profile is returned as is, so GetCurrentProfile then
        /// yields null.
        /// </summary>
        private Guid GetCurrentProfileID()
        {
            Guid profileID = Guid.Empty;
            string temp = Request.QueryString["ProfileID"];
            if (temp == null)
            {
                if (ViewProfiles.Count > 0)
                {
                    profileID = ViewProfiles[0].ID;
                }
            }
            else
            {
                if (!Guid.TryParse(temp, out profileID))
                {
                    if (ViewProfiles.Count > 0)
                    {
                        profileID = ViewProfiles[0].ID;
                    }
                }
            }
            return profileID;
        }

        /// <summary>
        /// For each cell k in 1..count this emits updateTimerfuncK, which cancels its own interval
        /// and requests a fresh image into an off-screen Image. It also emits showForegroundImageK,
        /// which copies that image into imageVideoK, or blankImageUrl when isImageOk fails, and
        /// schedules the next request requestDelay ms later. Each cell therefore has one snapshot
        /// request in flight at a time. The script relies on page-level getBackgroundImageUrl,
        /// isImageOk, blankImageUrl and resizeCells.
        /// </summary>
        private void RegisterScript()
        {
            ViewProfile profile = GetCurrentProfile();
            // With no current profile the count is 0, and the script only declares empty arrays
            // and an onload that calls resizeCells.
            int count = profile != null ? profile.Cells.Count : 0;

            string script = String.Empty;
            string timersScript = String.Empty;
            string handlersScript = String.Empty;
            string onloadScript = String.Empty;

            for (int i = 1; i <= count; i++)
            {
                script += @"
                    function updateTimerfunc" + i.ToString() + @"() {
                        clearInterval(updateTimer[" + i.ToString() + @"]);
                        backgroundImage[" + i.ToString() + @"].src = getBackgroundImageUrl(" + i.ToString() + @");
                    }

                    function showForegroundImage" + i.ToString() + @"() {
                        if (isImageOk(backgroundImage[" + i.ToString() + @"])) {
                            document.getElementById('imageVideo" + i.ToString() + @"').src = backgroundImage[" + i.ToString() + @"].src;
                        }
                        else {
                            document.getElementById('imageVideo" + i.ToString() + @"').src = blankImageUrl;
                        }

                        setTimeout(updateTimerfunc" + i.ToString() + @", requestDelay);
                    }";
            }

            // setInterval starts each cell's first request after 50 ms. updateTimerfuncK clears
            // that interval on its first run, so from then on only the setTimeout chain drives the
            // cell.
            timersScript = @"
                var requestDelay = 50;

                var backgroundImage = new Array();
                for (var i = 1; i <=" + count.ToString() + @"; i++) {
                    backgroundImage[i] = new Image();
                }

                var updateTimer = new Array();
                for (var i = 1; i <= " + count.ToString() + @"; i++) {
                    updateTimer[i] = setInterval('updateTimerfunc' + i + '()', requestDelay);
                }";

            for (int i = 1; i <= count; i++)
            {
                // Emits one 'if (i == k)' block per cell so that, inside the client loop over i,
                // each Image gets the onload/onerror handler bound to its own numbered function;
                // e.g. with 2 cells the loop body holds two such blocks.
                handlersScript += @"
                    if (i == " + i.ToString() + @") {
                        backgroundImage[i].onload = backgroundImage[i].onerror = showForegroundImage" + i.ToString() + @";
                    }";
            }

            // Handlers are attached only for cells whose hidden field holds a snapshot URL. An
            // empty value compares equal to 0 in JavaScript, so such a cell gets no handler and
            // its chain stops after the first timed request.
            onloadScript = @"
                onload = function () {
                    for (var i = 1; i <= " + count.ToString() + @"; i++) {
                        if (document.getElementById('hiddenField' + i).value != 0) {
                            " + handlersScript + @"
                            backgroundImage[i].src = getBackgroundImageUrl(i);
                        }
                    }
                
                    resizeCells();
                };";

            script += timersScript;
            script += onloadScript;

            // The final true makes ClientScript wrap the text in a script element.
            ClientScript.RegisterStartupScript(this.GetType(), SCRIPT_NAME, script, true);
        }

        /// <summary>
        /// Returns the profile whose ID matches GetCurrentProfileID, or null; it is virtual so a
        /// derived page can choose the profile another way. The lambda re-runs GetCurrentProfileID
        /// for each profile it compares.
        /// </summary>
        protected virtual ViewProfile GetCurrentProfile()
        {
            return ViewProfiles.FirstOrDefault(vp => vp.ID == GetCurrentProfileID());
        }

        /// <summary>
        /// When there is no profile or the conversion fails, a 1×1 matrix is used; without a
        /// profile, that cell is backed by a new ViewProfileCell. Each cell N gets a clickable
        /// caption (divCaptionN/labelCaptionN) and the snapshot URL field hiddenFieldN. It also
        /// gets a hidden camera picker (divCamerasN/listCamerasN with imageCancelN), the picture
        /// imageVideoN and its size percentages in hiddenCellHeightN/hiddenCellWidthN.
        /// </summary>
        private void CreateControlsDynamically()
        {
            ViewProfile currentProfile = GetCurrentProfile();
            List<CameraDescriptor> cameras = Cameras;

            Matrix matrix;
            if (currentProfile == null ||
                !MatrixConverter.TryConvertViewProfileToMatrix(currentProfile, out matrix))
            {
                matrix = new Matrix(1, 1);
            }


            Table tableMain = new Table();
            tableMain.ID = "tableMain";
            // Static client ID mode keeps the rendered id exactly as set, here and on every
            // per-cell control, so client script can find elements by literal IDs such as
            // 'imageVideo3'.
            tableMain.ClientIDMode = ClientIDMode.Static;
            tableMain.CellPadding = 0;
            tableMain.CellSpacing = 4;
            tableMain.Attributes["style"] = "width: 100%; height: 100%; vertical-align: middle; text-align: center; border-collapse: collapse";

            // Clearing first keeps a repeated call from adding a second table.
            this.placeHolder.Controls.Clear();
            this.placeHolder.Controls.Add(tableMain);

            hiddenCellCount.Value = matrix.CellCount.ToString();


            int lastRowLocationY = -1;
            TableRow tableRow = null;
            for (int cellIndex = 0; cellIndex < matrix.CellCount; cellIndex++)
            {
                Point cellLocation = matrix.GetCellLocation(cellIndex);
                Size cellSize = matrix.GetCellSize(cellIndex);

                // With a profile, matrix cell cellIndex is paired with Cells[cellIndex], whose
                // spans set the table cell's RowSpan and ColumnSpan.
                ViewProfileCell cell = currentProfile == null ?
                    new ViewProfileCell() :
                    currentProfile.Cells[cellIndex];

                // Integer percentages of the whole matrix; e.g. a 2-wide cell in a 3-column matrix
                // gives 200 / 3 = 66, and a 1-high cell in a 2-row matrix gives 50. Fractions are
                // dropped, so the widths in a row can sum to less than 100.
                int cellWidth = (100 * cellSize.Width) / matrix.Size.Width;
                int cellHeight = (100 * cellSize.Height) / matrix.Size.Height;


                // Adds as many rows as the cell's Y has moved down since the previous cell. The
                // first cell at Y 0 after the start value -1 adds one row; a cell at Y 2 after one
                // at Y 0 adds two, leaving a row for spanning cells to fill. A cell whose Y is not
                // greater than the last one adds none and goes into the most recently added row.
                for (int i = 0; i < cellLocation.Y - lastRowLocationY; i++)
                {
                    tableRow = new TableRow();
                    tableRow.ID = "tableRow" + (tableMain.Rows.Count + 1).ToString();
                    tableMain.Rows.Add(tableRow);
                }
                lastRowLocationY = cellLocation.Y;


                TableCell tableCell = new TableCell();
                tableCell.ID = "tableCell" + (cellIndex + 1).ToString();
                tableCell.ClientIDMode = ClientIDMode.Static;
                tableCell.RowSpan = cell.RowSpan;
                tableCell.ColumnSpan = cell.ColSpan;
                tableCell.Style.Add("border", "1px solid #4f6983");

                tableRow.Cells.Add(tableCell);


                HtmlGenericControl divCaption = new HtmlGenericControl("div");
                divCaption.ID = "divCaption" + (cellIndex + 1).ToString();
                divCaption.ClientIDMode = ClientIDMode.Static;
                divCaption.Attributes["style"] = "margin-top:3px; text-align:center";
                // Clicking the caption calls the client function cameraName_click with the 1-based
                // cell number.
                divCaption.Attributes.Add("onClick", "cameraName_click(" + (cellIndex + 1).ToString() + ");");

                Label labelCaption = new Label();
                labelCaption.ID = "labelCaption" + (cellIndex + 1).ToString();
                labelCaption.ClientIDMode = ClientIDMode.Static;
                labelCaption.ForeColor = Color.White;
                labelCaption.Text = App_GlobalResources.Resources.Default_CameraNotSelected;
                labelCaption.ToolTip = App_GlobalResources.Resources.Default_PressToSelect;
                labelCaption.Style.Add("text-decoration", "underline");
                labelCaption.Style.Add("cursor", "pointer");
                divCaption.Controls.Add(labelCaption);

                tableCell.Controls.Add(divCaption);


                HiddenField hiddenField = new HiddenField();
                hiddenField.ID = "hiddenField" + (cellIndex + 1).ToString();
                hiddenField.ClientIDMode = ClientIDMode.Static;

                tableCell.Controls.Add(hiddenField);


                HtmlGenericControl divCameras = new HtmlGenericControl("div");
                divCameras.ID = "divCameras" + (cellIndex + 1).ToString();
                divCameras.ClientIDMode = ClientIDMode.Static;
                // The camera picker starts hidden by display:none.
                divCameras.Attributes["style"] = "display:none";

                DropDownList listCameras = new DropDownList();
                listCameras.ID = "listCameras" + (cellIndex + 1).ToString();
                listCameras.ClientIDMode = ClientIDMode.Static;
                // Each selection posts the page back, where listCameras_OnSelectedIndexChanged
                // handles it.
                listCameras.AutoPostBack = true;
                // The first item carries Guid.Empty and means 'no camera'; the change handler
                // treats index 0 that way.
                listCameras.Items.Add(new ListItem(App_GlobalResources.Resources.Default_CameraNotSelectedItem, Guid.Empty.ToString()));

                foreach (CameraDescriptor camera in cameras)
                {
                    // Every cell's list is filled from the same camera set, which StartCameras
                    // relies on when it selects a camera by ID.
                    listCameras.Items.Add(new ListItem(BuildCameraName(camera), camera.ID.ToString()));
                }

                // The handler is wired on every rebuild, because the controls are recreated on
                // each request.
                listCameras.SelectedIndexChanged += new EventHandler(this.listCameras_OnSelectedIndexChanged);

                divCameras.Controls.Add(listCameras);


                Image imageCancel = new Image();
                imageCancel.ID = "imageCancel" + (cellIndex + 1).ToString();
                imageCancel.ClientIDMode = ClientIDMode.Static;
                imageCancel.ImageUrl = @"/Images/CancelSelection.png";
                imageCancel.Attributes.Add("onClick", "cancelSelection_click(" + (cellIndex + 1).ToString() + ");");
                imageCancel.Style.Add("vertical-align", "middle");
                imageCancel.Style.Add("text-decoration", "underline");
                imageCancel.Style.Add("cursor", "pointer");
                imageCancel.ToolTip = App_GlobalResources.Resources.Default_CancelSelection;
                divCameras.Controls.Add(imageCancel);

                tableCell.Controls.Add(divCameras);



                HtmlGenericControl divVideo = new HtmlGenericControl("div");
                divVideo.ID = "divVideo" + (cellIndex + 1).ToString();
                divVideo.ClientIDMode = ClientIDMode.Static;
                divVideo.Attributes["style"] = "padding:2px; text-align:center;";

                tableCell.Controls.Add(divVideo);


                Image imageVideo = new Image();
                imageVideo.ID = "imageVideo" + (cellIndex + 1).ToString();
                imageVideo.ClientIDMode = ClientIDMode.Static;
                // Starts as a blank image, and the client polling script replaces its src with
                // snapshots.
                imageVideo.ImageUrl = @"/Images/Blank.png";
                // Double-clicking the picture calls the client function fullScreen_click with the
                // cell number.
                imageVideo.Attributes.Add("ondblclick", "fullScreen_click(" + (cellIndex + 1).ToString() + ");");

                divVideo.Controls.Add(imageVideo);


                HiddenField hiddenCellHeight = new HiddenField();
                hiddenCellHeight.ID = "hiddenCellHeight" + (cellIndex + 1).ToString();
                hiddenCellHeight.ClientIDMode = ClientIDMode.Static;
                // The percentages computed above are handed to client script as hidden field
                // values.
                hiddenCellHeight.Value = cellHeight.ToString();

                divVideo.Controls.Add(hiddenCellHeight);


                HiddenField hiddenCellWidth = new HiddenField();
                hiddenCellWidth.ID = "hiddenCellWidth" + (cellIndex + 1).ToString();
                hiddenCellWidth.ClientIDMode = ClientIDMode.Static;
                hiddenCellWidth.Value = cellWidth.ToString();

                divVideo.Controls.Add(hiddenCellWidth);
            }
        }

        /// <summary>
        /// Fills each profile cell's controls from its saved CameraID. A matching camera gives its
        /// name as the caption, is selected in the dropdown and gets its snapshot URL written. No
        /// match shows the not-selected caption, selects the empty item and clears the URL. Each
        /// number i+1 must name a cell built by CreateControlsDynamically, otherwise the lookup
        /// returns null.
        /// </summary>
        private void StartCameras()
        {
            ViewProfile profile = GetCurrentProfile();
            if (profile == null)
            {
                // Without a profile, the fallback cell keeps the defaults set when it was built.
                return;
            }

            for (int i = 0; i < profile.Cells.Count; i++)
            {
                ViewProfileCell cell = profile.Cells[i];
                CameraDescriptor camera = Cameras.FirstOrDefault(
                    c => c.ID == cell.CameraID);

                Label caption = (Label)FindControlRecursive(
                    this, "labelCaption" + (i + 1).ToString());
                caption.Text = camera != null ?
                    BuildCameraName(camera) :
                    App_GlobalResources.Resources.Default_CameraNotSelected;

                DropDownList list = (DropDownList)FindControlRecursive(
                    this, "listCameras" + (i + 1).ToString());

                if (camera == null)
                {
                    list.SelectedValue = Guid.Empty.ToString();
                    HiddenField hiddenField = (HiddenField)FindControlRecursive(
                        this, "hiddenField" + (i + 1).ToString());
                    hiddenField.Value = String.Empty;
                }
                else
                {
                    // The value is present in the list because every list was filled from the
                    // camera collection.
                    list.SelectedValue = camera.ID.ToString();

                    string host = DebugParams.IsDevelopMode ?
                        String.Format("{0}://{1}:{2}",
                            Common.GetProtocol(Request),
                            Common.GetHost(Request),
                            Common.GetPort(Request)) : String.Empty;

                    HiddenField hiddenField = (HiddenField)FindControlRecursive(
                        this, "hiddenField" + (i + 1).ToString());
                    // Same URL format as in listCameras_OnSelectedIndexChanged; the client script
                    // checks this hidden field to decide whether to poll the cell.
                    hiddenField.Value = String.Format(
                        "{0}/rsapi/snapshot?id={1}&user={2}&password={3}&source=webclient&clientid={4}",
                        host,
                        camera.ID.ToString(),
                        Server.UrlEncode(Common.GetUserName(User)),
                        Server.UrlEncode(Common.HashPassword_Universal(Common.GetUserName(User), Common.GetPassword(User))),
                        Common.ClientID
                        );
                }
            }
        }

        /// <summary>
        /// Appends the localized disabled suffix for disabled cameras, and returns empty text for
        /// null.
        /// </summary>
        private string BuildCameraName(CameraDescriptor camera)
        {
            if (camera == null)
            {
                return String.Empty;
            }

            return camera.Disabled ?
                camera.Name + App_GlobalResources.Resources.Default_disabled :
                camera.Name;
        }

        /// <summary>
        /// Depth-first search of the control tree by server ID, not client ID. It checks a control
        /// before its children and returns the first match, or null. Each call can walk the whole
        /// page, and this page calls it several times per cell.
        /// </summary>
        protected Control FindControlRecursive(Control rootControl, string controlId)
        {
            if (rootControl.ID == controlId)
            {
                return rootControl;
            }

            foreach (Control controlToSearch in rootControl.Controls)
            {
                Control controlToReturn =
                    FindControlRecursive(controlToSearch, controlId);
                if (controlToReturn != null)
                {
                    return controlToReturn;
                }
            }
            return null;
        }
    }
}
