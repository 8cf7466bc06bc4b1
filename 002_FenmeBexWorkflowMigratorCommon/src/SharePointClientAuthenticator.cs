namespace FenmeBex.WorkflowMigrator.Common
{
    using System.Net;
    using System.Windows.Forms;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

    /// <summary>
    /// Signs in to a site: with the current Windows user, with a user name and password, or with
    /// the cookies of a browser sign-in, and makes client contexts that use that sign-in.
    /// </summary>
    public class SharePointClientAuthenticator
    {
        public enum Authentication
        {
            Windows,
            Credentials,
            Office365
        }

        private readonly string _siteUrl;
        private ICredentials _credentials;
        private CookieCollection _cookies;

        public SharePointClientAuthenticator(string siteUrl)
        {
            _siteUrl = siteUrl;
        }

        public Authentication AuthenticationMethod { get; private set; }

        public void Login(NetworkCredential credential)
        {
            _credentials = credential;
            AuthenticationMethod = Authentication.Credentials;
        }

        public void Login()
        {
            _credentials = CredentialCache.DefaultNetworkCredentials;
            AuthenticationMethod = Authentication.Windows;
        }

        /// <summary>
        /// Runs one query on the site. A refused sign-in throws ClientContextUnauthorizedException;
        /// where the site takes only a browser sign-in (403 with X-Forms_Based_Auth_Required) and
        /// invokeControl is given, the popup sign-in runs instead and its cookies are used from
        /// then on.
        /// </summary>
        public void TestConnection(Control invokeControl)
        {
            using (ClientContextEx ctx = CreateClientContext())
            {
                ctx.Load(ctx.Web);
                try
                {
                    ctx.ExecuteQuery();
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    if (response == null || (response.StatusCode != HttpStatusCode.Unauthorized && response.StatusCode != HttpStatusCode.Forbidden))
                    {
                        throw;
                    }

                    bool isCookiesRequired = response.StatusCode == HttpStatusCode.Forbidden && response.Headers["X-Forms_Based_Auth_Required"] != null;
                    if (isCookiesRequired && invokeControl != null)
                    {
                        _cookies = ClaimClientContext.GetAuthenticatedCookies(_siteUrl, invokeControl, 800, 600);
                        if (_cookies != null)
                        {
                            AuthenticationMethod = Authentication.Office365;
                            return;
                        }
                    }
                    throw new ClientContextUnauthorizedException(ex.Message, isCookiesRequired, ex);
                }
            }
        }

        public ClientContextEx CreateClientContext()
        {
            ClientContextEx ctx = new ClientContextEx(_siteUrl, _cookies);
            ctx.Credentials = _credentials;
            return ctx;
        }
    }
}
