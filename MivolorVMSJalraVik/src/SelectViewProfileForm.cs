namespace Mivolor.VMS.JalraVik
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    partial class SelectViewProfileForm : DialogForm
    {
        /// <summary>
        /// Profiles to list; never null after construction, since a null argument becomes an empty
        /// list.
        /// </summary>
        private List<ViewProfile> _viewProfiles;

        /// <summary>
        /// The profile accepted with OK; under Mono the tree's selection changes once the dialog
        /// has closed.
        /// </summary>
        private ViewProfile _accepted;

        /// <summary>
        /// After OK the accepted profile, else the one of the selected node, or null when nothing
        /// is selected. Node tags are always ViewProfile, as set in InitForm.
        /// </summary>
        public ViewProfile Selected
        {
            get
            {
                if (this._accepted != null)
                {
                    return this._accepted;
                }

                if (this.tree.SelectedNode != null)
                {
                    return (ViewProfile)this.tree.SelectedNode.Tag;
                }

                return null;
            }
        }

        public SelectViewProfileForm(List<ViewProfile> viewProfiles)
        {
            this.InitializeComponent();
            this._viewProfiles = viewProfiles ?? new List<ViewProfile>();

            this.tree.ImageList = this.profileImages.ImageList24;
        }

        protected override void InitForm()
        {
            foreach (var profile in this._viewProfiles)
            {
                var node = new TreeNode();
                node.Tag = profile;
                // The image key comes from the profile's user description, so the icon is looked
                // up in profileImages by that string.
                node.ImageKey = node.SelectedImageKey = profile.GetUserDescription();
                node.Text = profile.Name;
                this.tree.Nodes.Add(node);
            }

            // Preselecting the first node lets OK pass FillDocument at once when any profile
            // exists.
            if (this.tree.Nodes.Count > 0)
            {
                this.tree.SelectedNode = this.tree.Nodes[0];
            }
        }

        protected override bool FillDocument()
        {
            // Blocks closing with OK while no profile is chosen; an empty list always ends here.
            if (this.Selected == null)
            {
                Program.ShowWarning(this, Properties.Resources.SelectViewProfileForm_ProfileRequired);
                return false;
            }

            return true;
        }

        protected override void SaveDocument()
        {
            this._accepted = this.Selected;
        }

        private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-click accepts only with the left button and a real selection, so it never
            // closes with a null Selected.
            if (e.Button == MouseButtons.Left && this.Selected != null)
            {
                this.AcceptChanges();
            }
        }
    }
}
