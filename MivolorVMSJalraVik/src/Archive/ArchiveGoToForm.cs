/*
 * Dialog for choosing a point in time from separate date and time pickers. The constructor fills
 * both pickers from the given value. SaveDocument then joins the date part of one picker with the
 * time of day of the other and stores the result for Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Analytics.Client.WinForms;
using Mivolor.VMS.Client.WinForms;

namespace Mivolor.VMS.JalraVik.Archive
{
    public class ArchiveGoToForm : DialogForm
    {
        /// <summary>
        /// Stays at its default until SaveDocument assigns it.
        /// </summary>
        private DateTime _value;

        private IContainer components;
        private DateTimePicker pickerDate;
        private DateTimePicker pickerTime;
        private Label labelDate;
        private Label labelTime;

        public DateTime Value
        {
            get { return _value; }
        }

        public ArchiveGoToForm(DateTime value, List<CameraPeriod> limits, Guid cameraId)
        {
            // limits must be non-null, even though the pickers are filled only from value.
            if (limits == null)
                throw new ArgumentNullException();

            InitializeComponent();

            // DateTime.MinValue counts as "no value". Today's midnight is used instead, so the
            // time picker starts at 00:00.
            if (value == DateTime.MinValue)
                value = DateTime.Today;

            pickerDate.Value = value.Date;
            pickerTime.Value = value;

            // для некоторых языков не используется полная форма даты по умолчанию
            Common.FixDateTimePickerLongDateFormat(pickerDate);
        }

        protected override bool FillDocument()
        {
            // Accepts any picked pair; nothing is checked here.
            return true;
        }

        protected override void SaveDocument()
        {
            // The time picker also carries a date, so only its TimeOfDay is used. For example, a
            // chosen day at midnight plus 14:30:00 gives that day at 14:30.
            _value = pickerDate.Value.Date.Add(pickerTime.Value.TimeOfDay);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ArchiveGoToForm));
            this.pickerDate = new DateTimePicker();
            this.pickerTime = new DateTimePicker();
            this.labelDate = new Label();
            this.labelTime = new Label();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            // 
            // pickerDate
            // 
            resources.ApplyResources(this.pickerDate, "pickerDate");
            this.pickerDate.Name = "pickerDate";
            // 
            // pickerTime
            // 
            resources.ApplyResources(this.pickerTime, "pickerTime");
            this.pickerTime.Format = DateTimePickerFormat.Time;
            this.pickerTime.Name = "pickerTime";
            this.pickerTime.ShowUpDown = true;
            // 
            // labelDate
            // 
            resources.ApplyResources(this.labelDate, "labelDate");
            this.labelDate.Name = "labelDate";
            // 
            // labelTime
            // 
            resources.ApplyResources(this.labelTime, "labelTime");
            this.labelTime.Name = "labelTime";
            // 
            // ArchiveGoToForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.pickerTime);
            this.Controls.Add(this.pickerDate);
            this.Name = "ArchiveGoToForm";
            this.Controls.SetChildIndex(this.pickerDate, 0);
            this.Controls.SetChildIndex(this.pickerTime, 0);
            this.Controls.SetChildIndex(this.labelDate, 0);
            this.Controls.SetChildIndex(this.labelTime, 0);
            this.Controls.SetChildIndex(this.buttonOk, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
