/*
 * Shows a tree of servers, camera groups and the cameras the user may view, and lets a camera be
 * picked for an archive reader control. BeginWork attaches the panel to that reader and to the
 * connection manager's events and builds the tree; EndWork detaches and clears it, and Dispose
 * calls EndWork. Reload rebuilds the whole tree, while reader selection changes only refresh
 * camera node text and icons. Selecting a camera shows its record period from the reader's limits
 * and enables the action that places it in an empty cell.
 */
using Mivolor.VMS.Client;
using Mivolor.VMS.JalraVik.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik.Archive
{
	internal class HistoryCamerasPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Null when nothing is selected or when the selected node is a server or group node.
		/// </summary>
		private Camera SelectedCamera
		{
			get
			{
				if (tree.SelectedNode != null)
					return tree.SelectedNode.Tag as Camera;
				return null;
			}
		}

		private CameraGroup SelectedGroup
		{
			get
			{
				if (tree.SelectedNode != null)
					return tree.SelectedNode.Tag as CameraGroup;
				return null;
			}
		}

		/// <summary>
		/// Walks up from any selected node, including camera and group nodes, to the server node
		/// that carries the connection.
		/// </summary>
		private ServerConnection CurrentConnection
		{
			get
			{
				return GetConnectionByNode(tree.SelectedNode);
			}
		}

		private ArchiveReaderControl _archiveControl;
		/// <summary>
		/// Stays true until a Reload produces at least one server node; while true, Reload expands
		/// all servers instead of restoring the saved tree state.
		/// </summary>
		private bool _firstLoad = true;

		/// <summary>
		/// Camera IDs taken from the reader's limits at the last Reload, kept so LimitsChanged can
		/// tell whether the tree needs rebuilding.
		/// </summary>
		private System.Collections.Generic.List<System.Guid> _allowedByLimitsCameraIds = new System.Collections.Generic.List<System.Guid>();


		public HistoryCamerasPanel()
		{
			InitializeComponent();

			EnableButtons();

			IconHelper16.FillListWithCameraIcons(imageList);
		}

		public void BeginWork(ArchiveReaderControl archiveControl)
		{
			if (archiveControl == null)
				throw new System.ArgumentNullException();

			// Detaching first means a second BeginWork call does not subscribe the handlers twice
			// or leave the previous reader attached.
			EndWork();

			ServerConnectionManager.StateChanged += ServerConnectionManager_StateChanged;
			ServerConnectionManager.ConfigurationChanged += ServerConnectionManager_ConfigurationChanged;

			_archiveControl = archiveControl;
			_archiveControl.SelectionChanged += archiveControl_SelectionChanged;
			_archiveControl.LimitsChanged += archiveControl_LimitsChanged;

			Reload();
			EnableButtons();
		}

		public void EndWork()
		{
			tree.Nodes.Clear();

			ServerConnectionManager.StateChanged -= ServerConnectionManager_StateChanged;
			ServerConnectionManager.ConfigurationChanged -= ServerConnectionManager_ConfigurationChanged;

			if (_archiveControl != null)
			{
				_archiveControl.SelectionChanged -= archiveControl_SelectionChanged;
				_archiveControl.LimitsChanged -= archiveControl_LimitsChanged;
				_archiveControl = null;
			}

			_allowedByLimitsCameraIds.Clear();
			// With the reader detached, ShowLimitsInfo sees an empty limits list and hides the
			// info line and label.
			ShowLimitsInfo();
		}

		private void Reload()
		{
			// The state is captured before clearing, because clearing discards the expansion the
			// later SetState restores.
			var state = TreeOperations.GetState(tree);
			tree.Nodes.Clear();

			// Requires an attached reader, which BeginWork sets before its first Reload and before
			// any handler that calls Reload is attached.
			_allowedByLimitsCameraIds = _archiveControl.Limits.Select(l => l.CameraID).ToList();

			foreach (var connection in ServerConnectionManager.GetConnections())
			{
				var cameras = GetAllowedCameras(connection);

				// Only viewable cameras are passed in; the first callback styles camera nodes and
				// the second gives group nodes the folder icon.
				var serverNode = TreeOperations.BuildTree(connection.Configuration.CameraGroups.ToArray(),
					cameras.ToArray(), SetCameraNodeParameters,
						(n, o) => { n.ImageKey = IconHelper16.FolderKey; });
				serverNode.ImageKey = serverNode.SelectedImageKey = IconHelper16.ServerKey;
				serverNode.Tag = connection;
				serverNode.Text = connection.ServerName;

				tree.Nodes.Add(serverNode);
			}

			// first time expand all servers
			if (_firstLoad)
			{
				foreach (TreeNode n in tree.Nodes)
					n.Expand();
			}
			else
				TreeOperations.SetState(tree, state);

			// For example, with no connections the tree is empty, _firstLoad stays true, and the
			// next Reload that finds servers still expands them.
			_firstLoad = tree.Nodes.Count == 0;
			EnableButtons();
		}

		private System.Collections.Generic.List<Camera> GetAllowedCameras(ServerConnection connection)
		{
			System.Collections.Generic.List<Camera> list = new System.Collections.Generic.List<Camera>();
			foreach (Camera camera in connection.Configuration.Cameras)
			{
				if (connection.CanAccessCamera(camera.ID, AccessPermissions.ViewCameraAccess))
					list.Add(camera);
			}
			return list;
		}

		private void SetCameraNodeParameters(System.Windows.Forms.TreeNode node, IGroupedObject obj)
		{
			Camera camera = (Camera)obj;
			string text = camera.Name;
			// Decides between the plain and the added icon variants.
			bool isAdded = _archiveControl.IsCameraAdded(camera.ID);
			string imageKey;
			if (camera.Disabled)
			{
				text += Resources._camera_disabled;
				imageKey = isAdded ? IconHelper16.CameraDisabledAddedKey : IconHelper16.CameraDisabledKey;
			}
			else
			{
				imageKey = isAdded ? IconHelper16.CameraAddedKey : IconHelper16.CameraKey;
			}
			// Assigning only on a difference leaves nodes untouched when ShowAddedCameras finds
			// nothing changed.
			if (node.Text != text)
			{
				node.Text = text;
			}
			if (node.ImageKey != imageKey)
			{
				node.ImageKey = node.SelectedImageKey = imageKey;
			}
		}

		private void EnableButtons()
		{
			bool hasArchiveControl = _archiveControl != null;
			bool hasSelectedCamera = SelectedCamera != null;

			// Needs an attached reader, a camera node selected and an empty cell in the reader.
			contextSelect.Enabled = hasArchiveControl && hasSelectedCamera && _archiveControl.HasEmptyCells();
			contextExpand.Enabled = (tree.SelectedNode != null && tree.SelectedNode.Nodes.Count > 0);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Enter runs the same action as the menu item and is consumed so it goes no further.
			if (keyData == Keys.Return && contextSelect.Enabled)
			{
				contextSelect_Click(this, System.EventArgs.Empty);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void ShowAddedCameras()
		{
			// Updates every camera node in place without rebuilding, so expansion and selection
			// are kept.
			foreach (System.Windows.Forms.TreeNode node in TreeOperations.GetAllNodes(tree.Nodes))
			{
				Camera camera = node.Tag as Camera;
				if (camera != null)
				{
					SetCameraNodeParameters(node, camera);
				}
			}
		}

		private ServerConnection GetConnectionByNode(System.Windows.Forms.TreeNode node)
		{
			while (node != null && !(node.Tag is ServerConnection))
			{
				node = node.Parent;
			}
			if (node == null)
			{
				return null;
			}
			return (ServerConnection)node.Tag;
		}

		private void ShowLimitsInfo()
		{
			System.Collections.Generic.List<CameraPeriod> limits = (_archiveControl != null) ?
				_archiveControl.Limits : new System.Collections.Generic.List<CameraPeriod>();

			// A camera with a matching limit shows its RecordStart and RecordEnd; a server or
			// group node, or a camera without a limit, hides the label.
			CameraPeriod mymr = (SelectedCamera != null) ?
				limits.FirstOrDefault(l => l.CameraID == SelectedCamera.ID) : null;

			lineControl.Visible = labelInfo.Visible = (mymr != null);
			labelInfo.Text = (mymr != null) ?
				string.Format(Resources.HistoryCamerasPanel_RecordsX2, mymr.RecordStart, mymr.RecordEnd) : string.Empty;
		}

		private void ServerConnectionManager_StateChanged(object sender, System.EventArgs e)
		{
			Reload();
		}

		private void ServerConnectionManager_ConfigurationChanged(object sender, ConfigurationChangeEventArgs args)
		{
			// One matching operation is enough for a single Reload; changes to other object types
			// leave the tree as it is.
			foreach (var op in args.Operations)
			{
				if (op.Object is Camera || op.Object is CameraGroup)
				{
					Reload();
					break;
				}
			}
		}

		private void archiveControl_SelectionChanged(object sender, System.EventArgs e)
		{
			EnableButtons();

			ShowAddedCameras();
		}

		private void archiveControl_LimitsChanged(object sender, System.EventArgs e)
		{
			var newAllowedByLimitsCameraIds = _archiveControl.Limits.Select(l => l.CameraID).ToList();
			// If the reader reports the same camera IDs, for example only their periods changed,
			// the tree is not rebuilt and just the label is refreshed.
			bool equal = ListOfTExtension.AreItemsEqual(_allowedByLimitsCameraIds, newAllowedByLimitsCameraIds);
			if (!equal)
				Reload();
			ShowLimitsInfo();
		}

		private void contextSelect_Click(object sender, System.EventArgs e)
		{
			// Callers go through contextSelect, which is enabled only with a reader attached and a
			// camera selected.
			_archiveControl.SetEmptyCellCamera(SelectedCamera.ID);
		}

		private void contextExpand_Click(object sender, System.EventArgs e)
		{
			tree.SelectedNode.ExpandAll();
		}

		private void tree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			EnableButtons();
			ShowLimitsInfo();
		}

		private void tree_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			// A plain double-click, with no modifier keys held, acts like the Select menu item.
			if (Control.ModifierKeys == System.Windows.Forms.Keys.None && contextSelect.Enabled)
				contextSelect_Click(sender, e);
		}

		private void tree_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Selecting the node under the pointer on any button means a right-click opens the
			// context menu for that node, with AfterSelect updating the enabled states first.
			System.Windows.Forms.TreeNode node = tree.GetNodeAt(e.X, e.Y);
			if (node != null && tree.SelectedNode != node)
			{
				tree.SelectedNode = node;
			}
		}

		private void tree_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			System.Windows.Forms.TreeNode node = e.Item as System.Windows.Forms.TreeNode;
			if (e.Button == System.Windows.Forms.MouseButtons.Left && node != null)
			{
				// The dragged data is the Camera or CameraGroup object itself; server nodes cannot
				// be dragged.
				if (((node.Tag is Camera)) || ((node.Tag is CameraGroup)))
				{
					tree.DoDragDrop(node.Tag,
						System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move);
				}
			}
		}

		private void tree_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
		}

		private void tree_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
		}



		#region IContainer components

		/// <summary>
		/// EndWork removes the handlers from the connection manager and the reader before the
		/// designer components are released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				EndWork();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HistoryCamerasPanel));
			this.tree = new System.Windows.Forms.TreeView();
			this.context = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextSelect = new System.Windows.Forms.ToolStripMenuItem();
			this.separatorN3 = new System.Windows.Forms.ToolStripSeparator();
			this.contextExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.lineControl = new Mivolor.VMS.Client.LineControl();
			this.labelInfo = new System.Windows.Forms.Label();
			this.context.SuspendLayout();
			base.SuspendLayout();
			this.tree.AllowDrop = true;
			this.tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tree.ContextMenuStrip = this.context;
			resources.ApplyResources(this.tree, ("tree"));
			this.tree.HideSelection = false;
			this.tree.ImageList = this.imageList;
			this.tree.Name = ("tree");
			this.tree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tree_ItemDrag);
			this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
			this.tree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tree_NodeMouseDoubleClick);
			this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragDrop);
			this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
			this.tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tree_MouseDown);
			this.context.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.contextSelect,
			this.separatorN3,
			this.contextExpand});
			this.context.Name = ("context");
			resources.ApplyResources(this.context, ("context"));
			resources.ApplyResources(this.contextSelect, ("contextSelect"));
			this.contextSelect.Name = ("contextSelect");
			this.contextSelect.Click += new System.EventHandler(this.contextSelect_Click);
			this.separatorN3.Name = ("separatorN3");
			resources.ApplyResources(this.separatorN3, ("separatorN3"));
			this.contextExpand.Name = ("contextExpand");
			resources.ApplyResources(this.contextExpand, ("contextExpand"));
			this.contextExpand.Click += new System.EventHandler(this.contextExpand_Click);
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			resources.ApplyResources(this.imageList, ("imageList"));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lineControl, ("lineControl"));
			this.lineControl.ForeColor = System.Drawing.SystemColors.ButtonShadow;
			this.lineControl.Name = ("lineControl");
			resources.ApplyResources(this.labelInfo, ("labelInfo"));
			this.labelInfo.Name = ("labelInfo");
			resources.ApplyResources(this, ("$this"));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.tree);
			base.Controls.Add(this.lineControl);
			base.Controls.Add(this.labelInfo);
			base.Name = ("HistoryCamerasPanel");
			this.context.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		#endregion IContainer components



		private IContainer components;
		private System.Windows.Forms.TreeView tree;
		private System.Windows.Forms.ContextMenuStrip context;
		private System.Windows.Forms.ToolStripMenuItem contextSelect;
		private System.Windows.Forms.ToolStripMenuItem contextExpand;
		private System.Windows.Forms.ToolStripSeparator separatorN3;
		private System.Windows.Forms.ImageList imageList;
		private LineControl lineControl;
		private System.Windows.Forms.Label labelInfo;
	}
}
