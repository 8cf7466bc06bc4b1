/*
 * Extends the SharePoint client context so that sign-in cookies, when given, are put on every
 * client-object request through the ExecutingWebRequest event, and kept for AuthorDll to reuse
 * through Cookies. It also maps the server's major version to a SharePointGeneration. Clone builds
 * an independent context with the same settings and retries its first query. Disposing is raised
 * before the base context is torn down.
 */
namespace FenmeBex.WorkflowMigrator.Common.ClaimsAuth
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using Microsoft.SharePoint.Client;

    public class ClientContextEx : ClientContext, ICloneable
    {
        /// <summary>
        /// Set only when a non-empty collection is passed to the constructor; otherwise it stays
        /// null and Cookies returns null.
        /// </summary>
        protected CookieCollection _cookies { get; private set; }

        /// <summary>
        /// A lock object created per instance for callers that share this context across threads.
        /// </summary>
        public object SyncRoot { get; private set; }

        public ClientContextEx(Uri webFullUrl) :
            this(webFullUrl, null)
        {
        }

        public ClientContextEx(string webFullUrl) :
            this(new Uri(webFullUrl))
        {
        }

        public ClientContextEx(Uri webFullUrl, CookieCollection cookies)
            : base(webFullUrl)
        {
            SyncRoot = new object();
            // Two minutes in milliseconds, overriding the client library's default timeout.
            base.RequestTimeout = 120000;
            if (cookies != null && cookies.Count > 0)
            {
                _cookies = new CookieCollection();
                // Cookies are copied into a new collection, so later changes to the caller's
                // collection are not seen.
                _cookies.Add(cookies);

                this.ExecutingWebRequest += delegate(object sender, WebRequestEventArgs e)
                {
                    // A new container on each request ensures only the stored cookies are sent.
                    e.WebRequestExecutor.WebRequest.CookieContainer = new CookieContainer();
                    foreach (Cookie cookie in _cookies)
                        e.WebRequestExecutor.WebRequest.CookieContainer.Add(cookie);
                };
            }
        }

        public ClientContextEx(string webFullUrl, CookieCollection cookies) :
            this(new Uri(webFullUrl), cookies)
        {
        }

        public IEnumerable<Cookie> Cookies
        {
            get
            {
                if (_cookies == null)
                {
                    return null;
                }
                return _cookies.OfType<Cookie>();
            }
        }

        public SharePointGeneration Generation
        {
            get
            {
                // Major 14 maps to Sp2010 and 15 to Sp2013; any other major gives Unknown.
                switch (ServerVersion.Major)
                {
                    case 14: return SharePointGeneration.Sp2010;
                    case 15: return SharePointGeneration.Sp2013;
                    default: return SharePointGeneration.Unknown;
                }
            }
        }

        /// <summary>
        /// Copies URL, cookies, credentials, authentication mode, timeout and application name,
        /// then loads Web. A WebException is retried up to four attempts in total and the fourth
        /// failure is rethrown; other exceptions propagate at once.
        /// </summary>
        public object Clone()
        {
            ClientContextEx ctx = new ClientContextEx(Url, _cookies);
            ctx.Credentials = Credentials;
            ctx.AuthenticationMode = AuthenticationMode;
            ctx.RequestTimeout = RequestTimeout;
            ctx.ApplicationName = ApplicationName;
            
            ctx.Load(ctx.Web);
            for (int rty = 4; rty > 0; rty--)
            {
                try
                {
                    ctx.ExecuteQuery();
                    break;
                }
                catch (WebException)
                {
                    if (rty == 1)
                        throw;
                }
            }

            return ctx;
        }

        /// <summary>
        /// Subscribers are notified while the context is still usable, and only on explicit
        /// disposal, not from a finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnDisposing();
            }
            base.Dispose(disposing);
        }

        public event EventHandler<EventArgs> Disposing;

        private void OnDisposing()
        {
            if (Disposing != null)
            {
                Disposing(this, new EventArgs());
            }
        }
    }
}
