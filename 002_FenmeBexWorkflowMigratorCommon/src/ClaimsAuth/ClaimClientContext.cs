namespace FenmeBex.WorkflowMigrator.Common.ClaimsAuth
{
    using System.Net;
    using System.Windows.Forms;
    using Microsoft.SharePoint.Client;

    public static class ClaimClientContext
    {
        /// <summary>
        /// Returns Cookie by emulating browsing to specified site url and thus passing all the claims redirects and logins
        /// </summary>
        /// <param name="targetSiteUrl">Target SharePoint site</param>
        /// <returns>Authentication Cookies to be used further on</returns>
        public static CookieCollection GetAuthenticatedCookies(string targetSiteUrl, Control invokeControl, int popUpWidth, int popUpHeight)
        {
            // The helper is disposed even if Show throws. A null result means no cookies were
            // obtained.
            CookieCollection cookies = null;

            // Initialize the web auth helper
            using (var helper = new ClaimsWebAuth(targetSiteUrl, invokeControl, popUpWidth, popUpHeight))
            {
                // Perform actual authentication
                cookies = helper.Show();
            }

            return cookies;
        }

        /// <summary>
        /// Returns an authenticated Client Context leveraging the onpremise claims trick
        /// </summary>
        /// <param name="targetSiteUrl">Target SharePoint site</param>
        /// <returns>Authenticated Client Context</returns>
        public static ClientContextEx GetAuthenticatedContext(string targetSiteUrl, Control invokeControl, int popUpWidth, int popUpHeight)
        {
            // Returns null when sign-in produced no cookies, so callers must check before use.
            CookieCollection cookies = null;

            // Get the authentication cookie
            cookies = GetAuthenticatedCookies(targetSiteUrl, invokeControl, popUpWidth, popUpHeight);

            // return null if cookies is null;
            if (cookies == null)
                return null;

            // Get a ClientContext object based on the URL and cookie
            ClientContextEx ctx = new ClientContextEx(targetSiteUrl, cookies);

            // return the ClientCotenxt
            return ctx;            
        }
    }
}
