/*
 * Dialog that edits one site connection: the site URL with autocomplete from recent URLs, a
 * connection name, and an optional user name and password. Each public property reads or writes
 * its control directly, so values set before ShowDialog appear in the form and values typed there
 * are read back afterwards. When IsShowDummyPassword is true, the password box shows a fixed
 * placeholder until the user types. Leaving the URL box checks that the URL is an absolute http or
 * https URL and flags a bad one with the ErrorProvider.
 */
using FenmeBex.WorkflowMigrator.Common.Utilities;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    public class SiteConnectionSettingsDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private CheckBox checkUseLogonInformation;
        private Label labelSfenmeBexSite;
        private TextBox textUrl;
        private Label labelPassword;
        private TextBox textUsername;
        private Label labelUsername;
        private TextBox textPassword;
        private Button buttonOk;
        private Button buttonCancel;
        private GroupBox groupBoxConnection;
        private GroupBox groupBoxLogonInformation;
        private Label labelSettingsWillTakeEffect;
        private TextBox textConnectionName;
        private Label labelConnectionName;
        private ErrorProvider errorProvider;

        public SiteConnectionSettingsDialog(Icon icon, string[] urls)
        {
            InitializeComponent();

            // Starts false here; a caller sets it to true after construction so the placeholder
            // appears when the dialog is shown.
            this.IsShowDummyPassword = false;

            this.Icon = icon;

            // The autocomplete source is assigned only when the recent-URL setting exists. In that
            // case the urls argument is appended after the stored URLs.
            if (Settings.Default.RecentSfenmeBexUrls != null)
            {
                AutoCompleteStringCollection stringCollection = new AutoCompleteStringCollection();
                stringCollection.AddRange(Settings.Default.RecentSfenmeBexUrls.Cast<string>().ToArray<string>());
                stringCollection.AddRange(urls);
                this.textUrl.AutoCompleteCustomSource = stringCollection;
            }
        }

        public string Url
        {
            get
            {
                return textUrl.Text;
            }
            set
            {
                textUrl.Text = value;
            }
        }

        public string Username
        {
            get
            {
                return textUsername.Text;
            }
            set
            {
                textUsername.Text = value;
            }
        }

        public string Password
        {
            get
            {
                return textPassword.Text;
            }
            set
            {
                textPassword.Text = value;
            }
        }

        /// <summary>
        /// While true, the password box is filled with the placeholder on Shown and on Leave, and
        /// cleared on Enter. While it stays true, Password returns the placeholder, so callers
        /// check this flag to tell it from a real password.
        /// </summary>
        public bool IsShowDummyPassword
        {
            get;
            set;
        }

        public bool UseLogonInformation
        {
            get
            {
                return checkUseLogonInformation.Checked;
            }
            set
            {
                checkUseLogonInformation.Checked = value;
            }
        }

        public string ConnectionName
        {
            get
            {
                return textConnectionName.Text;
            }
            set
            {
                textConnectionName.Text = value;
            }
        }

        public bool IsUrlModificationEnabled
        {
            get
            {
                return textUrl.Enabled;
            }
            set
            {
                textUrl.Enabled = value;
            }
        }

        private void checkUseLogonInformation_CheckedChanged(object sender, EventArgs e)
        {
            // The user name and password fields, which start disabled in the designer, are enabled
            // only while the box is checked.
            bool enabled = checkUseLogonInformation.Checked;

            labelUsername.Enabled = enabled;
            textUsername.Enabled = enabled;

            labelPassword.Enabled = enabled;
            textPassword.Enabled = enabled;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {

        }

        private void textPassword_Enter(object sender, EventArgs e)
        {
            // Clearing on entry makes the user type a fresh password instead of editing the
            // placeholder.
            if (this.IsShowDummyPassword)
                textPassword.Text = "";
        }

        private void SiteConnectionSettingsDialog_Shown(object sender, EventArgs e)
        {
            if (this.IsShowDummyPassword)
                textPassword.Text = "1234567890";
        }

        private void textPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The first key press ends placeholder mode, so Leave keeps whatever the user typed.
            this.IsShowDummyPassword = false;
        }

        private void textPassword_Leave(object sender, EventArgs e)
        {
            if (this.IsShowDummyPassword)
                textPassword.Text = "1234567890";
        }

        private void textUrl_Validating(object sender, CancelEventArgs e)
        {
            string url = textUrl.Text;

            // e.Cancel is never set, so focus can still move; an invalid URL only gets the error
            // icon and message.
            if (IsCorrectSiteUrl(url))
                errorProvider.SetError(textUrl, string.Empty);
            else
                errorProvider.SetError(textUrl, Properties.Resources.StrInvalidUrl);
        }

        /// <summary>
        /// Checks if site url is valid.
        /// </summary>
        /// <param name="url">Url string.</param>
        /// <returns>True if url is valid, false otherwise.</returns>
        private bool IsCorrectSiteUrl(string url)
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return false;
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return false;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel carry DialogResult values and are the Accept and Cancel buttons, so Enter
        /// and Escape close the dialog. The password box masks input with the system password
        /// character.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.checkUseLogonInformation = new CheckBox();
            this.labelSfenmeBexSite = new Label();
            this.textUrl = new TextBox();
            this.labelPassword = new Label();
            this.textUsername = new TextBox();
            this.labelUsername = new Label();
            this.textPassword = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.groupBoxConnection = new GroupBox();
            this.textConnectionName = new TextBox();
            this.labelConnectionName = new Label();
            this.groupBoxLogonInformation = new GroupBox();
            this.labelSettingsWillTakeEffect = new Label();
            this.errorProvider = new ErrorProvider(this.components);
            this.groupBoxConnection.SuspendLayout();
            this.groupBoxLogonInformation.SuspendLayout();
            ((ISupportInitialize)this.errorProvider).BeginInit();
            this.SuspendLayout();
            // 
            // checkUseLogonInformation
            // 
            this.checkUseLogonInformation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.checkUseLogonInformation.AutoSize = true;
            this.checkUseLogonInformation.Location = new Point(9, 20);
            this.checkUseLogonInformation.Name = "checkUseLogonInformation";
            this.checkUseLogonInformation.Size = new Size(270, 17);
            this.checkUseLogonInformation.TabIndex = 0;
            this.checkUseLogonInformation.Text = "Us&e this user name and password to connect to site";
            this.checkUseLogonInformation.UseVisualStyleBackColor = true;
            this.checkUseLogonInformation.CheckedChanged += new EventHandler(this.checkUseLogonInformation_CheckedChanged);
            // 
            // labelSfenmeBexSite
            // 
            this.labelSfenmeBexSite.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelSfenmeBexSite.AutoSize = true;
            this.labelSfenmeBexSite.Location = new Point(6, 20);
            this.labelSfenmeBexSite.Name = "labelSfenmeBexSite";
            this.labelSfenmeBexSite.Size = new Size(95, 13);
            this.labelSfenmeBexSite.TabIndex = 0;
            this.labelSfenmeBexSite.Text = "&SfenmeBex site url:";
            // 
            // textUrl
            // 
            this.textUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textUrl.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.textUrl.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.textUrl.Location = new Point(9, 36);
            this.textUrl.Name = "textUrl";
            this.textUrl.Size = new Size(297, 20);
            this.textUrl.TabIndex = 1;
            this.textUrl.Validating += new CancelEventHandler(this.textUrl_Validating);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Enabled = false;
            this.labelPassword.Location = new Point(27, 81);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(56, 13);
            this.labelPassword.TabIndex = 3;
            this.labelPassword.Text = "&Password:";
            // 
            // textUsername
            // 
            this.textUsername.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textUsername.Enabled = false;
            this.textUsername.Location = new Point(30, 58);
            this.textUsername.Name = "textUsername";
            this.textUsername.Size = new Size(276, 20);
            this.textUsername.TabIndex = 2;
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Enabled = false;
            this.labelUsername.Location = new Point(27, 42);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(61, 13);
            this.labelUsername.TabIndex = 1;
            this.labelUsername.Text = "&User name:";
            // 
            // textPassword
            // 
            this.textPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textPassword.Enabled = false;
            this.textPassword.Location = new Point(30, 97);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new Size(276, 20);
            this.textPassword.TabIndex = 4;
            this.textPassword.UseSystemPasswordChar = true;
            this.textPassword.Enter += new EventHandler(this.textPassword_Enter);
            this.textPassword.KeyPress += new KeyPressEventHandler(this.textPassword_KeyPress);
            this.textPassword.Leave += new EventHandler(this.textPassword_Leave);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(174, 284);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(255, 284);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupBoxConnection
            // 
            this.groupBoxConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxConnection.Controls.Add(this.textConnectionName);
            this.groupBoxConnection.Controls.Add(this.labelConnectionName);
            this.groupBoxConnection.Controls.Add(this.labelSfenmeBexSite);
            this.groupBoxConnection.Controls.Add(this.textUrl);
            this.groupBoxConnection.Location = new Point(12, 12);
            this.groupBoxConnection.Name = "groupBoxConnection";
            this.groupBoxConnection.Size = new Size(319, 111);
            this.groupBoxConnection.TabIndex = 0;
            this.groupBoxConnection.TabStop = false;
            this.groupBoxConnection.Text = "C&onnection";
            // 
            // textConnectionName
            // 
            this.textConnectionName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textConnectionName.Location = new Point(9, 80);
            this.textConnectionName.Name = "textConnectionName";
            this.textConnectionName.Size = new Size(297, 20);
            this.textConnectionName.TabIndex = 3;
            // 
            // labelConnectionName
            // 
            this.labelConnectionName.AutoSize = true;
            this.labelConnectionName.Location = new Point(9, 63);
            this.labelConnectionName.Name = "labelConnectionName";
            this.labelConnectionName.Size = new Size(93, 13);
            this.labelConnectionName.TabIndex = 2;
            this.labelConnectionName.Text = "Connection &name:";
            // 
            // groupBoxLogonInformation
            // 
            this.groupBoxLogonInformation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxLogonInformation.Controls.Add(this.checkUseLogonInformation);
            this.groupBoxLogonInformation.Controls.Add(this.textUsername);
            this.groupBoxLogonInformation.Controls.Add(this.labelUsername);
            this.groupBoxLogonInformation.Controls.Add(this.labelPassword);
            this.groupBoxLogonInformation.Controls.Add(this.textPassword);
            this.groupBoxLogonInformation.Location = new Point(12, 129);
            this.groupBoxLogonInformation.Name = "groupBoxLogonInformation";
            this.groupBoxLogonInformation.Size = new Size(318, 125);
            this.groupBoxLogonInformation.TabIndex = 1;
            this.groupBoxLogonInformation.TabStop = false;
            this.groupBoxLogonInformation.Text = "&Logon Information";
            // 
            // labelSettingsWillTakeEffect
            // 
            this.labelSettingsWillTakeEffect.AutoSize = true;
            this.labelSettingsWillTakeEffect.Location = new Point(9, 258);
            this.labelSettingsWillTakeEffect.Name = "labelSettingsWillTakeEffect";
            this.labelSettingsWillTakeEffect.Size = new Size(281, 13);
            this.labelSettingsWillTakeEffect.TabIndex = 2;
            this.labelSettingsWillTakeEffect.Text = "Settings will take effect on the next connection to this site.";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SiteConnectionSettingsDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(342, 319);
            this.Controls.Add(this.labelSettingsWillTakeEffect);
            this.Controls.Add(this.groupBoxLogonInformation);
            this.Controls.Add(this.groupBoxConnection);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SiteConnectionSettingsDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Site Connection";
            this.Shown += new EventHandler(this.SiteConnectionSettingsDialog_Shown);
            this.groupBoxConnection.ResumeLayout(false);
            this.groupBoxConnection.PerformLayout();
            this.groupBoxLogonInformation.ResumeLayout(false);
            this.groupBoxLogonInformation.PerformLayout();
            ((ISupportInitialize)this.errorProvider).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
