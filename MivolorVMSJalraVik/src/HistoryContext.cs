/*
 * Builds a right-click menu whose items forward clicks to one attached HistoryControl and whose
 * Enabled, Checked and Visible states are derived from that control. InitializeComponent creates
 * and wires the items, then ShowButtons sets their states with no control attached.
 * SetHistoryControl stores the control, subscribes to its StateChanged event and refreshes the
 * states. Each StateChanged event re-runs ShowButtons. Click handlers either call a control method
 * or flip a control property, and the menu reads the new state back only on the next ShowButtons
 * call.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Mivolor.VMS.Common;
using Mivolor.VMS.Core;
using Mivolor.VMS.Controls;
using Mivolor.VMS.Client;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Right-click menu for a HistoryControl. Every item's Enabled state is recomputed from that
    /// control, so all items stay disabled until a control is attached.
    /// </summary>
    public class HistoryContext : ContextMenuStrip
    {
        /// <summary>
        /// Shared by ShowButtons, which reads it to set item states, and by every click handler,
        /// which calls into it.
        /// </summary>
        HistoryControl _historyControl;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// InitializeComponent creates these items and wires their Click handlers. The order shown
        /// on the menu comes from the Items.AddRange list there, not from this declaration order.
        /// </summary>
        private ToolStripMenuItem buttonPlayBack;
        private ToolStripMenuItem buttonPlayForward;
        private ToolStripMenuItem buttonPause;
        private ToolStripSeparator separatorPreSpeed;
        private ToolStripMenuItem buttonIncSpeed;
        private ToolStripMenuItem buttonDecSpeed;
        private ToolStripSeparator separatorPreHide;
        private ToolStripMenuItem buttonHideSequenceList;
        private ToolStripSeparator separatorPreSequence;
        private ToolStripMenuItem buttonSelectCamera;
        private ToolStripMenuItem buttonGoTo;
        private ToolStripMenuItem buttonReinit;
        private ToolStripSeparator separatorPreCamera;
        private ToolStripMenuItem buttonNextSequence;
        private ToolStripMenuItem buttonPrevSequence;
        private ToolStripSeparator separatorPreFrame;
        private ToolStripMenuItem buttonPrevFrame;
        private ToolStripMenuItem buttonNextFrame;
        private ToolStripSeparator separatorPreToggle;
        private ToolStripMenuItem buttonToggleForward;
        private ToolStripMenuItem buttonToggleBackward;
        private ToolStripMenuItem buttonSaveAs;
        private ToolStripSeparator separatorPreSaveAs;
        private ToolStripMenuItem buttonSelectProfile;
        private ToolStripSeparator separatorPreSelectProfile;
        private ToolStripMenuItem buttonClearCamera;
        private ToolStripMenuItem buttonMaximize;
        private ToolStripSeparator separatorPrePlayForward;
        private ToolStripMenuItem buttonPlayAudio;
        private ToolStripSeparator separatorPrePlayAudio;
        private ToolStripMenuItem buttonExportVideo;

        /// <summary>
        /// ShowButtons runs here with no control attached. This disables every item and hides the
        /// audio entry and its separator.
        /// </summary>
        public HistoryContext()
        {
            // Must run before ShowButtons, which writes properties on the item fields. Those
            // fields are null until InitializeComponent creates them.
            InitializeComponent();

            ShowButtons();
        }

        /// <summary>
        /// Null is rejected, so once a control is attached the reference is never cleared. Each
        /// call adds a StateChanged handler and then refreshes the items at once.
        /// </summary>
        public void SetHistoryControl(HistoryControl historyControl)
        {
            if (historyControl == null)
            {
                // Throws before any field changes, so a null argument leaves any earlier control
                // and its handler in place.
                throw new ArgumentNullException();
            }

            _historyControl = historyControl;
            _historyControl.StateChanged += new EventHandler(historyControl_StateChanged);

            // Refreshes at once so the items match the control's current state without waiting for
            // its next StateChanged event.
            ShowButtons();
        }

        /// <summary>
        /// Reads the control's flags into locals, then writes Enabled, Checked or Visible on every
        /// item. It never calls the control's actions. For example, with a control attached whose
        /// SelectedCameraID is Guid.Empty and whose CanSelectCamera is true, Save As and Export
        /// Video are disabled while Select Camera and Clear Camera are enabled.
        /// </summary>
        void ShowButtons()
        {
            // Every flag below is ANDed with this, so no property of the control is read while it
            // is null.
            bool hasHistoryView = _historyControl != null;
            // Guid.Empty means no camera is selected. Snapshot saving and video export are enabled
            // only when a camera is selected.
            bool isRealCamera = hasHistoryView && _historyControl.SelectedCameraID != Guid.Empty;

            bool canSelectCamera = (hasHistoryView && _historyControl.CanSelectCamera);
            bool canMaximize = (hasHistoryView && _historyControl.CanMaximizeOrRestoreCell);
            bool isMaximized = (hasHistoryView && _historyControl.IsCellMaximized);
            
            // Play, pause and audio items use the control's own Can properties, so they follow its
            // playback state and not just whether a control is attached.
            bool canPlayForward = hasHistoryView && _historyControl.CanPlayForward;
            bool canPlayBackward = hasHistoryView && _historyControl.CanPlayBackward;
            bool canPause = hasHistoryView && _historyControl.CanPause;
            bool canPlayAudio = hasHistoryView && _historyControl.CanPlayAudio;
            bool playAudio = hasHistoryView && _historyControl.PlayAudio;

            buttonMaximize.Enabled = canMaximize;
            // Checked follows IsCellMaximized even when canMaximize is false, so a maximized cell
            // can show a check on a disabled item.
            buttonMaximize.Checked = isMaximized;

            buttonPlayForward.Enabled = canPlayForward;
            buttonPlayBack.Enabled = canPlayBackward;
            buttonPause.Enabled = canPause;

            // The toggle, speed, sequence-list, sequence, frame, profile, go-to and re-init items
            // depend only on a control being attached. The control is not asked whether each
            // action is possible right now.
            buttonToggleForward.Enabled = hasHistoryView;

            buttonToggleBackward.Enabled = hasHistoryView;

            buttonIncSpeed.Enabled = hasHistoryView;
            buttonDecSpeed.Enabled = hasHistoryView;

            buttonHideSequenceList.Enabled = hasHistoryView;
            // The check mark shows the list as hidden, the inverse of ShowLeftPanel.
            buttonHideSequenceList.Checked = hasHistoryView && !_historyControl.ShowLeftPanel;

            buttonNextSequence.Enabled = hasHistoryView;
            buttonPrevSequence.Enabled = hasHistoryView;

            buttonNextFrame.Enabled = hasHistoryView;
            buttonPrevFrame.Enabled = hasHistoryView;

            // When the control cannot play audio, the audio item and its separator are hidden, not
            // just disabled.
            separatorPrePlayAudio.Visible = canPlayAudio;
            // The chained assignment sets Enabled first, then sets Visible to the same value.
            buttonPlayAudio.Visible = buttonPlayAudio.Enabled = canPlayAudio;
            // Set whether or not the item is visible, so a hidden audio item still carries the
            // control's PlayAudio value.
            buttonPlayAudio.Checked = playAudio;

            buttonSaveAs.Enabled = isRealCamera;
            buttonExportVideo.Enabled = isRealCamera;

            // Clear Camera uses the same CanSelectCamera flag as Select Camera, not whether a
            // camera is currently selected.
            buttonSelectCamera.Enabled = canSelectCamera;
            buttonClearCamera.Enabled = canSelectCamera;

            buttonSelectProfile.Enabled = hasHistoryView;

            buttonGoTo.Enabled = hasHistoryView;

            buttonReinit.Enabled = hasHistoryView;
        }

        /// <summary>
        /// Recomputes all enabled and checked states each time the attached control reports a state
        /// change.
        /// </summary>
        void historyControl_StateChanged(object sender, EventArgs e)
        {
            ShowButtons();
        }

        /// <summary>
        /// The click handlers use _historyControl without a null check. Every item is disabled
        /// while it is null, so a click reaches them only after SetHistoryControl.
        /// </summary>
        private void buttonPlayForward_Click(object sender, EventArgs e)
        {
            _historyControl.PlayForward();
        }

        private void buttonPlayBack_Click(object sender, EventArgs e)
        {
            _historyControl.PlayBackward();
        }

        private void buttonPause_Click(object sender, EventArgs e)
        {
            _historyControl.Pause();
        }

        private void buttonIncSpeed_Click(object sender, EventArgs e)
        {
            _historyControl.IncSpeed();
        }

        private void buttonDecSpeed_Click(object sender, EventArgs e)
        {
            _historyControl.DecSpeed();
        }

        private void buttonNextSequence_Click(object sender, EventArgs e)
        {
            _historyControl.NextSequence();
        }

        private void buttonPrevSequence_Click(object sender, EventArgs e)
        {
            _historyControl.PreviousSequence();
        }

        private void buttonNextFrame_Click(object sender, EventArgs e)
        {
            _historyControl.NextFrame();
        }

        private void buttonPrevFrame_Click(object sender, EventArgs e)
        {
            _historyControl.PreviousFrame();
        }

        private void buttonSelectCamera_Click(object sender, EventArgs e)
        {
            _historyControl.SelectCamera();
        }

        private void buttonClearCamera_Click(object sender, EventArgs e)
        {
            _historyControl.ClearCamera();
        }

        private void buttonSelectProfile_Click(object sender, EventArgs e)
        {
            _historyControl.SelectViewProfile();
        }

        private void buttonGoTo_Click(object sender, EventArgs e)
        {
            _historyControl.GoToDateTime();
        }

        private void buttonReinit_Click(object sender, EventArgs e)
        {
            _historyControl.ReInit();
        }

        private void buttonHideSequenceList_Click(object sender, EventArgs e)
        {
            // Flips the panel. The check mark is updated from the new value on the next
            // ShowButtons call.
            _historyControl.ShowLeftPanel = !_historyControl.ShowLeftPanel;
        }

        private void buttonToggleForward_Click(object sender, EventArgs e)
        {
            _historyControl.ToggleForward();
        }

        private void buttonToggleBackward_Click(object sender, EventArgs e)
        {
            _historyControl.ToggleBackward();
        }

        private void buttonPlayAudio_Click(object sender, EventArgs e)
        {
            // Flips the control's PlayAudio. As with the sequence-list item, the check mark
            // changes only on the next ShowButtons call, not here.
            _historyControl.PlayAudio = !_historyControl.PlayAudio;
        }
 
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            // Reached only while a camera is selected. This is the same call as Save As in the
            // export submenu; the Save item there passes true as the third argument instead.
            Image image = _historyControl.GetCurrentImageCopy();

            // The timestamp is the current time, read when the item is clicked, not a value taken
            // from the control.
            ImageExportHelper.SaveImage(image, DateTime.Now, false, true);
        }

        private void buttonExportVideo_Click(object sender, EventArgs e)
        {
            // Uses the same selected-camera gate as Save As, so a click here always has a camera
            // selected.
            _historyControl.ExportVideo();
        }

        private void buttonMaximize_Click(object sender, EventArgs e)
        {
            // The check mark is not toggled here. ShowButtons recomputes it from IsCellMaximized.
            _historyControl.MaximizeOrRestore();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose (disposing true)
            // and only when it was assigned.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs on both paths so the ContextMenuStrip base releases its own resources.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryContext));
            this.buttonPlayBack = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonPlayForward = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonPause = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreSpeed = new System.Windows.Forms.ToolStripSeparator();
            this.buttonIncSpeed = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonDecSpeed = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreHide = new System.Windows.Forms.ToolStripSeparator();
            this.buttonHideSequenceList = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreSequence = new System.Windows.Forms.ToolStripSeparator();
            this.buttonSelectCamera = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonGoTo = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonReinit = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreCamera = new System.Windows.Forms.ToolStripSeparator();
            this.buttonNextSequence = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonPrevSequence = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreFrame = new System.Windows.Forms.ToolStripSeparator();
            this.buttonPrevFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonNextFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreToggle = new System.Windows.Forms.ToolStripSeparator();
            this.buttonToggleForward = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonToggleBackward = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreSaveAs = new System.Windows.Forms.ToolStripSeparator();
            this.buttonSelectProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPreSelectProfile = new System.Windows.Forms.ToolStripSeparator();
            this.buttonClearCamera = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonMaximize = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPrePlayForward = new System.Windows.Forms.ToolStripSeparator();
            this.buttonPlayAudio = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorPrePlayAudio = new System.Windows.Forms.ToolStripSeparator();
            this.buttonExportVideo = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // buttonPlayBack
            // 
            resources.ApplyResources(this.buttonPlayBack, "buttonPlayBack");
            this.buttonPlayBack.Name = "buttonPlayBack";
            this.buttonPlayBack.Click += new System.EventHandler(this.buttonPlayBack_Click);
            // 
            // buttonPlayForward
            // 
            resources.ApplyResources(this.buttonPlayForward, "buttonPlayForward");
            this.buttonPlayForward.Name = "buttonPlayForward";
            this.buttonPlayForward.Click += new System.EventHandler(this.buttonPlayForward_Click);
            // 
            // buttonPause
            // 
            resources.ApplyResources(this.buttonPause, "buttonPause");
            this.buttonPause.Name = "buttonPause";
            this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
            // 
            // separatorPreSpeed
            // 
            this.separatorPreSpeed.Name = "separatorPreSpeed";
            resources.ApplyResources(this.separatorPreSpeed, "separatorPreSpeed");
            // 
            // buttonIncSpeed
            // 
            this.buttonIncSpeed.Name = "buttonIncSpeed";
            resources.ApplyResources(this.buttonIncSpeed, "buttonIncSpeed");
            this.buttonIncSpeed.Click += new System.EventHandler(this.buttonIncSpeed_Click);
            // 
            // buttonDecSpeed
            // 
            this.buttonDecSpeed.Name = "buttonDecSpeed";
            resources.ApplyResources(this.buttonDecSpeed, "buttonDecSpeed");
            this.buttonDecSpeed.Click += new System.EventHandler(this.buttonDecSpeed_Click);
            // 
            // separatorPreHide
            // 
            this.separatorPreHide.Name = "separatorPreHide";
            resources.ApplyResources(this.separatorPreHide, "separatorPreHide");
            // 
            // buttonHideSequenceList
            // 
            this.buttonHideSequenceList.Name = "buttonHideSequenceList";
            resources.ApplyResources(this.buttonHideSequenceList, "buttonHideSequenceList");
            this.buttonHideSequenceList.Click += new System.EventHandler(this.buttonHideSequenceList_Click);
            // 
            // separatorPreSequence
            // 
            this.separatorPreSequence.Name = "separatorPreSequence";
            resources.ApplyResources(this.separatorPreSequence, "separatorPreSequence");
            // 
            // buttonSelectCamera
            // 
            resources.ApplyResources(this.buttonSelectCamera, "buttonSelectCamera");
            this.buttonSelectCamera.Name = "buttonSelectCamera";
            this.buttonSelectCamera.Click += new System.EventHandler(this.buttonSelectCamera_Click);
            // 
            // buttonGoTo
            // 
            resources.ApplyResources(this.buttonGoTo, "buttonGoTo");
            this.buttonGoTo.Name = "buttonGoTo";
            this.buttonGoTo.Click += new System.EventHandler(this.buttonGoTo_Click);
            // 
            // buttonReinit
            // 
            resources.ApplyResources(this.buttonReinit, "buttonReinit");
            this.buttonReinit.Name = "buttonReinit";
            this.buttonReinit.Click += new System.EventHandler(this.buttonReinit_Click);
            // 
            // separatorPreCamera
            // 
            this.separatorPreCamera.Name = "separatorPreCamera";
            resources.ApplyResources(this.separatorPreCamera, "separatorPreCamera");
            // 
            // buttonNextSequence
            // 
            resources.ApplyResources(this.buttonNextSequence, "buttonNextSequence");
            this.buttonNextSequence.Name = "buttonNextSequence";
            this.buttonNextSequence.Click += new System.EventHandler(this.buttonNextSequence_Click);
            // 
            // buttonPrevSequence
            // 
            resources.ApplyResources(this.buttonPrevSequence, "buttonPrevSequence");
            this.buttonPrevSequence.Name = "buttonPrevSequence";
            this.buttonPrevSequence.Click += new System.EventHandler(this.buttonPrevSequence_Click);
            // 
            // separatorPreFrame
            // 
            this.separatorPreFrame.Name = "separatorPreFrame";
            resources.ApplyResources(this.separatorPreFrame, "separatorPreFrame");
            // 
            // buttonPrevFrame
            // 
            this.buttonPrevFrame.Name = "buttonPrevFrame";
            resources.ApplyResources(this.buttonPrevFrame, "buttonPrevFrame");
            this.buttonPrevFrame.Click += new System.EventHandler(this.buttonPrevFrame_Click);
            // 
            // buttonNextFrame
            // 
            this.buttonNextFrame.Name = "buttonNextFrame";
            resources.ApplyResources(this.buttonNextFrame, "buttonNextFrame");
            this.buttonNextFrame.Click += new System.EventHandler(this.buttonNextFrame_Click);
            // 
            // separatorPreToggle
            // 
            this.separatorPreToggle.Name = "separatorPreToggle";
            resources.ApplyResources(this.separatorPreToggle, "separatorPreToggle");
            // 
            // buttonToggleForward
            // 
            this.buttonToggleForward.Name = "buttonToggleForward";
            resources.ApplyResources(this.buttonToggleForward, "buttonToggleForward");
            this.buttonToggleForward.Click += new System.EventHandler(this.buttonToggleForward_Click);
            // 
            // buttonToggleBackward
            // 
            this.buttonToggleBackward.Name = "buttonToggleBackward";
            resources.ApplyResources(this.buttonToggleBackward, "buttonToggleBackward");
            this.buttonToggleBackward.Click += new System.EventHandler(this.buttonToggleBackward_Click);
            // 
            // buttonSaveAs
            // 
            resources.ApplyResources(this.buttonSaveAs, "buttonSaveAs");
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // separatorPreSaveAs
            // 
            this.separatorPreSaveAs.Name = "separatorPreSaveAs";
            resources.ApplyResources(this.separatorPreSaveAs, "separatorPreSaveAs");
            // 
            // buttonSelectProfile
            // 
            resources.ApplyResources(this.buttonSelectProfile, "buttonSelectProfile");
            this.buttonSelectProfile.Name = "buttonSelectProfile";
            this.buttonSelectProfile.Click += new System.EventHandler(this.buttonSelectProfile_Click);
            // 
            // separatorPreSelectProfile
            // 
            this.separatorPreSelectProfile.Name = "separatorPreSelectProfile";
            resources.ApplyResources(this.separatorPreSelectProfile, "separatorPreSelectProfile");
            // 
            // buttonClearCamera
            // 
            this.buttonClearCamera.Name = "buttonClearCamera";
            resources.ApplyResources(this.buttonClearCamera, "buttonClearCamera");
            this.buttonClearCamera.Click += new System.EventHandler(this.buttonClearCamera_Click);
            // 
            // buttonMaximize
            // 
            resources.ApplyResources(this.buttonMaximize, "buttonMaximize");
            this.buttonMaximize.Name = "buttonMaximize";
            this.buttonMaximize.Click += new System.EventHandler(this.buttonMaximize_Click);
            // 
            // separatorPrePlayForward
            // 
            this.separatorPrePlayForward.Name = "separatorPrePlayForward";
            resources.ApplyResources(this.separatorPrePlayForward, "separatorPrePlayForward");
            // 
            // buttonPlayAudio
            // 
            resources.ApplyResources(this.buttonPlayAudio, "buttonPlayAudio");
            this.buttonPlayAudio.Name = "buttonPlayAudio";
            this.buttonPlayAudio.Click += new System.EventHandler(this.buttonPlayAudio_Click);
            // 
            // separatorPrePlayAudio
            // 
            this.separatorPrePlayAudio.Name = "separatorPrePlayAudio";
            resources.ApplyResources(this.separatorPrePlayAudio, "separatorPrePlayAudio");
            // 
            // buttonExportVideo
            // 
            resources.ApplyResources(this.buttonExportVideo, "buttonExportVideo");
            this.buttonExportVideo.Name = "buttonExportVideo";
            this.buttonExportVideo.Click += new System.EventHandler(this.buttonExportVideo_Click);
            // 
            // HistoryContext
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonMaximize,
            this.separatorPrePlayForward,
            this.buttonPlayForward,
            this.buttonPlayBack,
            this.buttonPause,
            this.separatorPreSequence,
            this.buttonNextSequence,
            this.buttonPrevSequence,
            this.separatorPreToggle,
            this.buttonToggleForward,
            this.buttonToggleBackward,
            this.separatorPreSpeed,
            this.buttonIncSpeed,
            this.buttonDecSpeed,
            this.separatorPreHide,
            this.buttonHideSequenceList,
            this.separatorPreFrame,
            this.buttonNextFrame,
            this.buttonPrevFrame,
            this.separatorPrePlayAudio,
            this.buttonPlayAudio,
            this.separatorPreSaveAs,
            this.buttonSaveAs,
            this.buttonExportVideo,
            this.separatorPreCamera,
            this.buttonSelectCamera,
            this.buttonClearCamera,
            this.separatorPreSelectProfile,
            this.buttonSelectProfile,
            this.buttonGoTo,
            this.buttonReinit});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
