using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Browser sign-in for sites that only take claims cookies: the browser follows the sign-in
    /// pages, and once it is back on the site the site's cookies are taken and Login is raised,
    /// once.
    /// </summary>
    public class CredentialsControlCookies : UserControl
    {
        private WebBrowser webBrowser;
        private Uri siteUri;

        public event EventHandler Login;

        public CredentialsControlCookies()
        {
            InitializeComponent();
        }

        public CookieCollection Cookies { get; private set; }

        public void Navigate(string url)
        {
            siteUri = new Uri(url);
            webBrowser.Navigate(siteUri);
        }

        private void webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (Cookies != null || !ClaimsWebAuth.IsSitePage(siteUri, e.Url))
            {
                return;
            }

            Cookies = ClaimsWebAuth.GetCookies(siteUri.ToString());
            if (Cookies != null && Login != null)
                Login(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            this.webBrowser = new WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new Point(0, 0);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.ScriptErrorsSuppressed = true;
            this.webBrowser.Size = new Size(450, 350);
            this.webBrowser.TabIndex = 0;
            this.webBrowser.Navigated += new WebBrowserNavigatedEventHandler(this.webBrowser_Navigated);
            // 
            // CredentialsControlCookies
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.webBrowser);
            this.Name = "CredentialsControlCookies";
            this.Size = new Size(450, 350);
            this.ResumeLayout(false);
        }
    }
}
