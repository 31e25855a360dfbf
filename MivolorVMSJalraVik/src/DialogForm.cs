/*
 * Base OK/Cancel dialog whose subclasses override three hooks: InitForm loads data once the form
 * is shown, FillDocument checks and gathers input, and SaveDocument stores it. OK sets
 * DialogResult to OK only when both later hooks succeed; load errors close the form, save errors
 * leave it open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik {
    public class DialogForm : Form {
        private IContainer components;
        protected Button buttonOk;
        protected Button buttonCancel;

        public DialogForm() {
            InitializeComponent();
            // Closing the window any other way therefore reports Cancel.
            DialogResult=DialogResult.Cancel;
        }

        protected virtual void InitForm() {
        }

        protected virtual bool FillDocument() {
            // Returning false by default makes OK do nothing until a subclass overrides this.
            return false;
        }

        protected virtual void SaveDocument() {
        }

        protected bool AcceptChanges() {
            // Moving focus to OK lets the edited control's Leave and validation events run before
            // FillDocument reads it.
            if (!buttonOk.Focused)
                buttonOk.Focus();

            try {
                if (!FillDocument())
                    return false;

                Cursor=Cursors.WaitCursor;
                SaveDocument();
                DialogResult=DialogResult.OK;
                return true;
            }
            catch (Exception ex) {
                Program.ShowError(this, Resources._CannotSaveDataError, ex);
                return false;
            }
            finally {
                // Runs even on early return or exception, so the wait cursor never sticks.
                Cursor=Cursors.Default;
            }
        }

        private void InitFormInternal() {
            try {
                InitForm();
            }
            catch (Exception ex) {
                Program.ShowError(this, Resources._CannotLoadDataError, ex);
                Close();
            }
        }

        private void DialogForm_Shown(object sender, EventArgs e) {
            InitFormInternal();
        }

        private void buttonOk_Click(object sender, EventArgs e) {
            AcceptChanges();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components!=null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources=new ComponentResourceManager(typeof(DialogForm));
            buttonOk=new Button();
            buttonCancel=new Button();
            SuspendLayout();
            // buttonOk
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name="buttonOk";
            buttonOk.UseVisualStyleBackColor=true;
            buttonOk.Click+=new EventHandler(buttonOk_Click);
            // buttonCancel
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult=DialogResult.Cancel;
            buttonCancel.Name="buttonCancel";
            buttonCancel.UseVisualStyleBackColor=true;
            // DialogForm
            AcceptButton=buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode=AutoScaleMode.Font;
            CancelButton=buttonCancel;
            Controls.Add(buttonCancel);
            Controls.Add(buttonOk);
            FormBorderStyle=FormBorderStyle.FixedDialog;
            MaximizeBox=false;
            MinimizeBox=false;
            Name="DialogForm";
            ShowIcon=false;
            ShowInTaskbar=false;
            Shown+=new EventHandler(DialogForm_Shown);
            ResumeLayout(false);
        }
    }
}
