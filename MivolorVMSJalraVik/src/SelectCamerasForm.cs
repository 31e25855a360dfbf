using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivolor.VMS.Client;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    ///     Диалог выбора камер
    /// </summary>
    partial class SelectCamerasForm : Form
    {
        #region Fields

        private const int PREVIEW_FPS_COUNT = 5;
        
        private List<Guid>         _values;
        private List<ServerConnection> _allowedConnections;
        private List<Guid>         _allowedCameraIds;
        private bool               _forceHideEmptyGroups;

        #endregion

        #region Public Properties

        /// <summary>
        ///     The selected cameras
        /// </summary>
        [Browsable(false)]
        public List<Guid> Values
        {
            // Holds the initial ids, kept in step with the checks on each rebuild, and the checked
            // camera ids after OK.
            get { return _values; }
        }

        /// <summary>
        ///     The selected camera
        /// </summary>
        [Browsable(false)]
        public Camera Selected
        {
            get { return tree.SelectedNode != null ? tree.SelectedNode.Tag as Camera : null; }
            private set
            {
                // Falls back to the first root node when the camera is not found. With an empty
                // tree the handler is called directly, since AfterSelect never fires.
                TreeNode node = TreeOperations.FindNode(tree.Nodes, value);
                if (node != null || tree.Nodes.Count > 0)
                    tree.SelectedNode = node ?? tree.Nodes[0];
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
        public bool ForceHideEmptyGroups
        {
            get { return _forceHideEmptyGroups; }
            set
            {
                _forceHideEmptyGroups = value;

                // Rebuilds only when the tree already has nodes; otherwise the value applies on
                // the next rebuild.
                if (tree.Nodes.Count != 0) 
                    BuildTree(); 
            } 
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SelectCamerasForm"/> class
        /// </summary>
        /// <param name="values">The cameras which must be selected</param>
        /// <param name="allowedConnections">The collection of the server connections which data will be used</param>
        /// <param name="allowedCameraIds">The collection of the cameras id which must be allowed for selection</param>
        public SelectCamerasForm(List<Guid> values, List<ServerConnection> allowedConnections, List<Guid> allowedCameraIds)
        {
            // Null becomes an empty list, so no camera starts checked.
            _values             = values             == null ? new List<Guid>()          : values.CreateItemsCopy();
            _allowedConnections = allowedConnections ?? new List<ServerConnection>();
            // A null list becomes empty, which leaves no camera in either tree builder.
            _allowedCameraIds   = allowedCameraIds   ?? new List<Guid>();
         
            InitializeComponent();

            buttonExpand.Checked = UserProfileManager.CurrentProfile.ExpandCamerasTree;

            IconHelper16.FillListWithCameraIcons(imageList);
            BuildTree();
        }

        #endregion

        #region Private Methods

        private void BuildTree()
        {
            // Read before Clear. There is no preselected camera here, so the first build selects
            // the first root node.
            Camera oldSelected = Selected;
            string text        = textFind.Text.ToLower();
            _values            = GetCheckedCameraIds();
            
            tree.Nodes.Clear();

            try
            {
                if (text == string.Empty)
                    BuildTreeNoSearch();
                else
                    BuildTreeWithSearch(text);

                // Runs after the nodes exist. Checks are reapplied from _values on every rebuild,
                // which takes the user's checks in the tree before it is cleared.
                TreeOperations.CheckNodesByIDs(tree.Nodes, _values);
                Selected = oldSelected;
            } //try
            catch (Exception ex)
            {
                Program.ShowError(this, Properties.Resources.Shared_CannotDisplayData, ex);
            } //catch

            if (buttonExpand.Checked)
                tree.ExpandAll();
            else
                CamerasTreeOperations.ExpandIfHasNoCameraChilds(tree.Nodes);
        }

        /// <summary>
        /// The checked cameras: those of _values that the tree does not show now, and the checked
        /// camera nodes of the tree.
        /// </summary>
        private List<Guid> GetCheckedCameraIds()
        {
            List<Guid> shownIds = TreeOperations.GetAllNodes(tree.Nodes).Select(node => node.Tag).OfType<Camera>().Select(camera => camera.ID).ToList();
            return _values.Where(id => !shownIds.Contains(id)).Concat(TreeOperations.GetCheckedNodeIDs(tree.Nodes, new[] { typeof(Camera) })).ToList();
        }

        private void BuildTreeWithSearch(string text)
        {
            // Only the passed connections are listed in both modes; an empty list gives an empty
            // tree.
            foreach (ServerConnection connection in _allowedConnections)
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
            foreach (ServerConnection connection in _allowedConnections)
            {
                List<Camera> cameras = connection.Configuration.Cameras.Where(
                                                                        c => _allowedCameraIds.Contains(c.ID)).ToList();
                    
                TreeNode serverNode = TreeOperations.BuildTree(connection.Configuration.CameraGroups.ToArray(), 
                                                               cameras.ToArray(),
                                                               SetCameraIconAndColor,
                                                               (n, o) => n.ImageKey = IconHelper16.FolderKey);

                serverNode.ImageKey = serverNode.SelectedImageKey = IconHelper16.ServerKey;
                serverNode.Tag      = connection;
                serverNode.Text     = connection.ServerName;
                serverNode.Expand();

                bool haveViewCamerasRight = connection.Configuration.UserActualRights.GetRole(SecurityRole.ViewCameras);
                // Empty groups are pruned when the user lacks the ViewCameras role or hiding is
                // forced; a server left with no children is not added.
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
        /// The index advances only for kept nodes, since Remove shifts the next sibling into slot
        /// i. Children are pruned first, so a group emptied that way is removed too.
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

        private void SetCameraIconAndColor(TreeNode node, IGroupedObject obj)
        {
            // The cast throws for anything but a Camera.
            Camera camera = ((Camera)obj);

            string imageKey;
            // There are no excluded-track image variants in this dialog.
            if (camera.Disabled)
            {
                node.Text += Properties.Resources._camera_disabled;
                imageKey   = IconHelper16.CameraDisabledKey;
            } //if
            else
                imageKey = IconHelper16.CameraKey;

            node.ImageKey = node.SelectedImageKey = imageKey;
        }

        /// <summary>
        ///     Processes the hot keys of the dialog
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+F moves focus to the search box.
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

            // Escape outside the tree only moves focus to it; in the tree it falls through to
            // default handling and the CancelButton.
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
        ///     Handles the Click event of the buttonOk control
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data</param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The checked Camera nodes present in the tree now, and with a search active the
            // checked cameras that it filters out.
            _values = GetCheckedCameraIds();

            // No check is made, so an empty result still closes with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        ///     Handles the AfterSelect event of the tree control
        /// </summary>
        /// <param name="e">The <see cref="TreeViewEventArgs"/> instance containing the event data</param>
        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
        }

        private void buttonExpand_Click(object sender, EventArgs e)
        {
            UserProfileManager.CurrentProfile.ExpandCamerasTree = buttonExpand.Checked;
            if (buttonExpand.Checked)
                tree.ExpandAll();
            else
            {
                // Collapses only groups directly under server nodes; in search mode the roots are
                // cameras, so nothing changes.
                foreach (TreeNode node in tree.Nodes)
                    if (node.Tag is ServerConnection)
                        foreach (TreeNode cameraGroupNode in node.Nodes)
                            cameraGroupNode.Collapse();
            } //else
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            textFind.Text = String.Empty;
        }

        private void textFind_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke rebuilds the tree and reapplies the checks from _values.
            BuildTree();
        }

        #endregion
    }
}
