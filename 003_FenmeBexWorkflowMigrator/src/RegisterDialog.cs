using System;
using System.Drawing;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Takes a licence key and stores it through the manager when it verifies. Any other key is
    /// refused with a message and the dialog stays open.
    /// </summary>
    public class RegisterDialog : Form
    {
        private MigratorLicenseFileManager _manager;
        private Label labelKey;
        private TextBox textKey;
        private Label labelMessage;
        private Button buttonRegister;
        private Button buttonCancel;

        public RegisterDialog(MigratorLicenseFileManager manager)
        {
            _manager = manager;
            InitializeComponent();
            this.Icon = Resources.MainIcon;
        }

        private void buttonRegister_Click(object sender, EventArgs e)
        {
            var key = textKey.Text.Trim();
            if (key.Length == 0)
            {
                labelMessage.Text = string.Format(Resources.StrErrorEmptyField, "License key");
                textKey.Focus();
                return;
            }

            if (MigratorLicenseChecker.Verify(key) == License.Invalid)
            {
                labelMessage.Text = Resources.StrRegisterError;
                textKey.SelectAll();
                textKey.Focus();
                return;
            }

            _manager.SetLicenseKey(key);
            MessageBox.Show(this, Resources.StrRegisterOK, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelKey = new Label();
            this.textKey = new TextBox();
            this.labelMessage = new Label();
            this.buttonRegister = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelKey
            // 
            this.labelKey.AutoSize = true;
            this.labelKey.Location = new Point(12, 15);
            this.labelKey.Name = "labelKey";
            this.labelKey.Text = "License &key:";
            // 
            // textKey
            // 
            this.textKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textKey.Location = new Point(90, 12);
            this.textKey.Name = "textKey";
            this.textKey.Size = new Size(322, 20);
            this.textKey.TabIndex = 0;
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelMessage.ForeColor = Color.Firebrick;
            this.labelMessage.Location = new Point(12, 42);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(400, 32);
            // 
            // buttonRegister
            // 
            this.buttonRegister.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonRegister.Location = new Point(256, 82);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new Size(75, 23);
            this.buttonRegister.TabIndex = 1;
            this.buttonRegister.Text = Resources.StrRegister;
            this.buttonRegister.UseVisualStyleBackColor = true;
            this.buttonRegister.Click += new EventHandler(this.buttonRegister_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(337, 82);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // RegisterDialog
            // 
            this.AcceptButton = this.buttonRegister;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(424, 117);
            this.Controls.Add(this.labelKey);
            this.Controls.Add(this.textKey);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Resources.StrRegister;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
