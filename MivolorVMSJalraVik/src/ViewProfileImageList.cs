using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Image lists to view profiles.
    /// </summary>
    public class ViewProfileImageList : Component
    {
        /// <summary>
        /// 16 x 16 pixel images.
        /// </summary>
        public ImageList ImageList16
        {
            get { return imageList16; }
        }

        /// <summary>
        /// 24 x 24 pixel images.
        /// </summary>
        public ImageList ImageList24
        {
            get { return imageList24; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewProfileImageList"/> class.
        /// </summary>
        public ViewProfileImageList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewProfileImageList"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public ViewProfileImageList(IContainer container)
        {
            // Registering with the container lets it dispose this component, and with it both
            // image lists.
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// Image for the specified profile.
        /// </summary>
        /// <param name="viewProfile">The view profile.</param>
        /// <param name="isBig">if set to <c>true</c> get 24 x 24 pixel image; otherwise get 16 x 16 pixel image.</param>
        public Image GetImage(ViewProfile viewProfile, bool isBig)
        {
            if (viewProfile == null)
            {
                return null;
            }

            // Both lists carry the same keys, so a name added to one must be added to the other or
            // that size returns null.
            ImageList imageList = (isBig) ? imageList24 : imageList16;
            // Lookup is by key, so the profile's user description must exactly match one of the
            // key names set below; an unmatched description yields null.
            return imageList.Images[viewProfile.GetUserDescription()];
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ImageList imageList16;
        private System.Windows.Forms.ImageList imageList24;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Both image lists were created with components, so disposing it releases them too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewProfileImageList));
            this.imageList16 = new System.Windows.Forms.ImageList(this.components);
            this.imageList24 = new System.Windows.Forms.ImageList(this.components);
            // 
            // imageList16
            // 
            this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
            this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList16.Images.SetKeyName(0, "1 x 1");
            this.imageList16.Images.SetKeyName(1, "2 x 2");
            this.imageList16.Images.SetKeyName(2, "3 x 3");
            this.imageList16.Images.SetKeyName(3, "4 + 3");
            this.imageList16.Images.SetKeyName(4, "4 x 4");
            this.imageList16.Images.SetKeyName(5, "5 + 1");
            this.imageList16.Images.SetKeyName(6, "7 + 1");
            this.imageList16.Images.SetKeyName(7, "8 + 2");
            this.imageList16.Images.SetKeyName(8, "12 + 1");
            this.imageList16.Images.SetKeyName(9, "n * m");

            // 
            // imageList24
            // 
            this.imageList24.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList24.ImageStream")));
            this.imageList24.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList24.Images.SetKeyName(0, "1 x 1");
            this.imageList24.Images.SetKeyName(1, "2 x 2");
            this.imageList24.Images.SetKeyName(2, "3 x 3");
            this.imageList24.Images.SetKeyName(3, "4 + 3");
            this.imageList24.Images.SetKeyName(4, "4 x 4");
            this.imageList24.Images.SetKeyName(5, "5 + 1");
            this.imageList24.Images.SetKeyName(6, "7 + 1");
            this.imageList24.Images.SetKeyName(7, "8 + 2");
            this.imageList24.Images.SetKeyName(8, "12 + 1");
            this.imageList24.Images.SetKeyName(9, "n * m");
        }
        #endregion

        #endregion

    }
}
