/*
 * Shows an archive reader's recorded sequences as a tree grouped by camera, with a total-duration
 * label, and lets the user jump playback to a sequence or export it. SetArchiveControl subscribes
 * to the reader's events. A change in the sequence list rebuilds everything through ShowSequences:
 * build the nodes, swap them in while keeping scroll position and selection, update the label,
 * then mark the current sequences. A change in current time only re-marks which sequence nodes
 * contain that time. Double-click, Enter and the context menu call the reader's Init with a
 * sequence boundary and a direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik.Archive {
	public partial class HistorySequencesPanel : UserControl {
		#region Private Fields
		private ArchiveReaderControl _archiveControl;
		#endregion Private Fields

		#region Public Constructors
		public HistorySequencesPanel() {
			InitializeComponent();
		}
		#endregion Public Constructors

		#region Public Methods
		/// <summary>
		/// Unhooks the previous reader before hooking the new one. Null is accepted and leaves the
		/// tree empty. Dispose calls this with null so the reader's events stop referencing this
		/// panel.
		/// </summary>
		public void SetArchiveControl(ArchiveReaderControl archiveControl) {
			if (_archiveControl != null) {
				_archiveControl.SequenceInfosChanged -= archiveControl_SequenceInfosChanged;
				_archiveControl.CurrentTimeChanged -= archiveControl_CurrentTimeChanged;
			}
			_archiveControl = archiveControl;
			if (_archiveControl != null) {
				_archiveControl.SequenceInfosChanged += archiveControl_SequenceInfosChanged;
				_archiveControl.CurrentTimeChanged += archiveControl_CurrentTimeChanged;
			}
			ShowSequences();
		}
		#endregion Public Methods

		#region Private Methods
		private void ShowSequences() {
			// With no reader, an empty list is used, so the tree is cleared and the label reads "0
			// (00:00:00)" after the resource prefix.
			var sequenceInfos = _archiveControl != null ? _archiveControl.SequenceInfos : new List<CameraSequenceInfo>();
			var newNodes = BuildNodes(sequenceInfos);
			SetTreeNodes(newNodes);
			ShowTotalLabel(sequenceInfos);
			ShowCurrentSequences();
		}

		private static List<TreeNode> BuildNodes(List<CameraSequenceInfo> sequenceInfos) {
			var newNodes = new List<TreeNode>();
			foreach (var sequenceInfo in sequenceInfos) {
				// Skips cameras that have no sequences or that the connection manager cannot
				// resolve, so the tree can have fewer root nodes than there are infos.
				if (sequenceInfo.Sequences.Count == 0) {
					continue;
				}
				var camera = ServerConnectionManager.GetObject<Camera>(sequenceInfo.CameraID);
				if (camera == null) {
					continue;
				}
				var sequencesTime = CalculateSequencesTime(sequenceInfo.Sequences);
				var newNode = new TreeNode();
				// For example, 3 sequences totalling 1h 5m 7s give "Name (3, 01:05:07)". Hours
				// come from TotalHours cast to int, so 27 hours shows as 27 instead of wrapping
				// past a day.
				newNode.Text = string.Format("{0} ({1}, {2}:{3:d2}:{4:d2})", 
					camera.Name, sequenceInfo.Sequences.Count, 
					((int)sequencesTime.TotalHours).ToString("d2"), 
					sequencesTime.Minutes, sequencesTime.Seconds);
				newNode.ImageKey = newNode.SelectedImageKey = "camera";
				newNode.Tag = camera;
				newNode.Nodes.AddRange(BuildSequenceNodes(sequenceInfo.Sequences).ToArray());
				newNodes.Add(newNode);
			}
			return newNodes;
		}

		/// <summary>
		/// Adds RecordEnd minus RecordStart for each sequence, so overlapping sequences are counted
		/// more than once. An empty list yields zero.
		/// </summary>
		private static TimeSpan CalculateSequencesTime(List<CameraSequence> sequences) {
			var sequencesTime = new TimeSpan();
			foreach (var sequence in sequences) {
				sequencesTime += (sequence.RecordEnd - sequence.RecordStart);
			}
			return sequencesTime;
		}

		private static List<TreeNode> BuildSequenceNodes(List<CameraSequence> sequences) {
			var newNodes = new List<TreeNode>();
			// Walks the list backwards, so child nodes appear in reverse of the list order.
			for (int i = sequences.Count - 1; i >= 0; --i) {
				var sequence = sequences[i];
				var newNode = new TreeNode();
				newNode.Text = sequence.RecordStart.ToLongTimeWithZero() + " - " +
					sequence.RecordEnd.ToLongTimeWithZero() + " " +
					sequence.Reason.ToShortUserString();
				newNode.ImageKey = newNode.SelectedImageKey = "sequence";
				newNode.Tag = sequence;
				newNodes.Add(newNode);
			}
			return newNodes;
		}

		/// <summary>
		/// Saves the Tags of the selected and top nodes before clearing, because every node is
		/// rebuilt. It then finds the equivalent new nodes by value. With exactly one camera, that
		/// camera's sequence nodes become the roots and the camera node itself is dropped, so root
		/// lines are hidden.
		/// </summary>
		private void SetTreeNodes(List<TreeNode> newNodes) {
			object oldSelected = (tree.SelectedNode != null ? tree.SelectedNode.Tag : null);
			object oldTop = (tree.TopNode != null ? tree.TopNode.Tag : null);
			tree.BeginUpdate();
			tree.Nodes.Clear();
			if (newNodes.Count == 1) {
				tree.ShowRootLines = false;
				foreach (TreeNode node in newNodes[0].Nodes) {
					tree.Nodes.Add(node);
				}
			} else {
				tree.ShowRootLines = true;
				tree.Nodes.AddRange(newNodes.ToArray());
			}
			tree.EndUpdate();
			var top = FindNodeByOldValue(oldTop);
			if (top != null) {
				tree.TopNode = top;
			}
			var newSelected = FindNodeByOldValue(oldSelected);
			if (newSelected != null) {
				tree.SelectedNode = newSelected;
			}
		}

		/// <summary>
		/// Checks only roots and their direct children, which covers both tree shapes SetTreeNodes
		/// produces.
		/// </summary>
		private TreeNode FindNodeByOldValue(object oldValue) {
			if (oldValue == null) {
				return null;
			}
			foreach (TreeNode node in tree.Nodes) {
				if (SuitsForSelection(node.Tag, oldValue)) {
					return node;
				}
				foreach (TreeNode subNode in node.Nodes) {
					if (SuitsForSelection(subNode.Tag, oldValue)) {
						return subNode;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Cameras match by reference or by ID. Sequences match by CameraID plus RecordStart,
		/// because rebuilt sequence objects are new instances. Types are compared exactly, so a
		/// Camera never matches a CameraSequence.
		/// </summary>
		private bool SuitsForSelection(object objToCheck, object selected) {
			if (selected.GetType() == typeof(Camera) && objToCheck.GetType() == typeof(Camera)) {
				return selected == objToCheck || (selected as Camera).ID == (objToCheck as Camera).ID;
			}
			if (selected.GetType() == typeof(CameraSequence) && objToCheck.GetType() == typeof(CameraSequence)) {
				var selectedSeq = selected as CameraSequence;
				var seq = objToCheck as CameraSequence;
				return selectedSeq.CameraID == seq.CameraID && selectedSeq.RecordStart == seq.RecordStart;
			}
			return false;
		}

		/// <summary>
		/// With one camera holding 4 sequences totalling 30 minutes, the label is "prefix: 4
		/// (00:30:00)". With several cameras it shows only the longest per-camera total, with no
		/// count or parentheses. The count comes from the raw infos, including cameras skipped in
		/// the tree.
		/// </summary>
		private void ShowTotalLabel(List<CameraSequenceInfo> sequenceInfos) {
			var maxTime = CalculateMaxSequencesTime(sequenceInfos);
			var labelText = Mivolor.VMS.JalraVik.Properties.Resources.HistorySequencePanel_Total + ": ";
			if (sequenceInfos.Count == 0) {
				labelText += "0 (";
			} else if (sequenceInfos.Count == 1) {
				labelText += sequenceInfos[0].Sequences.Count + " (";
			}
			labelText += string.Format("{0}:{1:d2}:{2:d2}",
				((int)maxTime.TotalHours).ToString("d2"),
				maxTime.Minutes, maxTime.Seconds);
			if (sequenceInfos.Count <= 1) {
				labelText += ")";
			}
			labelTotal.Text = labelText;
		}

		private TimeSpan CalculateMaxSequencesTime(List<CameraSequenceInfo> sequenceInfos) {
			if (sequenceInfos.Count == 0) {
				return new TimeSpan();
			}
			// Checked for empty first because Enumerable.Max throws on an empty sequence.
			return sequenceInfos.Max(si => CalculateSequencesTime(si.Sequences));
		}

		private void ShowCurrentSequences() {
			// DateTime.MinValue stands in for the current time when no reader is attached.
			var currentTime = (_archiveControl != null ? _archiveControl.CurrentTime : DateTime.MinValue);
			foreach (TreeNode node in tree.Nodes) {
				SelectOrUnselectNode(node, currentTime);
				foreach (TreeNode subNode in node.Nodes) {
					SelectOrUnselectNode(subNode, currentTime);
				}
			}
		}

		private void SelectOrUnselectNode(TreeNode node, DateTime currentTime) {
			var sequence = node.Tag as CameraSequence;
			if (sequence != null) {
				if (tree.IsDisposed) {
					return;
				}
				bool suits = currentTime.BetweenII(sequence.RecordStart, sequence.RecordEnd);
				// The "selected" image key doubles as the flag for "contains current time". Only
				// nodes whose state actually changes are updated.
				bool selected = (node.ImageKey == "selected");
				if (selected != suits) {
					node.ImageKey = node.SelectedImageKey = (suits ? "selected" : "sequence");
					node.ForeColor = (suits ? Color.RoyalBlue : Color.Empty);
				}
			}
		}

		/// <summary>
		/// Plays forward from the start, while GoToSequenceEnd plays backward from the end. Callers
		/// must ensure a reader is attached: the key and mouse handlers check for it, and the menu
		/// items are enabled only when one exists.
		/// </summary>
		private void GoToSequenceStart(TreeNode node) {
			var sequence = node.Tag as CameraSequence;
			if (sequence != null) {
				_archiveControl.Init(sequence.RecordStart, SequenceDirection.Forward);
			}
		}

		private void GoToSequenceEnd(TreeNode node) {
			var sequence = node.Tag as CameraSequence;
			if (sequence != null) {
				_archiveControl.Init(sequence.RecordEnd, SequenceDirection.Backward);
			}
		}
		#endregion Private Methods

		#region Event Handlers
		private void archiveControl_SequenceInfosChanged(object sender, EventArgs e) {
			ShowSequences();
		}

		private void archiveControl_CurrentTimeChanged(object sender, EventArgs e) {
			ShowCurrentSequences();
		}

		private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e) {
			if (_archiveControl != null && e.Button == MouseButtons.Left && e.Node.Tag is CameraSequence) {
				GoToSequenceStart(e.Node);
			}
		}

		private void tree_KeyDown(object sender, KeyEventArgs e) {
			if (_archiveControl != null && e.KeyCode == Keys.Return && tree.SelectedNode != null) {
				GoToSequenceStart(tree.SelectedNode);
			}
		}

		/// <summary>
		/// Right-click moves selection to the node under the cursor, because the context menu's
		/// handlers act on SelectedNode.
		/// </summary>
		private void tree_MouseDown(object sender, MouseEventArgs e) {
			var node = tree.GetNodeAt(e.X, e.Y);
			if (node != null && tree.SelectedNode != node && e.Button == MouseButtons.Right) {
				tree.SelectedNode = node;
			}
		}

		/// <summary>
		/// Go-to items require a reader and a selected sequence node. Export also needs the
		/// reader's selected camera to be non-empty. These checks are what guard the Click
		/// handlers, which read _archiveControl and SelectedNode without checking them.
		/// </summary>
		private void context_Opening(object sender, CancelEventArgs e) {
			bool archiveMode = (_archiveControl != null);
			bool sequenceSelected = (archiveMode && tree.SelectedNode != null && tree.SelectedNode.Tag is CameraSequence);
			bool cameraSelected = (archiveMode && _archiveControl.SelectedCameraID != Guid.Empty);
			contextGoToStart.Enabled = sequenceSelected;
			contextGoToEnd.Enabled = sequenceSelected;
			contextExport.Enabled = cameraSelected && sequenceSelected;
		}

		private void contextGoToStart_Click(object sender, EventArgs e) {
			GoToSequenceStart(tree.SelectedNode);
		}

		private void contextGoToEnd_Click(object sender, EventArgs e) {
			GoToSequenceEnd(tree.SelectedNode);
		}

		/// <summary>
		/// Exports the sequence's time range for the reader's currently selected camera at the
		/// current image size. The wizard opens non-modally, owned by the main form.
		/// </summary>
		private void contextExport_Click(object sender, EventArgs e) {
			var sequence = (CameraSequence)tree.SelectedNode.Tag;
			var configuration = new VideoExportConfiguration(
				_archiveControl.SelectedCameraID, 
				sequence.RecordStart, 
				sequence.RecordEnd, 
				_archiveControl.GetCurrentImageSize());
			var wizard = new Mivolor.VMS.Client.VideoExport.VideoExportWizard(Program.MainForm, configuration);
			wizard.Show();
		}
		#endregion Event Handlers
	}
}
