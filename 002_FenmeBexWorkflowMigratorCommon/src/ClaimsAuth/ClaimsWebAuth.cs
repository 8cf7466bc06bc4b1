namespace FenmeBex.WorkflowMigrator.Common.ClaimsAuth
{
    using System;
    using System.Drawing;
    using System.Net;
    using System.Windows.Forms;
    using FenmeBex.WorkflowMigrator.Common.Utilities;

    /// <summary>
    /// Browser sign-in in a popup window: the site is opened in a WebBrowser, which follows the
    /// claims redirects and login pages; once it is back on the site, the site's cookies are
    /// taken and the popup closes. Closing the popup first cancels.
    /// </summary>
    public class ClaimsWebAuth : IDisposable
    {
        private readonly Uri _siteUri;
        private readonly Control _invokeControl;
        private readonly Size _popUpSize;
        private Form _form;
        private CookieCollection _cookies;

        public ClaimsWebAuth(string targetSiteUrl, Control invokeControl, int popUpWidth, int popUpHeight)
        {
            _siteUri = new Uri(targetSiteUrl);
            _invokeControl = invokeControl;
            _popUpSize = new Size(popUpWidth, popUpHeight);
        }

        /// <summary>
        /// Shows the popup on invokeControl's thread and returns the site's cookies, or null when
        /// the user closed it.
        /// </summary>
        public CookieCollection Show()
        {
            if (_invokeControl != null && _invokeControl.InvokeRequired)
            {
                return (CookieCollection)_invokeControl.Invoke(new Func<CookieCollection>(Show));
            }

            _form = new Form() { Text = _siteUri.ToString(), Size = _popUpSize, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false };
            WebBrowser browser = new WebBrowser() { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
            browser.Navigated += browser_Navigated;
            _form.Controls.Add(browser);
            browser.Navigate(_siteUri);

            return _form.ShowDialog(_invokeControl) == DialogResult.OK ? _cookies : null;
        }

        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (!IsSitePage(_siteUri, e.Url))
            {
                return;
            }

            _cookies = GetCookies(_siteUri.ToString());
            if (_cookies != null)
            {
                _form.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Whether the browser is back on a page of the site, which means the sign-in is done.
        /// Sign-in pages live on other hosts or under /_login, /_trust, /_layouts.
        /// </summary>
        public static bool IsSitePage(Uri site, Uri page)
        {
            return page != null && Uri.Compare(page, site, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0
                && (page.AbsolutePath.TrimEnd('/') + "/").StartsWith(site.AbsolutePath.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase)
                && !page.AbsolutePath.Contains("/_");
        }

        /// <summary>
        /// The browser's cookies for url (HttpOnly sign-in cookies included), or null if there are
        /// none or they can't be read here.
        /// </summary>
        public static CookieCollection GetCookies(string url)
        {
            string header = WinInet.GetCookieHeader(url);
            if (string.IsNullOrEmpty(header))
            {
                return null;
            }

            Uri uri = new Uri(url);
            CookieCollection cookies = new CookieCollection();
            foreach (string pair in header.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    cookies.Add(new Cookie(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim(), "/", uri.Host));
                }
            }
            return cookies.Count > 0 ? cookies : null;
        }

        public void Dispose()
        {
            if (_form != null)
            {
                _form.Dispose();
                _form = null;
            }
        }
    }
}
