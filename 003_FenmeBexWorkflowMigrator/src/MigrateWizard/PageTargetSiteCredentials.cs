/*
 * Collects new credentials for the target site after PageTargetSite's connection was refused, in
 * one of two modes chosen by that page's IsCookiesRequired: a user name and password, or a browser
 * sign-in whose cookies are put on the Wizard. On Next the values go onto the Wizard and
 * PageTargetSite.Connect is called again, reporting into this page's own status label.
 */
using System;
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
    /// <summary>
    /// Shown only after the target site refused the connection: a user name and password, or a
    /// browser sign-in when the site wants cookies. Leaving with Next connects again with them.
    /// </summary>
    public class PageTargetSiteCredentials : PageBase
    {
        /// <summary>
        /// The browser sign-in control of the current visit; it is removed and disposed at the
        /// start of the next one.
        /// </summary>
        private CredentialsControlCookies _cookiesControl;

        public PageTargetSiteCredentials()
        {
            InitializeComponent();
        }

        public PageTargetSiteCredentials(Wizard wizard)
            : base(wizard)
        {
            InitializeComponent();
        }

        private bool IsCookiesRequired
        {
            get { return Wizard.PageTargetSite.IsCookiesRequired; }
        }

        public override bool IsDataValid
        {
            get
            {
                // In cookie mode the page is valid only once a sign-in has set Wizard.Cookies;
                // otherwise a non-empty user name is enough, and an empty password makes Connect
                // log in without a credential.
                if (IsCookiesRequired)
                    return Wizard.Cookies != null && base.IsDataValid;

                return !string.IsNullOrEmpty(textUsername.Text) && base.IsDataValid;
            }
        }

        /// <summary>
        /// The browser is navigated to the site on every visit, so a new sign-in replaces the
        /// cookies of an earlier one.
        /// </summary>
        public override void Activated()
        {
            base.Activated();

            panelUsername.Visible = !IsCookiesRequired;
            if (_cookiesControl != null)
            {
                Controls.Remove(_cookiesControl);
                _cookiesControl.Dispose();
                _cookiesControl = null;
            }

            if (IsCookiesRequired)
            {
                // Clearing the cookies keeps IsDataValid false until the new sign-in delivers its
                // own.
                Wizard.Cookies = null;
                CredentialsControlCookies cred = new CredentialsControlCookies() { Dock = DockStyle.Fill };
                _cookiesControl = cred;
                Controls.Add(cred);
                cred.BringToFront();
                cred.Login += delegate
                {
                    // The page may already be disposed when the sign-in ends; BeginInvoke then
                    // runs the update on the page's UI thread.
                    if (!IsHandleCreated || IsDisposed)
                        return;

                    BeginInvoke((MethodInvoker)(() =>
                    {
                        Wizard.Cookies = cred.Cookies;
                        Wizard.ValidatePage(this);
                    }));
                };
                cred.Navigate(Wizard.TargetSiteUrl);
            }
            else
            {
                textUsername.Text = Wizard.Username;
                // The user name comes from the site lent on the previous page or from an earlier
                // attempt; the password is always entered again.
                textPassword.Text = string.Empty;
                textUsername.Focus();
            }
        }

        public override bool Deactivated()
        {
            if (Wizard.MoveForward)
            {
                if (!IsCookiesRequired)
                {
                    // Cookies are dropped because Connect prefers them over the typed user name
                    // and password.
                    Wizard.Cookies = null;
                    Wizard.Username = textUsername.Text;
                    Wizard.Password = textPassword.Text;
                }

                bool isUnauthorized;
                // Any failure, refused or not, returns false without base.Deactivated, with the
                // message in this page's labelStatus.
                if (!Wizard.PageTargetSite.Connect(labelStatus, out isUnauthorized))
                    return false;
            }

            return base.Deactivated();
        }

        private void textUsername_TextChanged(object sender, EventArgs e)
        {
            // Only the user name takes part in IsDataValid, so the password box has no handler.
            Wizard.ValidatePage(this);
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private Panel panelUsername;
        private Label labelUsername;
        private TextBox textUsername;
        private Label labelPassword;
        private TextBox textPassword;
        private Label labelStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelUsername = new Panel();
            this.labelUsername = new Label();
            this.textUsername = new TextBox();
            this.labelPassword = new Label();
            this.textPassword = new TextBox();
            this.labelStatus = new Label();
            this.SuspendLayout();
            // 
            // panelUsername
            // 
            this.panelUsername.Controls.Add(this.labelUsername);
            this.panelUsername.Controls.Add(this.textUsername);
            this.panelUsername.Controls.Add(this.labelPassword);
            this.panelUsername.Controls.Add(this.textPassword);
            this.panelUsername.Dock = DockStyle.Top;
            this.panelUsername.Height = 110;
            this.panelUsername.Name = "panelUsername";
            this.labelUsername.AutoSize = true;
            this.labelUsername.Location = new System.Drawing.Point(14, 10);
            this.labelUsername.Text = "User name:";
            this.textUsername.Location = new System.Drawing.Point(17, 28);
            this.textUsername.Name = "textUsername";
            this.textUsername.Size = new System.Drawing.Size(250, 20);
            this.textUsername.TabIndex = 0;
            this.textUsername.TextChanged += new EventHandler(this.textUsername_TextChanged);
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(14, 56);
            this.labelPassword.Text = "Password:";
            this.textPassword.Location = new System.Drawing.Point(17, 74);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new System.Drawing.Size(250, 20);
            this.textPassword.TabIndex = 1;
            this.textPassword.UseSystemPasswordChar = true;
            // 
            // labelStatus
            // 
            this.labelStatus.Dock = DockStyle.Bottom;
            this.labelStatus.ForeColor = System.Drawing.Color.DarkRed;
            this.labelStatus.Height = 40;
            this.labelStatus.Name = "labelStatus";
            // 
            // PageTargetSiteCredentials
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelUsername);
            this.Controls.Add(this.labelStatus);
            this.Name = "PageTargetSiteCredentials";
            this.Size = new System.Drawing.Size(450, 372);
            this.Title = "Credentials";
            this.Description = "The target site asks for your credentials.";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
