using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivolor.VMS.Client;
using Mivolor.VMS.Web;

namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// Keeps one ArchivePaintControl per cell of the view profile in the matrix control: the
    /// camera of each cell, the selected cell's picture, zoom and sound, cells moved onto each
    /// other or cameras dropped onto them, and the frames the reader hands over.
    /// </summary>
    internal class ArchiveReaderMatrixManager
    {
        private readonly ArchiveReaderControl _owner;
        private readonly ActiveMatrixViewControl _matrixControl;
        private readonly ArchiveDragAndDropHelper _dragAndDropHelper;
        private ViewProfile _profile;

        /// <summary>
        /// Replaced, never changed, so that the reader's thread can go through it.
        /// </summary>
        private List<ArchivePaintControl> _cells = new List<ArchivePaintControl>();

        public ArchiveReaderMatrixManager(ArchiveReaderControl owner, ActiveMatrixViewControl matrixControl)
        {
            _owner = owner;
            _matrixControl = matrixControl;
            _dragAndDropHelper = new ArchiveDragAndDropHelper(DragAndDropEnd);

            var profile = new ViewProfile();
            profile.Cells.Add(new ViewProfileCell());
            ConfigureMatrix(profile);
        }

        public bool AllowMoveCells
        {
            get { return _dragAndDropHelper.AllowMoveCells; }
            set { _dragAndDropHelper.AllowMoveCells = value; }
        }

        /// <summary>
        /// Builds the cells of the profile, with its cameras and sound; a profile whose cells do
        /// not tile its grid is shown as a plain grid.
        /// </summary>
        public void ConfigureMatrix(ViewProfile profile)
        {
            Matrix matrix;
            if (!MatrixConverter.TryConvertViewProfileToMatrix(profile, out matrix))
            {
                int columns = (int)Math.Ceiling(Math.Sqrt(profile.Cells.Count));
                matrix = new Matrix(columns, Math.Max(1, (profile.Cells.Count + columns - 1) / columns));
            }

            var cells = new List<ArchivePaintControl>();
            for (int i = 0; i < matrix.CellCount; i++)
            {
                ViewProfileCell profileCell = profile.Cells.ElementAtOrDefault(i) ?? new ViewProfileCell();
                var cell = new ArchivePaintControl { ContextMenuStrip = _owner.ContextMenuStrip };
                cell.CameraID = profileCell.CameraID;
                cell.SetPlayAudio(profileCell.Properties.IsSet(ViewProfileCellProperties.PlayAudio));
                _dragAndDropHelper.AddControl(cell);
                cells.Add(cell);
            }

            List<ArchivePaintControl> oldCells = _cells;
            _profile = profile;
            _cells = cells;
            _matrixControl.SetCells(matrix, cells.Cast<Control>().ToList());
            foreach (ArchivePaintControl cell in oldCells)
            {
                _dragAndDropHelper.RemoveControl(cell);
                cell.Dispose();
            }
        }

        /// <summary>
        /// The profile with the cameras and sound of the cells now.
        /// </summary>
        public ViewProfile GetCurrentProfile()
        {
            var profile = new ViewProfile { ID = _profile.ID, Name = _profile.Name, RowCount = _profile.RowCount, ColumnCount = _profile.ColumnCount };
            for (int i = 0; i < _cells.Count; i++)
            {
                ViewProfileCell cell = _profile.Cells.ElementAtOrDefault(i) ?? new ViewProfileCell();
                profile.Cells.Add(new ViewProfileCell
                {
                    ColSpan = cell.ColSpan,
                    RowSpan = cell.RowSpan,
                    CameraID = _cells[i].CameraID,
                    Properties = _cells[i].GetPlayAudio() ? ViewProfileCellProperties.PlayAudio : ViewProfileCellProperties.None
                });
            }
            return profile;
        }

        /// <summary>
        /// The camera of each cell, Guid.Empty for an empty one.
        /// </summary>
        public List<Guid> GetCameraIds()
        {
            return _cells.Select(cell => cell.CameraID).ToList();
        }

        public int GetCellCount()
        {
            return _cells.Count;
        }

        public Guid GetCellCameraId(int index)
        {
            return _cells[index].CameraID;
        }

        public void UpdateCellCamera(int index, Guid cameraId)
        {
            _cells[index].CameraID = cameraId;
        }

        public bool IsCameraAdded(Guid cameraId)
        {
            return _cells.Any(cell => cell.CameraID == cameraId);
        }

        public Guid GetSelectedCameraId()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell == null ? Guid.Empty : cell.CameraID;
        }

        public Bitmap GetSelectedCellImageCopy()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell == null ? null : cell.GetCurrentImageCopy();
        }

        public Size GetSelectedCellImageSize()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell == null ? Size.Empty : cell.GetCurrentImageSize();
        }

        public void SelectedCellZoomIn()
        {
            GetSelectedCell()?.ZoomIn();
        }

        public void SelectedCellZoomOut()
        {
            GetSelectedCell()?.ZoomOut();
        }

        public void SelectedCellResetZoom()
        {
            GetSelectedCell()?.ResetZoom();
        }

        public bool GetCanPlayAudio()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell != null && cell.GetCanPlayAudio();
        }

        public bool GetPlayAudio()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell != null && cell.GetPlayAudio();
        }

        public bool SetPlayAudio(bool value)
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell != null && cell.SetPlayAudio(value);
        }

        public bool GetCanBeDragged()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell != null && cell.CanBeDragged;
        }

        public bool GetMouseOverHeader()
        {
            ArchivePaintControl cell = GetSelectedCell();
            return cell != null && cell.IsMouseOverHeader;
        }

        public void DisableMiddleButton()
        {
            _matrixControl.MiddleButtonMaximizes = false;
        }

        /// <summary>
        /// Hands each cell its camera's frame and region; called from the reader's thread. A
        /// camera's colour is its place among the day's sequences, as in the sequence diagram.
        /// </summary>
        public void UpdateAsync(List<ArchiveReaderCameraState> cameraStates, List<CameraSequenceInfo> sequenceInfos, bool audioPlayAllowed)
        {
            foreach (ArchivePaintControl cell in _cells)
            {
                Guid cameraId = cell.CameraID;
                ArchiveReaderCameraState state = cameraId == Guid.Empty ? null : cameraStates.FirstOrDefault(s => s.CameraID == cameraId);
                int colorIndex = sequenceInfos.FindIndex(info => info.CameraID == cameraId);
                cell.UpdateAsync(state == null ? null : state.Frame, state == null ? RectangleF.Empty : state.Roi, colorIndex, audioPlayAllowed);
            }
        }

        private ArchivePaintControl GetSelectedCell()
        {
            int index = _matrixControl.SelectedIndex;
            return index >= 0 && index < _cells.Count ? _cells[index] : null;
        }

        /// <summary>
        /// A cell dropped onto another swaps their cameras; a camera dropped onto a cell is shown
        /// in it.
        /// </summary>
        private void DragAndDropEnd(object draggedObject, ArchivePaintControl receiver)
        {
            int target = _cells.IndexOf(receiver);
            var dragged = draggedObject as ArchivePaintControl;
            var camera = draggedObject as Camera;
            if (dragged != null && _cells.Contains(dragged))
            {
                Guid cameraId = receiver.CameraID;
                receiver.CameraID = dragged.CameraID;
                dragged.CameraID = cameraId;
                // Selected anew, so that the control takes the camera now in the selected cell.
                _matrixControl.SelectedIndex = -1;
                _matrixControl.SelectedIndex = target;
                _owner.Init(_owner.CurrentTime);
            }
            else if (camera != null)
            {
                _matrixControl.SelectedIndex = target;
                _owner.SetSelectedCellCamera(camera.ID);
            }
        }
    }
}
