/*
 * Pairs a camera identifier with a floating-point rectangle region; the parameterless constructor
 * leaves both at their default values.
 */
using System;
using System.Drawing;

namespace Mivolor.VMS.JalraVik.Archive
{
    public class ArchiveCameraRoi
    {
        public Guid CameraID { get; set; }

        public RectangleF Roi { get; set; }

        public ArchiveCameraRoi() { }

        public ArchiveCameraRoi(Guid cameraId, RectangleF roi)
        {
            CameraID = cameraId;
            Roi = roi;
        }
    }
}
