using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivolor.VMS.Client;

namespace Mivolor.VMS.JalraVik.Archive
{
    /// <summary>
    /// The day's sequences of the shown cameras as bars on a time scale of ScaleInMinutes around
    /// the current time, which a red line marks; a click goes to the time under the mouse.
    /// </summary>
    public class HistorySequenceDiagram : UserControl
    {
        private const int SCALE_HEIGHT = 14;
        private ArchiveReaderControl _archiveControl;
        private int _scaleInMinutes = 24 * 60;

        public HistorySequenceDiagram()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = VisualScheme.BackgroundColor;
            ForeColor = VisualScheme.TextForeColor;
        }

        [DefaultValue(24 * 60)]
        public int ScaleInMinutes
        {
            get { return _scaleInMinutes; }
            set
            {
                _scaleInMinutes = Math.Max(1, Math.Min(24 * 60, value));
                Invalidate();
            }
        }

        public void SetArchiveControl(ArchiveReaderControl archiveControl)
        {
            _archiveControl = archiveControl;
            _archiveControl.SequenceInfosChanged += archiveControl_Changed;
            _archiveControl.CurrentTimeChanged += archiveControl_Changed;
        }

        /// <summary>
        /// The span shown: ScaleInMinutes around the current time, within its day.
        /// </summary>
        private DateTime GetStart()
        {
            DateTime day = _archiveControl.CurrentTime.Date;
            DateTime start = _archiveControl.CurrentTime.AddMinutes(-_scaleInMinutes / 2.0);
            return start < day ? day : start > day.AddMinutes(24 * 60 - _scaleInMinutes) ? day.AddMinutes(24 * 60 - _scaleInMinutes) : start;
        }

        private float ToX(DateTime time, DateTime start)
        {
            return (float)((time - start).TotalMinutes / _scaleInMinutes * Width);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_archiveControl == null)
            {
                return;
            }

            DateTime start = GetStart();
            int stepMinutes = _scaleInMinutes > 360 ? 120 : _scaleInMinutes > 60 ? 30 : 5;
            using (var pen = new Pen(VisualScheme.GridBorderCellColor))
            using (var brush = new SolidBrush(ForeColor))
            {
                for (DateTime tick = start.Date; tick <= start.AddMinutes(_scaleInMinutes); tick = tick.AddMinutes(stepMinutes))
                {
                    float x = ToX(tick, start);
                    e.Graphics.DrawLine(pen, x, 0, x, Height);
                    e.Graphics.DrawString(tick.ToShortTimeWithZero(), Font, brush, x + 1, 0);
                }
            }

            List<CameraSequenceInfo> infos = _archiveControl.SequenceInfos;
            float rowHeight = infos.Count == 0 ? 0 : (float)(Height - SCALE_HEIGHT) / infos.Count;
            for (int i = 0; i < infos.Count; i++)
            {
                using (var brush = new SolidBrush(HistoryColorHelper.GetColorByIndex(i)))
                {
                    foreach (CameraSequence sequence in infos[i].Sequences)
                    {
                        float left = ToX(sequence.RecordStart, start);
                        e.Graphics.FillRectangle(brush, left, SCALE_HEIGHT + i * rowHeight + 1, Math.Max(1, ToX(sequence.RecordEnd, start) - left), Math.Max(1, rowHeight - 2));
                    }
                }
            }

            float now = ToX(_archiveControl.CurrentTime, start);
            e.Graphics.DrawLine(Pens.Red, now, 0, now, Height);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (_archiveControl != null && e.Button == MouseButtons.Left && Width > 0)
            {
                _archiveControl.Init(GetStart().AddMinutes((double)e.X / Width * _scaleInMinutes));
            }
        }

        private void archiveControl_Changed(object sender, EventArgs e)
        {
            Invalidate();
        }
    }
}
