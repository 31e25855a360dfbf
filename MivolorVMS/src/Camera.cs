/*
 * Serializable camera and camera group objects built on GroupedObject; a camera adds four on/off
 * settings, one telling whether it records sound.
 */
using System;

namespace Mivolor.VMS
{
    [Serializable]
    public class Camera : GroupedObject
    {
        public bool Disabled { get; set; }

        /// <summary>
        /// Whether the camera records sound.
        /// </summary>
        public bool ReceiveAudio { get; set; }

        public bool UseIntelDecoder { get; set; }

        public bool ClientUseDXVA { get; set; }
    }

    [Serializable]
    public class CameraGroup : GroupedObject
    {
    }
}
