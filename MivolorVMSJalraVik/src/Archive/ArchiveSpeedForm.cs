/*
 * A small popup window lets the user pick an archive playback speed from 0.2x to 64x on a vertical
 * track bar, and raises SpeedChanged when it changes. The bar's integer position, 0 to 56, holds
 * the choice. Clicks, the Space key and the reset link all set trackBar.Value, and its
 * ValueChanged handler recomputes Speed, updates the label and raises the event. Moving the mouse
 * only previews the speed under the cursor in a tooltip. The form closes and disposes itself when
 * it loses focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivolor.VMS.JalraVik.Archive {
    public class ArchiveSpeedForm : Form {
        /// <summary>
        /// Pixel margin at each end of the track bar that BarYToValue leaves out of the usable
        /// track.
        /// </summary>
        private const int INDENT=9;
        /// <summary>
        /// Bar positions per doubling of speed; InitializeComponent also uses 8 for the tick
        /// frequency and LargeChange.
        /// </summary>
        private const int STEP=8;
        /// <summary>
        /// Last speed computed from the bar by SetSpeed.
        /// </summary>
        private double _speed;

        private IContainer components;
        private TrackBar trackBar;
        private LinkLabel linkReset;
        private Label label1;
        private Label labelSpeed;
        private ToolTip toolTip;

        public double Speed {
            get {
                return _speed;
            }
        }
        public event EventHandler SpeedChanged;

        public ArchiveSpeedForm(double speed) {
            // Clamp to 0.2x..64x so SpeedToBarValue stays within 0..56, because TrackBar.Value
            // throws outside Minimum..Maximum.
            speed=speed.LimitToRange(ArchiveReaderConstants.MinSpeed, ArchiveReaderConstants.MaxSpeed);

            InitializeComponent();
            // Matches the main form's TopMost so the popup is not hidden behind it.
            TopMost=Program.MainForm.TopMost;
            trackBar.Value=SpeedToBarValue(speed);
        }

        public void Show(Point location) {
            // Centres the form horizontally on the point, with its bottom edge 5px above it.
            Location=new Point(location.X-Width/2, location.Y-5-Height);
            Show();
        }

        protected void OnSpeedChanged(EventArgs args) {
            if (SpeedChanged!=null)
                SpeedChanged(this, args);
        }

        /// <summary>
        /// Space and Escape are consumed by returning true; other keys go to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            switch (keyData) {
                case Keys.Space:
                    ResetSpeed();
                    break;
                case Keys.Escape:
                    Close();
                    break;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }

            return true;
        }

        // y: 9 .. Height-9
        // val: 56 .. 0
        private int BarYToValue(int y) {
            // Linear over the usable track, e.g. Height 130: y=9 gives 56, y=65 gives 28, y=121
            // gives 0; points outside are clamped.
            double val=trackBar.Maximum-trackBar.Maximum*(y-INDENT)/(trackBar.Height-2.0*INDENT);

            if (val<trackBar.Minimum)
                val=trackBar.Minimum;
            else if (val>trackBar.Maximum)
                val=trackBar.Maximum;
            else
                val=Math.Round(val);
            // val is already a whole number within Minimum..Maximum, so the cast loses nothing.
            return (int)val;
        }

        // value: 56 .. 0
        // result: 64x .. 0.2x
        private double BarValueToSpeed(double value) {
            // Bar value 8 is 1x, and every 8 steps above it doubles the speed (56 gives 64x).
            // Below 8 the scale is linear at 0.1x per step, so 0 gives 0.2x and 7 gives 0.9x.
            return value>=STEP
                   ? Math.Pow(2, value/STEP-1)
                   : value/10+0.2;
        }

        // speed: 0.2x .. 64x
        // result: 0 .. 56
        private int SpeedToBarValue(double value) {
            // Truncates, so speeds between the doubling steps snap down, e.g. 3x gives 20, which
            // shows as 2.83x.
            return value>=1.0
                ? (int)((Math.Log(value, 2)+1)*STEP)
                   : (int)Math.Round((value-0.2)*10);
        }

        private void SetSpeed() {
            // For example, bar value 16 gives 2^(16/8-1) = 2x.
            _speed=BarValueToSpeed(trackBar.Value);
            // Speeds of 10x and above show one decimal, e.g. 16.0x; lower ones show two, e.g.
            // 0.50x.
            labelSpeed.Text=((_speed>=10.0) ? _speed.ToString("f1") : _speed.ToString("f2"))+"x";
            OnSpeedChanged(EventArgs.Empty);
        }

        private void ResetSpeed() {
            // Bar value 8 is 1x. ValueChanged, and so SetSpeed, runs only if the value actually
            // changes.
            trackBar.Value=STEP;
        }

        private void ArchiveSpeedForm_Shown(object sender, EventArgs e) {
            // Centres the track bar horizontally once the form has its final client size.
            trackBar.Left=(ClientSize.Width-trackBar.Width)/2;
        }

        /// <summary>
        /// Clicking elsewhere closes and disposes the popup, so it must be created again for each
        /// use.
        /// </summary>
        private void SpeedForm_Deactivate(object sender, EventArgs e) {
            Close();
            Dispose();
        }

        private void trackBar_MouseDown(object sender, MouseEventArgs e) {
            // Middle click resets to 1x. Left click sets the value from the clicked Y position.
            if (e.Button==MouseButtons.Middle)
                ResetSpeed();

            else if (e.Button==MouseButtons.Left)
                trackBar.Value=BarYToValue(e.Y);
        }

        private void trackBar_MouseMove(object sender, MouseEventArgs e) {
            int val=BarYToValue(e.Y);
            double sp=BarValueToSpeed(val);
            string text=((sp>=10.0) ? sp.ToString("f1") : sp.ToString("f2"))+"x";

            // The tooltip is reset only when its text changes, not on every mouse move.
            if (toolTip.GetToolTip(trackBar)!=text)
                toolTip.SetToolTip(trackBar, text);
        }

        private void trackBar_MouseLeave(object sender, EventArgs e) {
            toolTip.Hide(trackBar);
        }

        private void trackBar_ValueChanged(object sender, EventArgs e) {
            SetSpeed();
        }

        private void linkReset_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            ResetSpeed();
        }

        protected override void Dispose(bool disposing) {
            // The container owns the tooltip, so disposing it frees the tooltip too.
            if (disposing && components!=null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maximum 56 and the starting value 8 must agree with STEP and the speed mapping in
        /// BarValueToSpeed and SpeedToBarValue.
        /// </summary>
        private void InitializeComponent() {
            components=new Container();
            ComponentResourceManager resources=new ComponentResourceManager(typeof(ArchiveSpeedForm));
            trackBar=new TrackBar();
            linkReset=new LinkLabel();
            label1=new Label();
            labelSpeed=new Label();
            toolTip=new ToolTip(components);
            ((ISupportInitialize)trackBar).BeginInit();
            SuspendLayout();
            // trackBar
            resources.ApplyResources(trackBar, "trackBar");
            trackBar.LargeChange=8;
            trackBar.Maximum=56;
            trackBar.Name="trackBar";
            trackBar.TickFrequency=8;
            trackBar.TickStyle=TickStyle.Both;
            toolTip.SetToolTip(trackBar, resources.GetString("trackBar.ToolTip"));
            trackBar.Value=8;
            trackBar.ValueChanged+=new EventHandler(trackBar_ValueChanged);
            trackBar.MouseDown+=new MouseEventHandler(trackBar_MouseDown);
            trackBar.MouseLeave+=new EventHandler(trackBar_MouseLeave);
            trackBar.MouseMove+=new MouseEventHandler(trackBar_MouseMove);
            // linkReset
            resources.ApplyResources(linkReset, "linkReset");
            linkReset.BackColor=SystemColors.Control;
            linkReset.LinkColor=Color.RoyalBlue;
            linkReset.Name="linkReset";
            linkReset.TabStop=true;
            toolTip.SetToolTip(linkReset, resources.GetString("linkReset.ToolTip"));
            linkReset.LinkClicked+=new LinkLabelLinkClickedEventHandler(linkReset_LinkClicked);
            // label1
            resources.ApplyResources(label1, "label1");
            label1.BackColor=SystemColors.Control;
            label1.BorderStyle=BorderStyle.Fixed3D;
            label1.Name="label1";
            toolTip.SetToolTip(label1, resources.GetString("label1.ToolTip"));
            // labelSpeed
            resources.ApplyResources(labelSpeed, "labelSpeed");
            labelSpeed.Name="labelSpeed";
            toolTip.SetToolTip(labelSpeed, resources.GetString("labelSpeed.ToolTip"));
            // toolTip
            toolTip.UseFading=false;
            // ArchiveSpeedForm
            resources.ApplyResources(this, "$this");
            AutoScaleMode=AutoScaleMode.Font;
            BackColor=SystemColors.Window;
            CausesValidation=false;
            ControlBox=false;
            Controls.Add(trackBar);
            Controls.Add(labelSpeed);
            Controls.Add(label1);
            Controls.Add(linkReset);
            FormBorderStyle=FormBorderStyle.SizableToolWindow;
            MaximizeBox=false;
            MinimizeBox=false;
            Name="ArchiveSpeedForm";
            ShowIcon=false;
            ShowInTaskbar=false;
            SizeGripStyle=SizeGripStyle.Hide;
            toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            Deactivate+=new EventHandler(SpeedForm_Deactivate);
            Shown+=new EventHandler(ArchiveSpeedForm_Shown);
            ((ISupportInitialize)trackBar).EndInit();
            ResumeLayout(false);
        }
    }
}
