/*
 * Asks the user how to resolve a name conflict for a migration item and can remember the answer.
 * OverwriteDialog shows the question and records one Choice as each button closes it.
 * OverwriteOptionKeeper opens that dialog on the parent form's thread and caches the choice so
 * later conflicts can skip the prompt. The keeper's lock makes concurrent callers wait, so only
 * one dialog is open at a time and callers queued behind it see any choice it stored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    public partial class OverwriteDialog : Form
    {
        public enum Choice
        {
            Overwrite,
            Skip,
            Rename,
            Cancel,
        };

        public OverwriteDialog(string itemType, string itemName)
        {
            InitializeComponent();

            // Cancel is the default, so closing the dialog any way other than a button also
            // reports Cancel.
            Result = OverwriteDialog.Choice.Cancel;
            ItemTypeName = itemType;
            ItemName = itemName;

            labelQuestion.Text = string.Format(Resources.StrOverwriteQuestion, itemType, itemName);

            this.Icon = System.Drawing.SystemIcons.Question;
            pictureBox1.Image = new System.Drawing.Icon(System.Drawing.SystemIcons.Question, 32, 32).ToBitmap();
        }

        public OverwriteDialog.Choice Result { get; private set; }
        public string ItemTypeName { get; private set; }
        public string ItemName { get; private set; }

        public bool ShowApplyToAll
        {
            get { return checkApplyForAll.Visible; }
            set { checkApplyForAll.Visible = value; }
        }

        public bool IsApplyToAll
        {
            get { return checkApplyForAll.Checked; }
        }

        private void buttonOverwrite_Click(object sender, EventArgs e)
        {
            // Overwrite needs a second confirmation; choosing Cancel in the message box leaves the
            // dialog open with Result unchanged.
            string message = String.Format(Resources.StrOverwriteUnsureQuestion, ItemTypeName, ItemName);
            DialogResult r = MessageBox.Show(this, message, this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            if (r == DialogResult.OK)
            {
                Result = OverwriteDialog.Choice.Overwrite;
                this.Close();
            }
        }

        private void buttonSkip_Click(object sender, EventArgs e)
        {
            Result = OverwriteDialog.Choice.Skip;
            this.Close();
        }

        private void buttonRename_Click(object sender, EventArgs e)
        {
            Result = OverwriteDialog.Choice.Rename;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Result = OverwriteDialog.Choice.Cancel;
            this.Close();
        }

        private void OverwriteDialog_Shown(object sender, EventArgs e)
        {
            // Flash the taskbar only when the dialog opens without focus, on itself or a child.
            // Activated stops the flashing once the user switches to it.
            if (!this.ContainsFocus)
                Interop.FlashWindowEx(this);
        }

        private void OverwriteDialog_Activated(object sender, EventArgs e)
        {
            Interop.FlashWindowsExStop(this);
        }
    }

    public class OverwriteOptionKeeper
    {
        /// <summary>
        /// Null means nothing is remembered yet; once set, it is returned for every later call
        /// without showing a dialog.
        /// </summary>
        private OverwriteDialog.Choice? _choice = null;
        private Form _parentForm;
        private bool _showApplyToAll;

        public OverwriteOptionKeeper(Form parent, bool showApplyToAll = true)
        {
            _parentForm = parent;
            _showApplyToAll = showApplyToAll;
        }

        private object SyncRoot = new object();

        public OverwriteDialog.Choice GetOverwriteChoice(MigrationItem item, string migrationItemName)
        {
            lock (SyncRoot)
            {
                if (_choice.HasValue)
                    return _choice.Value;

                bool isApplyToAll = false;
                OverwriteDialog.Choice result = OverwriteDialog.Choice.Cancel;

                // A disposed parent can't host the dialog, so Cancel is returned without being
                // remembered.
                if (_parentForm.IsDisposed)
                {
                    return OverwriteDialog.Choice.Cancel;
                }

                // Invoke runs the delegate on the parent form's thread and blocks until the modal
                // dialog closes; the captured locals carry the answer back to the caller.
                _parentForm.Invoke((MethodInvoker)delegate
                {
                    using (OverwriteDialog dlg = new OverwriteDialog(Utils.GetMigrationItemTypeString(item), migrationItemName))
                    {
                        dlg.ShowApplyToAll = _showApplyToAll;
                        dlg.ShowDialog(_parentForm);
                        isApplyToAll = dlg.IsApplyToAll;
                        result = dlg.Result;
                    }
                });

                // Cancel is remembered even without apply-to-all, so after one cancel every
                // further conflict returns Cancel at once; other choices persist only when the
                // checkbox was ticked.
                if (isApplyToAll || result == OverwriteDialog.Choice.Cancel)
                {
                    _choice = result;
                }

                return result;
            }
        }
    }
}
