/*
 * Shows a modal dialog where the user picks one camera from a tree built from every server
 * connection, holding only cameras whose ID is in the allowed list. An empty search box gives a
 * grouped tree (server node, camera groups, cameras); any search text gives a flat list of cameras
 * whose names contain it. Each rebuild clears the tree first and then tries to reselect the camera
 * chosen before. Selection changes refresh an info label with the camera's recorded period when
 * limits were given. OnFormClosing stores the camera accepted with OK, so Selected still returns
 * it after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivolor.VMS.Client;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    ///     Диалог выбора камеры
    /// </summary>
    public partial class SelectCameraForm : Form
    {
        #region Fields

        private const int PREVIEW_FPS_COUNT = 5;

        /// <summary>
        /// Camera to select on the first build, or null when the constructor got Guid.Empty;
        /// BuildTree uses it only while Selected is null.
        /// </summary>
        private Camera                _cameraToSelect;
        /// <summary>
        /// Only cameras whose ID is in this list reach the tree, so an empty list shows no cameras.
        /// </summary>
        private List<Guid>            _allowedCameraIds;
        /// <summary>
        /// Cameras in this list get the "Added" variant of their icon in SetCameraIconAndColor.
        /// </summary>
        private List<Guid>            _grayCameraIds;
        /// <summary>
        /// Null means the info label is removed in the constructor and ViewItemInfo does nothing.
        /// </summary>
        private List<CameraPeriod>    _limits;
        private bool                  _forceHideEmptyGroups;
        /// <summary>
        /// Set in OnFormClosing only when DialogResult is OK; from then on the Selected getter
        /// returns it.
        /// </summary>
        private Camera                _accepted;

        #endregion

        #region Public Properties

        /// <summary>
        ///     The selected camera
        /// </summary>
        [Browsable(false)]
        public Camera Selected
        {
            // After OK the accepted camera, as under Mono the tree's selection changes once the
            // dialog has closed.
            get { return _accepted ?? (tree.SelectedNode != null ? tree.SelectedNode.Tag as Camera : null); }
            // If the camera's node is not found, for example because the search filters it out,
            // the first root node is selected instead, as long as the tree has any node.
            private set
            {
                TreeNode node = TreeOperations.FindNode(tree.Nodes, value);
                if (node != null || tree.Nodes.Count > 0)
                    tree.SelectedNode = node ?? tree.Nodes[0];
                // With an empty tree no node gets selected and AfterSelect is not raised, so the
                // handler is called directly to clear the info label.
                if (tree.SelectedNode == null)
                    tree_AfterSelect(tree, new TreeViewEventArgs(null));
            }
        }

        /// <summary>
        ///     Get or set flag polices whether the empty camera groups will be
        ///     hidden independently of the user name rights
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        public bool ForceHideEmptyGroups { get { return _forceHideEmptyGroups; }
                                             set
                                             {
                                                 _forceHideEmptyGroups = value;
                                                 // Rebuilds only when the tree already has nodes; an
                                                 // empty tree is left as it is.
                                                 if (tree.Nodes.Count != 0) 
                                                     BuildTree(); 
                                             } 
                                           }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SelectCameraForm"/> class
        /// </summary>
        /// <param name="cameraIdToSelect">The camera id to select</param>
        /// <param name="allowedCameraIds">The collection of the cameras id which must be allowed for selection</param>
        /// <param name="grayCameraIds">The collection of the cameras id which have excluded tracks</param>
        /// <param name="limits">The video periods for cameras</param>
        public SelectCameraForm(Guid cameraIdToSelect, List<Guid> allowedCameraIds, List<Guid> grayCameraIds = null,
                                List<CameraPeriod> limits = null)
        {
            // Guid.Empty means no camera is preselected.
            _cameraToSelect = cameraIdToSelect != Guid.Empty ? ServerConnectionManager.GetObject<Camera>(cameraIdToSelect) : null;
            _allowedCameraIds = allowedCameraIds ?? new List<Guid>();
            _grayCameraIds = grayCameraIds ?? new List<Guid>();
            _limits = limits;

            // Runs after the fields are set and before BuildTree, which needs both the fields and
            // the controls.
            InitializeComponent();

            // In the designer the profile and server connections are not read and no tree is
            // built.
            if (!DesignMode)
            {
                // Setting Checked in code does not raise Click, so the profile is only read here;
                // the first BuildTree then expands the tree to match.
                buttonExpand.Checked = UserProfileManager.CurrentProfile.ExpandCamerasTree;

                IconHelper16.FillListWithCameraIcons(imageList);
                BuildTree();
            } //if
            
            // ViewItemInfo tests _limits before it touches labelItemInfo, so the disposed label is
            // never used again.
            if (_limits == null)
            {
                tableLayoutPanel.Controls.Remove(labelItemInfo);
                tableLayoutPanel.RowCount -= 1;
                labelItemInfo.Dispose();
            } //if
        }

        #endregion

        #region Private Methods

        private void BuildTree()
        {
            // The user's current selection wins over the initial camera. On the first build the
            // tree is empty, Selected is null, and _cameraToSelect is used.
            Camera oldSelected = Selected ?? _cameraToSelect;
            // Both this text and the camera names are lowercased, so matching is a
            // case-insensitive substring test.
            string text        = textFind.Text.ToLower();
            
            // The selection is read before this line because clearing the nodes loses it.
            tree.Nodes.Clear();

            try
            {
                if (text == string.Empty)
                    BuildTreeNoSearch();
                else
                    BuildTreeWithSearch(text);

                Selected = oldSelected;
            } //try
            catch (Exception ex)
            {
                // After a failure the tree may be partly filled and the old selection is not
                // restored; the expand step below still runs.
                Program.ShowError(this, Properties.Resources.Shared_CannotDisplayData, ex);
            } //catch

            if (buttonExpand.Checked)
                tree.ExpandAll();
            else
                CamerasTreeOperations.ExpandIfHasNoCameraChilds(tree.Nodes);
        }

        /// <summary>
        /// Lists matching cameras as root nodes with no server or group nodes. For example, text
        /// "gate" matches "North Gate", because "north gate".IndexOf("gate") is 6.
        /// </summary>
        private void BuildTreeWithSearch(string text)
        {
            List<ServerConnection> connectionArray = ServerConnectionManager.GetConnections();
            foreach (ServerConnection connection in connectionArray)
                foreach (Camera camera in connection.Configuration.Cameras)
                    if (camera.Name.ToLower().IndexOf(text) != -1 && _allowedCameraIds.Contains(camera.ID))
                    {
                        TreeNode node = new TreeNode(camera.Name) { Tag = camera };
                        SetCameraIconAndColor(node, camera);
                        tree.Nodes.Add(node);
                    } //if
        }

        private void BuildTreeNoSearch()
        {
            List<ServerConnection> connectionArray = ServerConnectionManager.GetConnections();

            foreach (ServerConnection connection in connectionArray)
            {
                List<Camera> cameras = connection.Configuration.Cameras.Where(
                                                                        c =>_allowedCameraIds.Contains(c.ID)).ToList();

                // Builds one root node holding the groups and allowed cameras. The callbacks give
                // cameras their icons and groups a folder icon; the root's text, tag and icon are
                // set below.
                TreeNode serverNode = TreeOperations.BuildTree(connection.Configuration.CameraGroups.ToArray(), 
                                                               cameras.ToArray(),
                                                               SetCameraIconAndColor,
                                                               (n, o) => n.ImageKey = IconHelper16.FolderKey);

                serverNode.ImageKey = serverNode.SelectedImageKey = IconHelper16.ServerKey;
                serverNode.Tag      = connection;
                serverNode.Text     = connection.ServerName;
                serverNode.Expand();

                // Empty groups are pruned when the user lacks the ViewCameras right or when
                // ForceHideEmptyGroups is set. A server left with no children is then not added at
                // all.
                bool haveViewCamerasRight = connection.Configuration.UserActualRights.GetRole(SecurityRole.ViewCameras);
                if (!haveViewCamerasRight || _forceHideEmptyGroups)
                {
                    RemoveEmptyGroupNodes(serverNode);

                    if (serverNode.Nodes.Count == 0)
                        continue;
                } //if
                
                tree.Nodes.Add(serverNode);
            } //foreach
        }

        /// <summary>
        /// Removes empty camera groups depth-first. Children are pruned before their parent is
        /// tested, so a group that only holds empty groups is removed too. The index does not
        /// advance after a removal, because the next node moves into position i. Nodes not tagged
        /// CameraGroup are always kept.
        /// </summary>
        private void RemoveEmptyGroupNodes(TreeNode node)
        {
            int i = 0;
            while (i < node.Nodes.Count)
            {
                TreeNode n = node.Nodes[i];

                if (n.Nodes.Count > 0)
                    RemoveEmptyGroupNodes(n);

                if (n.Nodes.Count == 0 && n.Tag is CameraGroup)
                    node.Nodes.Remove(n);
                else
                    i++;
            } //while
        }
		
		/// <summary>
		/// A disabled camera gets a suffix on its text. The disabled flag and membership in the
		/// gray list together choose one of four icon keys.
		/// </summary>
		private void SetCameraIconAndColor(TreeNode node, IGroupedObject obj)
        {
            Camera camera = (Camera)obj;

            bool haveExcludedTracks = _grayCameraIds.Contains(camera.ID);

            string imageKey;
            if (camera.Disabled)
            {
                node.Text += Properties.Resources._camera_disabled;
                imageKey   = haveExcludedTracks ? IconHelper16.CameraDisabledAddedKey : IconHelper16.CameraDisabledKey;
            } //if
            else
                imageKey = haveExcludedTracks ? IconHelper16.CameraAddedKey : IconHelper16.CameraKey;

            node.ImageKey = node.SelectedImageKey = imageKey;
        }

        /// <summary>
        /// Shows the recorded period of the selected camera. The text is cleared when no camera is
        /// selected or none of the limits matches it. Text is assigned only when it changes.
        /// </summary>
        private void ViewItemInfo()
        {
            if (_limits != null)
            {
                if (Selected != null)
                {
                    CameraPeriod period = CameraPeriod.Search(_limits, Selected.ID);
                    if (period != null)
                    {
                        String text = String.Format(Properties.Resources.HistorySelectCameraForm_Records, period.RecordStart, period.RecordEnd);
                        if (text != labelItemInfo.Text)
                            labelItemInfo.Text = text;
                        return;
                    } //if
                } //if

                if (labelItemInfo.Text != String.Empty)
                    labelItemInfo.Text = String.Empty;
            } //if
        }

        /// <summary>
        ///     Processes the hot keys of the dialog
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+F moves focus to the search box. Ctrl+E clears the search, which rebuilds the
            // tree through TextChanged.
            if (keyData == (Keys.Control | Keys.F))
            {
                textFind.Focus();
                return true;
            } //if

            if (keyData == (Keys.Control | Keys.E))
            {
                buttonClear_Click(this, EventArgs.Empty);
                return true;
            } //if

            // Escape pressed outside the tree only moves focus back to the tree. Escape pressed in
            // the tree reaches base handling and the Cancel button.
            if (keyData == Keys.Escape && !tree.Focused)
            {
                tree.Focus();
                return true;
            } //if

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        ///     Keeps the camera accepted with OK, before Mono changes the tree's selection
        /// </summary>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stored before base handling closes the form, so Selected keeps returning this camera
            // afterwards.
            if (DialogResult == DialogResult.OK)
                _accepted = Selected;
            base.OnFormClosing(e);
        }

        /// <summary>
        ///     Handles the Click event of the buttonOk control
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data</param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Server and group nodes leave Selected null, so the message is shown and the dialog
            // stays open.
            if (Selected == null)
                MessageBox.Show(Properties.Resources.Shared_SelectTheCamera);
            else
                DialogResult = DialogResult.OK;
        }

        /// <summary>
        ///     Handles the AfterSelect event of the tree control
        /// </summary>
        /// <param name="e">The <see cref="TreeViewEventArgs"/> instance containing the event data</param>
        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ViewItemInfo();
        }

        /// <summary>
        ///    Handles the KeyDown event of the tree control
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data</param>
        private void tree_KeyDown(object sender, KeyEventArgs e)
        {
            // Passes null args, so the handler skips its node check and accepts whatever camera is
            // selected.
            if (e.KeyData == Keys.Enter)
                tree_NodeMouseDoubleClick(this, null);
        }

        /// <summary>
        ///     Handles the NodeMouseDoubleClick event of the tree control
        /// </summary>
        private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Ignored when no camera is selected, or when the double-clicked node is not the
            // selected one.
            if (Selected == null || (e != null && e.Node != tree.SelectedNode))
                return;

            DialogResult = DialogResult.OK;
        }

        private void buttonExpand_Click(object sender, EventArgs e)
        {
            // The choice is saved to the profile. Collapsing affects only the children of server
            // nodes, so in search mode, where the roots are cameras, nothing collapses.
            UserProfileManager.CurrentProfile.ExpandCamerasTree = buttonExpand.Checked;
            if (buttonExpand.Checked)
                tree.ExpandAll();
            else
            {
                foreach (TreeNode node in tree.Nodes)
                    if (node.Tag is ServerConnection)
                        foreach (TreeNode cameraGroupNode in node.Nodes)
                            cameraGroupNode.Collapse();
            } //else
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Changing the text raises TextChanged, which rebuilds the tree.
            textFind.Text = String.Empty;
        }

        private void textFind_TextChanged(object sender, EventArgs e)
        {
            // Every edit of the search text rebuilds the whole tree from the connections.
            BuildTree();
        }

        #endregion
    }
}
