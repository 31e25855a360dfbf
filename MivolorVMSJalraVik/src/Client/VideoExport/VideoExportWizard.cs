/*
 * A dialog takes a period and a file name, then turns a camera's archived frames into an AVI file.
 * The period comes either from a page that the configuration supplies or from two pickers filled
 * with its initial times, and TimeFrom and TimeTo read whichever of the two is in use. Pressing
 * export checks the period and the file, then runs Export on a pool thread. Export builds
 * VideoExportParams, lets the configuration add the camera and the reader factory, reads frames up
 * to the end time and hands them to AviWriter. The continuation returns to the UI thread, enables
 * the button again and reports the outcome, and it closes the dialog only on success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mivolor.VMS.Client.VideoExport.Controls;
using Mivolor.VMS.JalraVik.Properties;
using Mivolor.VMS.VideoTools;

namespace Mivolor.VMS.Client.VideoExport.Controls
{
    /// <summary>
    /// A page of the export wizard, a control, that sets the period itself.
    /// </summary>
    public interface IPeriodPage
    {
        /// <summary>
        /// Read by the wizard's TimeFrom in place of its own From picker whenever the configuration
        /// supplied this page.
        /// </summary>
        DateTime TimeFrom { get; }

        DateTime TimeTo { get; }
    }
}

namespace Mivolor.VMS.Client.VideoExport
{
    /// <summary>
    /// What a camera's video export starts from and how its frames are read.
    /// </summary>
    public interface IVideoExportConfiguration
    {
        /// <summary>
        /// Becomes the From picker's starting value, which is used only when CreatePeriodPage
        /// returns null.
        /// </summary>
        DateTime InitialFromTime { get; }

        DateTime InitialToTime { get; }

        /// <summary>
        /// A page of the configuration's own for the period, or null for the wizard's.
        /// </summary>
        IPeriodPage CreatePeriodPage(VideoExportWizard wizard);

        /// <summary>
        /// Export calls this on params that already hold the period, then calls CreateReader with
        /// CameraID at once, so the implementation must set both.
        /// </summary>
        void FillExportParams(VideoExportParams exportParams);
    }

    /// <summary>
    /// Exports a camera's video of a period as a Motion-JPEG AVI file: the period, the file, and
    /// the export, which runs while the window stays open.
    /// </summary>
    public class VideoExportWizard : Form
    {
        private readonly IVideoExportConfiguration _configuration;
        /// <summary>
        /// Null when the configuration gave no page; every period read then falls back to the two
        /// pickers.
        /// </summary>
        private readonly IPeriodPage _periodPage;
        /// <summary>
        /// The custom format shows seconds, so the period can be set to the second.
        /// </summary>
        private readonly DateTimePicker _pickerFrom = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss", Bounds = new Rectangle(70, 12, 180, 20) };
        private readonly DateTimePicker _pickerTo = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss", Bounds = new Rectangle(70, 40, 180, 20) };
        private readonly TextBox _textFile = new TextBox { Bounds = new Rectangle(12, 78, 300, 20) };
        private readonly Button _buttonExport = new Button { Text = Resources.VideoExportWizard_Export, Bounds = new Rectangle(237, 112, 75, 23) };

        public VideoExportWizard(IWin32Window owner, IVideoExportConfiguration configuration)
        {
            _configuration = configuration;
            Owner = owner as Form;
            Text = Resources.AviExport_ExportMessageCaption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 147);

            // The wizard passes itself to the configuration. A non-null page replaces the pickers
            // entirely, and it must be a Control, or the cast below throws InvalidCastException.
            _periodPage = configuration.CreatePeriodPage(this);
            if (_periodPage != null)
            {
                Controls.Add((Control)_periodPage);
            }
            else
            {
                _pickerFrom.Value = configuration.InitialFromTime;
                _pickerTo.Value = configuration.InitialToTime;
                Controls.AddRange(new Control[] { new Label { Text = Resources.VideoExportWizard_From, Bounds = new Rectangle(12, 15, 55, 20) }, _pickerFrom, new Label { Text = Resources.VideoExportWizard_To, Bounds = new Rectangle(12, 43, 55, 20) }, _pickerTo });
            }

            var buttonBrowse = new Button { Text = "...", Bounds = new Rectangle(318, 77, 30, 22) };
            buttonBrowse.Click += buttonBrowse_Click;
            _buttonExport.Click += buttonExport_Click;
            Controls.AddRange(new Control[] { _textFile, buttonBrowse, _buttonExport });
            // Pressing Enter in the dialog runs the same checks and export as a click.
            AcceptButton = _buttonExport;
        }

        public DateTime TimeFrom
        {
            get { return _periodPage != null ? _periodPage.TimeFrom : _pickerFrom.Value; }
        }

        public DateTime TimeTo
        {
            get { return _periodPage != null ? _periodPage.TimeTo : _pickerTo.Value; }
        }

        public string FileName
        {
            get { return _textFile.Text; }
            set { _textFile.Text = value; }
        }

        /// <summary>
        /// Writes the camera's frames of the period into the file.
        /// </summary>
        /// <returns>The number of frames written; 0 when there were none, and then no file is written.</returns>
        public int Export()
        {
            // The period is copied in once, so the read loop compares against exportParams.TimeTo
            // and not the live picker.
            var exportParams = new VideoExportParams { TimeFrom = TimeFrom, TimeTo = TimeTo };
            _configuration.FillExportParams(exportParams);

            var frames = new List<byte[]>();
            Size size = Size.Empty;
            DateTime first = DateTime.MinValue;
            DateTime last = DateTime.MinValue;
            // The reader starts at the period's start; only the end time is checked in the loop.
            IArchiveReader reader = exportParams.CreateReader(exportParams.CameraID, exportParams.TimeFrom);
            try
            {
                // Reading stops at the end of the archive, at the first frame after TimeTo, or at
                // a frame that is not a VideoFrame, because the as cast then gives null.
                for (var frame = reader.Read() as VideoFrame; frame != null && frame.Time <= exportParams.TimeTo; frame = reader.Read() as VideoFrame)
                {
                    // Only the first frame is decoded, to learn the picture size for the AVI
                    // headers; later frames are stored as raw JPEG bytes.
                    if (size.IsEmpty)
                    {
                        using (var image = Image.FromStream(new MemoryStream(frame.Data)))
                        {
                            size = image.Size;
                        }
                        first = frame.Time;
                    }
                    frames.Add(frame.Data);
                    last = frame.Time;
                }
            }
            finally
            {
                // The reader is closed even when reading or decoding the first frame throws.
                reader.Close();
            }

            if (frames.Count > 0)
            {
                // This is the average spacing of the frames in microseconds: 26 frames spanning 1
                // s give 1000 * 1000 / 25 = 40000, or 25 frames per second. A single frame gets
                // 1000000 (one per second). Math.Max keeps frames with equal times from giving 0.
                int microSecondsPerFrame = frames.Count > 1 ? (int)((last - first).TotalMilliseconds * 1000 / (frames.Count - 1)) : 1000000;
                AviWriter.Write(FileName, frames, size.Width, size.Height, Math.Max(1, microSecondsPerFrame));
            }
            // Zero means the period held no frames, and no file was created.
            return frames.Count;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current name, so browsing again starts from it.
            using (var dialog = new SaveFileDialog { Filter = Resources.PageN4Avi_AviFilter, FileName = FileName })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    FileName = dialog.FileName;
                }
            }
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // An empty or reversed period is refused before anything is read.
            if (TimeTo <= TimeFrom)
            {
                MessageBox.Show(this, Resources.PageN2Avi_CannotInitialize, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrWhiteSpace(FileName))
            {
                // With no name, the save dialog opens at once; cancelling it leaves the name blank
                // and stops the export here.
                buttonBrowse_Click(sender, e);
                if (string.IsNullOrWhiteSpace(FileName))
                {
                    return;
                }
            }

            // Disabling the button stops a second export from starting while one runs; the
            // continuation enables it again in every outcome.
            _buttonExport.Enabled = false;
            // Export runs on a pool thread. The continuation is scheduled on the UI
            // synchronization context, so the message boxes and Close run on the UI thread.
            Task.Run(() => Export()).ContinueWith(task =>
            {
                _buttonExport.Enabled = true;
                if (task.Exception != null)
                {
                    // Task.Exception is an AggregateException; its inner exception carries the
                    // actual message.
                    MessageBox.Show(this, string.Format(Resources.AviExport_ExportError, task.Exception.InnerException.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (task.Result == 0)
                {
                    MessageBox.Show(this, Resources.PageN2Avi_CannotLoadData, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this, string.Format(Resources.AviExport_ExportMessage, FileName), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Only a written file closes the wizard; after a warning or an error it stays
                    // open so the period or the file can be changed.
                    Close();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
