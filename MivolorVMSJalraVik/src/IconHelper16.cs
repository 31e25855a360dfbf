/*
 * Keys and images for 16-pixel icons. Filling an ImageList registers each key with its image, so
 * tree nodes can then refer to an icon by its key string. CreateImage maps a key to its resource
 * image.
 */
using System;
using System.Windows.Forms;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik
{
    internal static class IconHelper16
    {
        public const string FolderKey = "Folder";

        public const string CameraKey = "Camera";

        public const string CameraAddedKey = "CameraAdded";

        public const string CameraDisabledKey = "CameraDisabled";

        public const string CameraDisabledAddedKey = "CameraDisabledAdded";

        public const string ServerKey = "Server";


        public static void FillListWithCameraIcons(ImageList imageList)
        {
            if (imageList == null)
                throw new ArgumentNullException();

            // Images are added in this order. On an initially empty list, Folder gets index 0 and
            // Server gets index 5.
            string[] keys = new[]
                {
                    FolderKey, CameraKey, CameraAddedKey, CameraDisabledKey, CameraDisabledAddedKey,
                    ServerKey
                };

            // Adding to a list that already holds these keys adds them again.
            foreach (string key in keys)
                imageList.Images.Add(key, CreateImage(key));
        }

        public static System.Drawing.Image CreateImage(string imageKey)
        {
            // The case labels use the same constants as the keys, so every key in
            // FillListWithCameraIcons has a matching image.
            switch (imageKey)
            {
                case FolderKey:
                    return Resources.FolderImage16;
                case CameraKey:
                    return Resources.CameraImage16;
                case CameraAddedKey:
                    return Resources.CameraAddedImage16;
                case CameraDisabledKey:
                    return Resources.CameraDisabledImage16;
                case CameraDisabledAddedKey:
                    return Resources.CameraDisabledAddedImage16;
                case ServerKey:
                    return Resources.ServerImage16;
                default:
                    // An unknown key gives null; callers get no exception from this method.
                    return null;
            }
        }
    }
}
