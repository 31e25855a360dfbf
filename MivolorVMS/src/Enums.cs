using System;

namespace Mivolor.VMS
{
    /// <summary>
    /// How a picture fills its cell.
    /// </summary>
    [Serializable]
    public enum ImageStretchType
    {
        FitInCell,
        All,
        OnlyResolution,
        None
    }

    /// <summary>
    /// How archive video is recompressed before it is shown; local archives are read as stored.
    /// </summary>
    public enum ArchiveRecompression
    {
        None
    }

    [Flags]
    public enum AccessPermissions
    {
        None = 0,
        CameraView = 1,
        ViewCameraAccess = 2,
        CanViewAudio = 4,
        All = CameraView | ViewCameraAccess | CanViewAudio
    }

    [Flags]
    public enum SecurityRole
    {
        None = 0,
        ViewCameras = 1,
        All = ViewCameras
    }

    /// <summary>
    /// A change made to an object of the configuration.
    /// </summary>
    public class ObjectOperation
    {
        public BaseObject Object { get; set; }
    }
}
