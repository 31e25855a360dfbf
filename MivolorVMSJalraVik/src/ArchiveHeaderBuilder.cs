/*
 * Builds a camera header caption from the camera's name plus, depending on the style flags, the
 * frame resolution and the frame format. BuildText starts from the trimmed name and appends parts
 * through AddPart, which puts a dash before the first extra part and semicolons before later ones.
 * Clear sets every setting back to its initial value.
 */
using Mivolor.Server;
using Mivolor.VMS.Client;
using Mivolor.VMS.JalraVik.Properties;
using System;
using System.Drawing;

namespace Mivolor.VMS.JalraVik
{
    class ArchiveHeaderBuilder
    {
        #region Variables

        Camera _camera;

        public ArchiveHeaderStyle HeaderStyle
        {
            get { return _headerStyle; }
            set { _headerStyle = value; }
        }

        ArchiveHeaderStyle _headerStyle = ArchiveHeaderStyle.All;

        public Camera Camera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        public VideoFrameFormat? FrameFormat { get; set; }

        public Size FrameSize { get; set; }

        public bool IsEmpty
        {
            get
            {
                // A camera whose name is blank counts as having no header.
                return (_camera == null) || (string.IsNullOrWhiteSpace(_camera.Name));
            }
        }

        #endregion

        #region Constructors

        public ArchiveHeaderBuilder()
        {
        }

        #endregion

        #region Public methods

        public void Clear()
        {
            _camera = null;
            _headerStyle = ArchiveHeaderStyle.All;
            FrameFormat = null;
            FrameSize = Size.Empty;
        }

        public string BuildText()
        {
            // Without a name the caption stays empty and no size or format is added. Example: name
            // "Gate", size 1920x1080 and a format give "Gate - 1920x1080; " followed by the format
            // name in upper case.
            string result = NamedObject.GetObjectName(_camera).Trim();
            if (string.IsNullOrEmpty(result))
            {
                return result;
            }

            bool first = true;

            // Size.Empty means the size is unknown, so the resolution part is left out.
            if ((_headerStyle.IsSet(ArchiveHeaderStyle.Resolution)) && 
                (FrameSize != Size.Empty))
            {
                AddPart(ref result, ref first, string.Format("{0}x{1}", FrameSize.Width, FrameSize.Height));
            }

            if (_headerStyle.IsSet(ArchiveHeaderStyle.Format))
            {
                if (FrameFormat != null)
                {
                    AddPart(ref result, ref first, FrameFormat.ToString().ToUpper());
                }
            }

            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// firstStep is passed by reference so that successive calls share it: the first added part
        /// gets " - " and every later part gets "; ".
        /// </summary>
        static void AddPart(ref string result, ref bool firstStep, string value)
        {
            if (result == string.Empty)
            {
                result = value;
                firstStep = false;
            }
            else if (firstStep)
            {
                result += " - " + value;
                firstStep = false;
            }
            else
            {
                result += "; " + value;
            }
        }

        #endregion
    }
}
