using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Mivolor.VMS.Client
{
    /// <summary>
    /// Saves and copies snapshots; quick saves go into the export folder.
    /// </summary>
    public static class ImageExportHelper
    {
        public static string ExportFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), Brand.ProductShortName); }
        }

        /// <summary>
        /// Saves the image, named by the time: into the export folder at once, or where the user
        /// chooses. Nothing happens without an image.
        /// </summary>
        /// <param name="quickSave">True saves into the export folder as JPEG without asking.</param>
        /// <param name="disposeImage">True disposes the image afterwards.</param>
        public static void SaveImage(Image image, DateTime time, bool quickSave, bool disposeImage)
        {
            if (image == null)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(ExportFolder);
                string fileName = "Snapshot " + time.ToString("yyyy-MM-dd HH-mm-ss-fff");
                if (quickSave)
                {
                    image.Save(Path.Combine(ExportFolder, fileName + ".jpg"), ImageFormat.Jpeg);
                    return;
                }

                using (var dialog = new SaveFileDialog { InitialDirectory = ExportFolder, FileName = fileName, Filter = "JPEG|*.jpg|PNG|*.png|BMP|*.bmp" })
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        image.Save(dialog.FileName, new[] { ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Bmp }[dialog.FilterIndex - 1]);
                    }
                }
            }
            finally
            {
                if (disposeImage)
                {
                    image.Dispose();
                }
            }
        }

        public static void CopyImageToClipboard(Image image, bool disposeImage)
        {
            if (image == null)
            {
                return;
            }

            // The clipboard gets a copy of its own: Mono reads it only when another program asks.
            Clipboard.SetImage(new Bitmap(image));
            if (disposeImage)
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// Opens the export folder in the file manager; without one, tells where it is.
        /// </summary>
        public static void RunExplorer()
        {
            Directory.CreateDirectory(ExportFolder);
            try
            {
                Process.Start(ExportFolder);
            }
            catch (Win32Exception)
            {
                MessageBox.Show(ExportFolder, Brand.ProductShortName);
            }
        }
    }
}
