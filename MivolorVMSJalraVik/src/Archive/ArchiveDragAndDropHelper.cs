/*
 * Wires mouse and drag events of archive paint controls so that one control can be dragged onto
 * another, or a camera dropped onto one, with the result handed to a single callback. AddControl
 * subscribes four handlers. Mouse-down records the left-button press point, mouse-move starts a
 * drag once the pointer has moved far enough, drag-over picks the allowed effect, and drop calls
 * the callback with the dragged control or camera and the target control. All added controls share
 * one press point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivolor.Server;

namespace Mivolor.VMS.JalraVik.Archive
{
    class ArchiveDragAndDropHelper
    {
        #region Constants

        /// <summary>
        /// Drag threshold in pixels, compared with the Manhattan distance |dx| + |dy| from the
        /// press point.
        /// </summary>
        const int DRAGNDROP_START_DIFFERENCE = 20;

        #endregion

        #region Delegates

        /// <summary>
        /// draggedObject is either the dragged ArchivePaintControl or a dropped Camera; receiver is
        /// the control under the drop.
        /// </summary>
        public delegate void DragAndDropEndHandler(object draggedObject, ArchivePaintControl receiver);

        #endregion

        #region Variables

        /// <summary>
        /// When false, mouse-move never starts a drag from any control, but drops onto the controls
        /// are still handled.
        /// </summary>
        bool _allowMoveCells = true;

        public bool AllowMoveCells
        {
            get { return _allowMoveCells; }
            set { _allowMoveCells = value; }
        }

        DragAndDropEndHandler _dragAndDropEndHandler;

        #endregion

        #region Constructor

        /// <summary>
        /// The callback is required, because the drop handler calls it without checking it.
        /// </summary>
        public ArchiveDragAndDropHelper(DragAndDropEndHandler dragAndDropEndHandler)
        {
            if (dragAndDropEndHandler == null)
            {
                throw new ArgumentNullException();
            }
            
            _dragAndDropEndHandler = dragAndDropEndHandler;
        }

        #endregion

        #region Initialize

        public void AddControl(ArchivePaintControl control)
        {
            // Drop must be enabled for the DragOver and DragDrop events to fire on the control.
            if (!control.AllowDrop)
            {
                control.AllowDrop = true;
            }
            control.MouseDown += new MouseEventHandler(control_MouseDown);
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.DragOver += new DragEventHandler(control_DragOver);
            control.DragDrop += new DragEventHandler(control_DragDrop);
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        public void RemoveControl(ArchivePaintControl control)
        {
            control.MouseDown -= new MouseEventHandler(control_MouseDown);
            control.MouseMove -= new MouseEventHandler(control_MouseMove);
            control.DragOver -= new DragEventHandler(control_DragOver);
            control.DragDrop -= new DragEventHandler(control_DragDrop);
        }

        #endregion

        #region Drag'n'drop Events

        /// <summary>
        /// Point.Empty marks that no left-button press is pending.
        /// </summary>
        Point _dragStart;

        void control_MouseDown(
            object sender,
            MouseEventArgs e)
        {
            // Only a left press arms a drag; any other button clears the start point.
            _dragStart = (e.Button == MouseButtons.Left) ? e.Location : Point.Empty;
        }

        void control_MouseMove(
            object sender,
            MouseEventArgs e)
        {
            if (e.Button != MouseButtons.None)
            {
                // The drag starts only after a left press was recorded, the control reports that
                // it can be dragged and the threshold is passed.
                bool firstPoint = (_dragStart != Point.Empty);
                ArchivePaintControl ccSender = (sender as ArchivePaintControl);
                if (_allowMoveCells)
                {
                    if (firstPoint && ccSender.CanBeDragged)
                    {
                        // Example: a press at (10,10) and a move to (25,18) give 15 + 8 = 23,
                        // which is above 20, so the drag starts.
                        int diff = Math.Abs(e.Location.X - _dragStart.X) +
                            Math.Abs(e.Location.Y - _dragStart.Y);
                        if ((e.Button == MouseButtons.Left) &&
                            (ccSender.CanBeDragged) &&
                            (diff > DRAGNDROP_START_DIFFERENCE))
                        {
                            // DoDragDrop returns only when the drag ends. Clearing the start point
                            // afterwards stops further moves with the button still held from
                            // starting a second drag.
                            ccSender.DoDragDrop(ccSender, DragDropEffects.Copy | DragDropEffects.Move);
                            _dragStart = Point.Empty;
                        }
                    }
                }
            }
        }

        void control_DragOver(
            object sender, 
            DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ArchivePaintControl)))
            {
                ArchivePaintControl ccSender = (sender as ArchivePaintControl);
                ArchivePaintControl ccDragged = (ArchivePaintControl)e.Data.GetData(typeof(ArchivePaintControl));
                // Dragging a control over itself leaves the effect unset, so no drop is offered
                // there.
                if (ccDragged != ccSender)
                {
                    // Holding exactly the Control key, with no other modifier, refuses the move;
                    // any other modifier state allows Move.
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        e.Effect = DragDropEffects.None;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(Camera)))
            {
                // Cameras are offered as Copy whatever the modifier keys.
                e.Effect = DragDropEffects.Copy;
            }
        }

        void control_DragDrop(object sender, DragEventArgs e)
        {
            // Control data is checked before camera data. In both cases the callback gets the
            // dragged item and the target control.
            if (e.Data.GetDataPresent(typeof(ArchivePaintControl)))
            {
                ArchivePaintControl ccSender = (sender as ArchivePaintControl);
                ArchivePaintControl ccDragged = (ArchivePaintControl)e.Data.GetData(typeof(ArchivePaintControl));
                _dragAndDropEndHandler(ccDragged, ccSender);
            }
            else if (e.Data.GetDataPresent(typeof(Camera)))
            {
                ArchivePaintControl ccSender = (sender as ArchivePaintControl);
                Camera cam = (Camera)e.Data.GetData(typeof(Camera));
                _dragAndDropEndHandler(cam, ccSender);
            }
        }
        #endregion
    }
}
