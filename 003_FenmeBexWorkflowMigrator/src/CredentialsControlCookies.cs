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
            // Sign-in pages live on other hosts or under /_login, /_trust, /_layouts, as in
            // ClaimsWebAuth; only a page of the site itself means the sign-in is done.
            if (Cookies != null || e.Url == null
                || Uri.Compare(e.Url, siteUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0
                || !e.Url.AbsolutePath.StartsWith(siteUri.AbsolutePath, StringComparison.OrdinalIgnoreCase)
                || e.Url.AbsolutePath.Contains("/_"))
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
