/*
 * Status bar for archive playback that shows the current date, the reader's state, the selected
 * camera's name and its record limits. Every reader event, and any configuration change that
 * touches the shown camera, calls SetControls. SetControls re-reads all state from the reader and
 * updates only the labels whose text differs. The constructor subscribes to the static
 * configuration event, and PreDispose, called from Dispose, removes that subscription.
 */
using System;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik.Archive {
	public partial class HistoryStatusStrip : StatusStrip {
		#region Private Constants

		/// <summary>
		/// Camera names and state texts longer than this are cut and suffixed with "..".
		/// </summary>
		private const int MAX_ITEM_LENGTH = 60;

		#endregion Private Constants


		private ArchiveReaderControl _archiveControl;
		/// <summary>
		/// Cached by the last SetControls so that the configuration handler and the state-label
		/// click can use them without asking the reader again.
		/// </summary>
		private Exception _archiveException;
		private Guid _cameraId;

		#region Public Constructors

		public HistoryStatusStrip() {
			InitializeComponent();
			if (!DesignMode) {
				ServerConnectionManager.ConfigurationChanged += ServerConnectionManager_ConfigurationChanged;
			}
		}

		#endregion Public Constructors


		#region Public Methods

		/// <summary>
		/// Null is rejected. The labels are filled immediately after subscribing, so they are
		/// correct before any event fires.
		/// </summary>
		public void SetArchiveControl(ArchiveReaderControl archiveControl) {
			if (archiveControl == null) {
				throw new ArgumentNullException();
			}
			_archiveControl = archiveControl;
			_archiveControl.LimitsChanged += archiveControl_LimitsChanged;
			_archiveControl.SelectionChanged += archiveControl_SelectionChanged;
			_archiveControl.DateChanged += archiveControl_DateChanged;
			_archiveControl.StateTypeChanged += _archiveControl_StateTypeChanged;
			SetControls();
		}

		#endregion Public Methods


		#region Private Methods

		private void SetControls() {
			_cameraId = _archiveControl.SelectedCameraID;
			_archiveException = _archiveControl.GetCurrentException();
			// An empty ID means no camera is selected: camera and period stay null, and the limits
			// label becomes empty.
			var camera = (_cameraId == Guid.Empty ? null : ServerConnectionManager.GetObject<Camera>(_cameraId));
			var period = (_cameraId == Guid.Empty ? null : CameraPeriod.Search(_archiveControl.Limits, _cameraId));
			var stateType = _archiveControl.StateType;
			SetTextIfChanged(labelDate, PrepareCurrentDate());
			SetTextIfChanged(labelStateType, PrepareStateTypeString(stateType, _archiveException));
			SetTextIfChanged(labelCameraName, PrepareCameraName(camera));
			SetTextIfChanged(labelLimits, PrepareLimitsText(period));
		}

		private string PrepareCameraName(Camera camera) {
			var cameraName = NamedObject.GetObjectName(camera);
			if (cameraName.Length > MAX_ITEM_LENGTH) {
				cameraName = cameraName.CutString(MAX_ITEM_LENGTH) + "..";
			}
			return cameraName;
		}

		private string PrepareCurrentDate() {
			var currentTime = _archiveControl.CurrentTime;
			return currentTime.Date.ToShortDateString();
		}

		private string PrepareStateTypeString(ArchiveReaderStateType stateType, Exception exception) {
			var text = stateType.ToUserString();
			// The exception message is appended only in the Error state. Truncation applies after
			// appending, so a long message ends in "..".
			if (stateType == ArchiveReaderStateType.Error && exception != null) {
				text += ": " + exception.Message;
			}
			if (text.Length > MAX_ITEM_LENGTH) {
				text = text.CutString(MAX_ITEM_LENGTH) + "..";
			}
			return text;
		}

		private static string PrepareLimitsText(CameraPeriod period) {
			if (period == null) {
				return string.Empty;
			}
			return string.Format("[{0}] - [{1}]", period.RecordStart, period.RecordEnd);
		}

		private void SetTextIfChanged(ToolStripStatusLabel label, string text) {
			if (label.Text != text) {
				label.Text = text;
			}
		}

		private void PreDispose() {
			if (!DesignMode) {
				ServerConnectionManager.ConfigurationChanged -= ServerConnectionManager_ConfigurationChanged;
			}
		}

		#endregion Private Methods


		#region Event Handlers

		private void ServerConnectionManager_ConfigurationChanged(object sender, ConfigurationChangeEventArgs args) {
			// Refreshes only when some operation concerns the camera currently shown. The event is
			// ignored until a reader is attached.
			if (_archiveControl != null && args.Operations.Find(x => x.Object.ID == _cameraId) != null) {
				SetControls();
			}
		}

		private void archiveControl_SelectionChanged(object sender, EventArgs e) {
			SetControls();
		}

		private void archiveControl_LimitsChanged(object sender, EventArgs e) {
			SetControls();
		}

		private void archiveControl_DateChanged(object sender, EventArgs e) {
			SetControls();
		}

		private void _archiveControl_StateTypeChanged(object sender, EventArgs e) {
			SetControls();
		}

		private void HistoryStatusStrip_SizeChanged(object sender, EventArgs e) {
			var form = FindForm();
			// The sizing grip is hidden while the parent form is maximized, and shown otherwise or
			// when there is no parent form.
			bool needGrip = (form == null || form.WindowState != FormWindowState.Maximized);
			if (needGrip != SizingGrip) {
				SizingGrip = needGrip;
			}
		}

		private void labelStateType_Click(object sender, EventArgs e) {
			// Shows details only if the last refresh recorded an exception.
			if (_archiveException != null) {
				Program.ShowError(null, Properties.Resources.HistoryStatusStrip_ArchiveError, _archiveException);
			}
		}

		#endregion Event Handlers

	}
}
