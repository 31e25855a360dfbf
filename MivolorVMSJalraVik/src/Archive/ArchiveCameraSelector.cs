/*
 * Shows camera-picking dialogs limited to cameras the user may view across all server connections.
 * Both entry points first collect viewable camera IDs from every connection's configuration. The
 * single-camera path then narrows that list to cameras found in the given period limits, when any
 * are given, and passes the gray IDs and limits on to the dialog. Each method returns null unless
 * the dialog closes with OK.
 */
using Mivolor.Server;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik.Archive
{
    static class ArchiveCameraSelector
    {
        #region Choose one camera

        public static Camera SelectCamera(Form parentForm, List<CameraPeriod> limits, List<Guid> grayCameraIds, Guid currentCameraId)
        {
            // Null limits or gray IDs become empty lists, and an empty limits list turns off the
            // filtering step below.
            if (limits == null)
            {
                limits = new List<CameraPeriod>();
            }
            if (grayCameraIds == null)
            {
                grayCameraIds = new List<Guid>();
            }

            List<Guid> ids = GetAllowedCameraIds();
            if (limits.Count > 0)
            {
                FilterCamerasByLimits(ids, limits);
            }

            using (SelectCameraForm form = new SelectCameraForm(currentCameraId, ids, grayCameraIds, limits))
            {
                form.Text = Resources.ArchiveReader_SelectCameraCaption;
                form.ForceHideEmptyGroups = true;
                // The form is disposed when the using block ends, after Selected has been read.
                return (form.ShowDialog(parentForm) == DialogResult.OK) ? form.Selected : null;
            }
        }

        #endregion

        #region Choose cameras

        /// <summary>
        /// Returns the IDs chosen in the multi-select dialog, starting from the given selection, or
        /// null when it is cancelled.
        /// </summary>
        public static List<Guid> SelectCameraIds(IWin32Window owner, List<Guid> selectedCameraIds)
        {
            if (selectedCameraIds == null)
            {
                selectedCameraIds = new List<Guid>();
            }

            List<ServerConnection> connections = ServerConnectionManager.GetConnections();
            List<Guid> ids = GetAllowedCameraIds();

            using (SelectCamerasForm form = new SelectCamerasForm(selectedCameraIds, connections, ids))
            {
                form.ForceHideEmptyGroups = true;
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    return form.Values;
                }
            }

            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Keeps only cameras with view permission, in the order of the connections and then of
        /// each configuration's camera list.
        /// </summary>
        private static List<Guid> GetAllowedCameraIds()
        {
            List<ServerConnection> connections = ServerConnectionManager.GetConnections();
            List<Guid> result = new List<Guid>();
            foreach (ServerConnection connection in connections)
            {
                foreach (Camera cam in connection.Configuration.Cameras)
                {
                    if (connection.CanAccessCamera(cam.ID, AccessPermissions.CameraView))
                    {
                        result.Add(cam.ID);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes IDs in place when CameraPeriod.Search finds no period for them. The index only
        /// advances when an item is kept, so the item that shifts into slot i after RemoveAt is
        /// still checked. Example: [A,B,C] with only C matched checks A at 0, then B at 0, then C
        /// at 0, leaving [C].
        /// </summary>
        private static void FilterCamerasByLimits(List<Guid> cameraIds, List<CameraPeriod> limits)
        {
            var i = 0;
            while (i < cameraIds.Count)
            {
                if (CameraPeriod.Search(limits, cameraIds[i]) == null)
                {
                    cameraIds.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        #endregion
    }
}
