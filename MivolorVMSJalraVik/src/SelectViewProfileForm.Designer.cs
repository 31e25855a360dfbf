namespace Mivolor.VMS.JalraVik
{
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class SelectViewProfileForm
    {
        private IContainer components;
        private TreeView tree;
        private ViewProfileImageList profileImages;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(SelectViewProfileForm));
            this.tree = new TreeView();
            this.profileImages = new ViewProfileImageList(this.components);
            this.SuspendLayout();

            resources.ApplyResources(this.buttonOk, "buttonOk");
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            resources.ApplyResources(this.tree, "tree");
            this.tree.FullRowSelect = true;
            this.tree.HideSelection = false;
            this.tree.ItemHeight = 24;
            this.tree.Name = "tree";
            this.tree.ShowLines = false;
            this.tree.ShowRootLines = false;
            this.tree.NodeMouseDoubleClick += this.tree_NodeMouseDoubleClick;

            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tree);
            this.Name = "SelectViewProfileForm";
            this.Controls.SetChildIndex(this.buttonOk, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.tree, 0);
            this.ResumeLayout(false);
        }
    }
}
