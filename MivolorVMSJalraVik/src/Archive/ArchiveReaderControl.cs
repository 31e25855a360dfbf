/*
 * Plays back recorded archive video for the cameras shown in a matrix of cells. An ArchiveReader
 * does the reading and calls ProcessReaderStateChangeAsync when its state changes; that callback
 * takes a shallow copy of the state and hands camera states to ArchiveReaderMatrixManager at once.
 * When the compared state fields differ, it posts ProcessState through an AsyncOperation created
 * in the constructor, so properties and change events are updated in the synchronization context
 * that was current when the control was built. Public methods mostly forward to the reader
 * (playback, restarts) or to the matrix manager (cells, zoom, audio). Camera changes go to the
 * matrix manager first and then to the reader with the resulting id list, after which the cached
 * selected camera id is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivolor.VMS.Client;
using System.Windows.Forms;
using Mivolor.VMS.Core;
using System.Drawing;

namespace Mivolor.VMS.JalraVik.Archive
{
    public partial class ArchiveReaderControl : UserControl
    {
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Last state copy taken in the reader callback; the next copy is compared with it to
        /// decide whether to post, and GetCurrentException reads it directly.
        /// </summary>
        private ArchiveReaderState _stateAsync;
        /// <summary>
        /// Created in the constructor, so Post runs ProcessState in the synchronization context
        /// current on the thread that constructed the control.
        /// </summary>
        private AsyncOperation _asyncOperation;

        private ArchiveReader _archiveReader;

        private ArchivePlayState _playState;
        private DateTime _currentTime;
        /// <summary>
        /// Time ReInit restarts from; starts equal to the construction time and is then set by
        /// ProcessState from the state's min-or-current time.
        /// </summary>
        private DateTime _reloadTime;
        private List<CameraSequenceInfo> _sequencesInfos = new List<CameraSequenceInfo>();
        private List<CameraPeriod> _limits = new List<CameraPeriod>();
        private ArchiveReaderStateType _stateType;

        private ArchiveReaderMatrixManager _matrixManager;

        private ArchiveRecompression _recompression;

        /// <summary>
        /// Cached id of the selected cell's camera; changed only by UpdateSelectedCameraId, so it
        /// stays Guid.Empty until a selection update runs.
        /// </summary>
        private Guid _selectedCameraId = Guid.Empty;

        #region Properties

        /// <summary>
        /// Получить, воспроизводит ли сейчас проигрыватель архива.
        /// </summary>
        [Browsable(false)]
        public bool IsPlaying { get { return _playState != ArchivePlayState.Stopped; } }

        /// <summary>
        /// Выбрана ли какая либо камера.
        /// </summary>
        [Browsable(false)]
        public bool IsCellSelected { get { return matrixControl.SelectedIndex != -1; } }

        /// <summary>
        /// Получить, максимизирована ли ячейка.
        /// </summary>
        [Browsable(false)]
        public bool IsCellMaximized { get { return matrixControl.MaximizedIndex != -1; } }

        /// <summary>
        /// Получить, можно ли максимизировать или восстановить ячейку.
        /// </summary>
        [Browsable(false)]
        public bool CanMaximizeOrRestoreCell { get { return matrixControl.CanDeselectOrMaximize; } }

        /// <summary>
        /// Состояние проигрывателя архива.
        /// </summary>
        [Browsable(false)]
        public ArchivePlayState PlayState {
            get { return _playState; }
            private set {
                // The event is raised only on a real change, so repeated posted states with the
                // same play state do not notify again.
                if (_playState != value) {
                    _playState = value;
                    RaiseEvent(PlayStateChanged);
                }
            }
        }

        /// <summary>
        /// Тип текущего состояния.
        /// </summary>
        [Browsable(false)]
        public ArchiveReaderStateType StateType {
            get { return _stateType; }
            private set {
                if (_stateType != value) {
                    _stateType = value;
                    RaiseEvent(StateTypeChanged);
                }
            }
        }

        /// <summary>
        /// Скорость воспроизведения (1 - нормальная скорость)
        /// </summary>
        [DefaultValue(1)]
        public double Speed {
            // Speed has no backing field; the reader holds it, and the setter raises SpeedChanged
            // only when SetSpeed reports that the value was accepted.
            get { return _archiveReader.GetSpeed(); }
            set
            {
                if (_archiveReader.SetSpeed(value))
                {
                    RaiseEvent(SpeedChanged);
                }
            }
        }

        /// <summary>
        /// Id выделенной и активной камеры.
        /// </summary>
        [Browsable(false)]
        public Guid SelectedCameraID { get { return _selectedCameraId; } }

        /// <summary>
        /// Текущее время воспроизведения.
        /// </summary>
        [Browsable(false)]
        public DateTime CurrentTime
        {
            get { return _currentTime; }
            private set
            {
                if (_currentTime != value)
                {
                    // Must be computed before the assignment because it needs the old value;
                    // moving from 23:59 to 00:01 of the next day raises CurrentTimeChanged and
                    // then DateChanged.
                    bool isDateChanged = _currentTime.Date != value.Date;
                    _currentTime = value;

                    RaiseEvent(CurrentTimeChanged);

                    if (isDateChanged)
                    {
                        RaiseEvent(DateChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Список периодов, в которых есть записи для камер.
        /// </summary>
        [Browsable(false)]
        public List<CameraSequenceInfo> SequenceInfos
        {
            get { return _sequencesInfos; }
            private set
            {
                // Compared by reference: a new list with the same content still raises the event,
                // while changes made inside the same list raise nothing. The same holds for Limits
                // below.
                if (!ReferenceEquals(_sequencesInfos, value))
                {
                    _sequencesInfos = value;
                    RaiseEvent(SequenceInfosChanged);
                }
            }
        }

        /// <summary>
        /// Период, в котором можно воспроизводить записи для выбранных камер.
        /// </summary>
        [Browsable(false)]
        public List<CameraPeriod> Limits
        {
            get { return _limits; }
            private set
            {
                if (!ReferenceEquals(_limits, value))
                {
                    _limits = value;
                    RaiseEvent(LimitsChanged);
                }
            }
        }

        [DefaultValue(true)]
        public bool AllowMoveCells
        {
            // No backing field; the value lives in the matrix manager, so it is only usable after
            // the constructor has created it.
            get { return _matrixManager.AllowMoveCells; }
            set { _matrixManager.AllowMoveCells = value; }
        }

        [Browsable(false)]
        public override Color BackColor
        {
            // The assigned value is ignored; the color is always VisualScheme.BackgroundColor.
            set { base.BackColor = VisualScheme.BackgroundColor; }
            get { return base.BackColor; }
        }

        #endregion

        #region Events

        public event EventHandler CurrentTimeChanged;

        /// <summary>
        /// Происходит когда изменяется дата воспроизведения.
        /// </summary>
        public event EventHandler DateChanged;

        public event EventHandler SelectionChanged;

        public event EventHandler MaximizationChanged;

        public event EventHandler LimitsChanged;

        public event EventHandler SequenceInfosChanged;

        public event EventHandler PlayStateChanged;

        public event EventHandler SpeedChanged;

        public event EventHandler StateTypeChanged;

        public event MouseEventHandler SelectedCameraCellMouseClick;

        private void RaiseEvent(EventHandler eventHandler)
        {
            // Events without subscribers are null and are skipped.
            if (eventHandler != null) { eventHandler(this, EventArgs.Empty); }
        }

        private void RaiseEvent(MouseEventHandler eventHandler, MouseEventArgs args)
        {
            if (eventHandler != null) { eventHandler(this, args); }
        }

        #endregion

        public ArchiveReaderControl()
        {
            InitializeComponent();

            base.BackColor = VisualScheme.BackgroundColor;

            // Must run on the thread that owns the control, since the operation captures the
            // current synchronization context for later posts.
            _asyncOperation = AsyncOperationManager.CreateOperation(null);

            _currentTime = DateTime.Now;
            _reloadTime = _currentTime;

            // The reader receives ProcessReaderStateChangeAsync as its state-change callback.
            _archiveReader = new ArchiveReader(_currentTime, ProcessReaderStateChangeAsync);

            // The initial copy gives the first callback something to compare against; without it
            // _stateAsync would be null when AreStateFieldsDiffer runs.
            _stateAsync = _archiveReader.GetStateShallowCopy();
            _stateType = _stateAsync.Type;
            
            // Needs matrixControl, which exists only after InitializeComponent above.
            _matrixManager = new ArchiveReaderMatrixManager(this, matrixControl);

            bool isDesignmode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;

            // Если мы находимся в режиме дизайна, то не пытаемся загрузить период доступности записей,
            // т.к. это обратит к SDK и потерему упадёт дизайнер формы.
            if (!isDesignmode)
            {
                _archiveReader.UpdateLimitsIfNeed();
            }
        }

        public void Init(Guid cameraId, bool playAudio, DateTime time, RectangleF? roi = null, SequenceDirection direction = SequenceDirection.Backward, bool autoPlay = false)
        {
            // Wraps a single camera into a one-cell profile; audio is the only cell property set,
            // and the ROI object is built only when roi has a value.
            var profileCell = new ViewProfileCell();
            profileCell.CameraID = cameraId;

            profileCell.Properties = playAudio ? ViewProfileCellProperties.PlayAudio : ViewProfileCellProperties.None;

            var profile = new ViewProfile();
            profile.Cells.Add(profileCell);

            ArchiveCameraRoi cameraRoi = roi != null ? new ArchiveCameraRoi(cameraId, roi.Value) : null;
            Init(profile, time, cameraRoi, direction, autoPlay);
        }

        public void Init(ViewProfile profile, DateTime time, ArchiveCameraRoi cameraRoi = null, SequenceDirection direction = SequenceDirection.Backward, bool autoPlay = false)
        {
            // A null profile throws before the matrix or reader is touched.
            if (profile == null) { throw new ArgumentNullException(); }

            List<Guid> cameraIds = profile.Cells.Select(cell => cell.CameraID).ToList();

            // The matrix is configured before the reader is initialized, and cameraIds keeps the
            // profile's cell order.
            _matrixManager.ConfigureMatrix(profile);
            _archiveReader.Init(cameraIds, time, cameraRoi, direction, _recompression, autoPlay);

            UpdateSelectedCameraId();
        }

        public void Init(DateTime time)
        {
            // Keeps the reader's current direction, falling back to Backward when it reports none.
            Init(time, _archiveReader.GetPlayDirection() ?? SequenceDirection.Backward);
        }

        public void Init(DateTime time, SequenceDirection direction)
        {
            // Reuses the cameras already in the cells, with no ROI and no auto-play.
            _archiveReader.Init(_matrixManager.GetCameraIds(), time, null, direction, _recompression, false);
        }

        public void SetEmptyCellCamera(Guid newCameraId)
        {
            // Only the first cell holding Guid.Empty is filled; if no cell is empty, nothing
            // changes.
            for (int i = 0; i < _matrixManager.GetCellCount(); ++i)
            {
                Guid cameraId = _matrixManager.GetCellCameraId(i);
                if (cameraId == Guid.Empty)
                {
                    matrixControl.SelectedIndex = i;
                    SetSelectedCellCamera(newCameraId);

                    break;
                }
            }
        }

        public bool SelectCamera()
        {
            if (IsCellSelected)
            {
                // The dialog gets the playable limits, the ids already in cells and the current
                // selection; a null result leaves everything unchanged and returns false.
                Camera camera = ArchiveCameraSelector.SelectCamera(this.ParentForm, Limits, GetCameraNotEmptyIds(), SelectedCameraID);
                if (camera != null)
                {
                    SetSelectedCellCamera(camera.ID);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Задание камеры для выбранной ячейки.
        /// </summary>
        /// <param name="newCameraId">Id новой камеры.</param>
        public void SetSelectedCellCamera(Guid newCameraId)
        {
            int index = matrixControl.SelectedIndex;
            Guid cameraId = SelectedCameraID;

            // Nothing happens when no cell is selected (-1) or the cell already shows this camera.
            if (index != -1 && cameraId != newCameraId)
            {
                _matrixManager.UpdateCellCamera(index, newCameraId);

                // The reader's Update gets the full id list read after the cell change, plus a
                // one-element list with the new id.
                List<Guid> removed = _matrixManager.GetCameraIds();
                List<Guid> added = new List<Guid> { newCameraId };

                _archiveReader.Update(removed, added);

                UpdateSelectedCameraId();
            }
        }

        // Добавление камеры.
        //
        public void AddCameraAndInit(Guid cameraId, DateTime time, RectangleF roi)
        {
            // Складываем камеры в матрице в список.
            // Камеры, которых нет в матрице обозначим как Guid.Empty
            //
            List<Guid> cameras = _matrixManager.GetCameraIds();

            // Попробуем найти камеру в уже существующих ячейках.
            //
            int dest = cameras.IndexOf(cameraId);

            // Сначала ищем пустую ячейку...
            //
            if (dest == -1)
            {
                dest = cameras.IndexOf(Guid.Empty);
            }

            // Затем берём активную ячейку...
            //
            if (dest == -1)
            {
                dest = matrixControl.SelectedIndex;
            }

            // Ну и на крайний случай кладём в 0-ую ячейку...
            //
            if (dest == -1)
            {
                dest = 0;
            }

            // Если всё-таки нашли ячейку и она существует в матрице, то...
            //
            if (dest < cameras.Count)
            {
                _matrixManager.UpdateCellCamera(dest, cameraId);

                // The whole reader restarts on every cell, at the given time, backward, without
                // auto-play, with the ROI applied to the added camera only.
                _archiveReader.Init(_matrixManager.GetCameraIds(), time, new ArchiveCameraRoi(cameraId, roi), SequenceDirection.Backward, _recompression, false);

                // The cached selection is refreshed only when the replaced cell is the selected
                // one.
                if (dest == matrixControl.SelectedIndex)
                {
                    UpdateSelectedCameraId();
                }
            }
        }

        /// <summary>
        /// Перезапуск проигрывателя.
        /// </summary>
        public void ReInit()
        {
            // Restarts from _reloadTime, not from CurrentTime, always backward and without
            // auto-play.
            _archiveReader.Init(_matrixManager.GetCameraIds(), _reloadTime, null, SequenceDirection.Backward, _recompression, false);
        }

        public void Play(SequenceDirection direction)
        {
            _archiveReader.Play(direction);
        }
        public void GoToNextFrame(SequenceDirection direction)
        {
            _archiveReader.GoToNextFrame(direction);
        }
        public void GoToNextSequence(SequenceDirection direction)
        {
            _archiveReader.GoToNextSequence(direction);
        }
        public void Pause()
        {
            _archiveReader.Pause();
        }

        /// <summary>
        /// Переключить между воспроизведением и паузой.
        /// </summary>
        /// <param name="direction">Направление.
        /// Влияет только при переходе в режим воспроизведения.</param>
        public void TogglePlayPause(SequenceDirection direction)
        {
            // Any state other than Stopped counts as playing and leads to Pause.
            if (PlayState != ArchivePlayState.Stopped)
            {
                Pause();
            }
            else
            {
                Play(direction);
            }
        }

        public Bitmap GetCurrentImageCopy()
        {
            return _matrixManager.GetSelectedCellImageCopy();
        }

        public Size GetCurrentImageSize()
        {
            return _matrixManager.GetSelectedCellImageSize();
        }
        public void ZoomIn()
        {
            _matrixManager.SelectedCellZoomIn();
        }
        public void ZoomOut()
        {
            _matrixManager.SelectedCellZoomOut();
        }
        public void ResetZoom()
        {
            _matrixManager.SelectedCellResetZoom();
        }

        /// <summary>
        /// Возможное исключение - для камер, при чтении записей
        /// </summary>
        /// <returns></returns>
        public Exception GetCurrentException()
        {
            // Reads the latest callback copy, which may be newer than the values ProcessState has
            // applied to the properties.
            return _stateAsync.Exception;
        }
        public List<Guid> GetCameraNotEmptyIds()
        {
            // Drops empty cells and keeps the order of the remaining ones.
            return _matrixManager.GetCameraIds().FindAll(id => id != Guid.Empty);
        }
        public bool IsCameraAdded(Guid cameraId)
        {
            return _matrixManager.IsCameraAdded(cameraId);
        }
        public bool HasEmptyCells()
        {
            // Empty cells hold Guid.Empty, so asking whether that id is added tells whether any
            // empty cell exists.
            return _matrixManager.IsCameraAdded(Guid.Empty);
        }
        public ViewProfile GetCurrentProfile()
        {
            return _matrixManager.GetCurrentProfile();
        }

        public void MaximizeOrRestore()
        {
            if (CanMaximizeOrRestoreCell)
            {
                // Toggles: with none maximized, the selected cell is maximized; otherwise -1
                // restores the layout. If nothing is selected while none is maximized, -1 is
                // assigned again.
                matrixControl.MaximizedIndex = matrixControl.MaximizedIndex == -1 ? matrixControl.SelectedIndex : -1;
            }
        }
        public bool GetCanPlayAudio()
        {
            return _matrixManager.GetCanPlayAudio();
        }
        public bool GetPlayAudio()
        {
            return _matrixManager.GetPlayAudio();
        }
        public bool SetPlayAudio(bool value)
        {
            return _matrixManager.SetPlayAudio(value);
        }
        public bool GetCanBeDragged()
        {
            return _matrixManager.GetCanBeDragged();
        }
        public bool GetMouseOverHeader()
        {
            return _matrixManager.GetMouseOverHeader();
        }
        public ArchiveRecompression GetRecompression()
        {
            return _recompression;
        }
        public bool SetRecompression(ArchiveRecompression value)
        {
            if (_recompression != value)
            {
                _recompression = value;

                // The reader is restarted only when at least one cell has a camera; the method
                // still returns true for any change of value.
                bool hasNotEmptyCamera = _matrixManager.GetCameraIds().Count(id => id != Guid.Empty) > 0;
                if (hasNotEmptyCamera)
                {
                    ReInit();
                }

                return true;
            }

            return false;
        }
        public ActiveMatrixViewControl GetMatrixControl()
        {
            return matrixControl;
        }
        public void GoToDateTime()
        {
            // The dialog starts at the date of the current time and is disposed by the using
            // block; only OK restarts playback, keeping the current direction.
            using (ArchiveGoToForm form = new ArchiveGoToForm(CurrentTime.Date, Limits, SelectedCameraID))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Init(form.Value);
                }
            }
        }

        /// <summary>
        /// Убрать возможность использовать колёсико мыши для максимизации ячейки.
        /// </summary>
        public void DisableMiddleButton()
        {
            _matrixManager.DisableMiddleButton();
        }

        #region Utils

        private void PreDispose()
        {
            // Called from Dispose(true) before the designer components are disposed.
            _archiveReader.Dispose();
        }

        private void ProcessReaderStateChangeAsync()
        {
            // Takes a snapshot so the comparison and the posted object do not change while they
            // are used.
            ArchiveReaderState state = _archiveReader.GetStateShallowCopy();

            // The comparison must happen before _stateAsync is overwritten, otherwise it would
            // compare the state with itself.
            bool areStateFieldsDiffer = ArchiveReaderState.AreStateFieldsDiffer(_stateAsync, state);
            // True only when playing forward within 0.1 of normal speed: 1.05 qualifies, 1.2 or
            // 0.5 do not. Speed is read from the reader.
            bool hasRtpQualityInPlayMode = state.Type == ArchiveReaderStateType.PlayingForward && Math.Abs(Speed - 1) <= 0.1;

            _stateAsync = state;

            // Cells are updated on every callback, whether or not the posted fields differ.
            _matrixManager.UpdateAsync(state.CameraStates, state.SequenceInfos, hasRtpQualityInPlayMode);

            if (areStateFieldsDiffer)
            {
                // The posted argument is this copy; later callbacks replace the field but not the
                // object already queued.
                _asyncOperation.Post(ProcessState, _stateAsync);
            }
        }

        private void ProcessState(object param)
        {
            ArchiveReaderState state = (ArchiveReaderState)param;

            // A post may arrive after the control has been disposed, so the state is then dropped.
            if (!this.IsDisposed)
            {
                // Each setter raises its own event in this order, so handlers of earlier events
                // still see the older values of properties assigned later.
                SequenceInfos = state.SequenceInfos;
                Limits = state.Limits;
                PlayState = state.Type.ToPlayState();

                CurrentTime = state.CurrentTime;
                StateType = state.Type;

                // Becomes the restart point for ReInit.
                _reloadTime = state.GetMinOrCurrentTime();
            }
        }

        private void UpdateSelectedCameraId()
        {
            int selectedIndex = matrixControl.SelectedIndex;

            // -1 passes this check, so a cleared selection also refreshes the id; SelectionChanged
            // is raised even when the id did not change.
            if (selectedIndex < matrixControl.Controls.Count)
            {
                _selectedCameraId = _matrixManager.GetSelectedCameraId();
                RaiseEvent(SelectionChanged);
            }
        }

        private void matrixControl_MaximizedIndexChanged(object sender, EventArgs e)
        {
            // Forwarded as-is; the maximized index itself is read from the matrix through
            // IsCellMaximized.
            RaiseEvent(MaximizationChanged);
        }

        private void matrixControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps SelectedCameraID in step with the cell the user selects in the matrix.
            UpdateSelectedCameraId();
        }

        #endregion
    }
}
