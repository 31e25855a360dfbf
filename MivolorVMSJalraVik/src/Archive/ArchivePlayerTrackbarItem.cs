/*
 * Puts an ArchivePlayerTrackbar into a ToolStrip through ToolStripControlHost. The trackbar's
 * rewind state is exposed read-only, and its RewindSpeedChanged event is re-raised from this item.
 * The handler is attached and detached through the host's subscribe and unsubscribe hooks, so it
 * follows whichever control is hosted. Both the control and the host are fixed at 160x17 with
 * AutoSize off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Mivolor.VMS.JalraVik.Archive
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ArchivePlayerTrackbarItem : ToolStripControlHost
    {
        private IContainer components;

        /// <summary>
        /// The cast holds because the base constructor receives the control built by
        /// CreateTrackBar. A hosted control of any other type would throw InvalidCastException
        /// here.
        /// </summary>
        private ArchivePlayerTrackbar Trackbar
        {
            get { return (ArchivePlayerTrackbar)Control; }
        }

        public double RewindSpeed
        {
            get { return this.Trackbar.RewindSpeed; }
        }

        public bool IsRewinding
        {
            get { return this.Trackbar.IsRewinding; }
        }

        public bool IsRewindingForward
        {
            get { return this.Trackbar.IsRewindingForward; }
        }

        public bool IsRewindingBackward
        {
            get { return this.Trackbar.IsRewindingBackward; }
        }

        public event EventHandler RewindSpeedChanged;

        public ArchivePlayerTrackbarItem() : 
            base(CreateTrackBar())
        {
            // InitializeComponent sets 172x21, so the Size assignment after it wins.
            InitializeComponent();

            // Для корректного отображения размеров, надо сразу указать нужные нам размеры
            Size = new Size(160, 17);
            // With AutoSize off, the host keeps the 160x17 given above instead of sizing itself to
            // its content.
            this.AutoSize = false;
        }

        private static Control CreateTrackBar()
        {
            return new ArchivePlayerTrackbar
            {
                AutoSize = false,
                Size = new Size(160, 17),
                TabStop = false
            };
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);

            // Pairs with the removal in OnUnsubscribeControlEvents, so the handler is attached at
            // most once per subscription.
            Trackbar.RewindSpeedChanged += trackbar_RewindSpeedChanged;
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);

            Trackbar.RewindSpeedChanged -= trackbar_RewindSpeedChanged;
        }

        private void trackbar_RewindSpeedChanged(object sender, EventArgs e)
        {
            // Forwards the trackbar as sender, not this item, with empty event args. Nothing is
            // raised if there are no subscribers.
            if (RewindSpeedChanged != null)
                RewindSpeedChanged(sender, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Name = "UserControl1";
            this.Size = new Size(172, 21);
        }
    }
}
