// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client.dll), which no
// registry serves here. It talks to stubs/SharePointStandIn in a protocol of its own: ExecuteQuery
// POSTs the queued operations to {web}/_vti_bin/client.svc/ProcessQuery as
//   <Request><Query N="0" Path="/Web/Lists/List" Depth="1"/>...</Request>
// and gets <Response ServerVersion="..."><Result N="0">elements</Result>...</Response> back, or an
// <Error N="" Type="" Message=""/> that stops the batch. The server keeps each web as one XML
// document (root <Web>) and the web's files in its folder. Operations (attribute Web="/sites/x"
// runs one on another web than the context's):
//   Query Path [Depth (child levels, -1 all)] [Inherit="true" (also the parent webs)] - copies
//   Add Path [AutoId="ID"] + new child elements - appends under the one element at Path
//   Delete Path
//   Webs (child webs), Site, CurrentUser, FormatDateTime Value
//   Files Folder, WriteFile Path (base64 text), DeleteFile Path (site-relative)
// The web XML is laid out as stubs/SharePointStandIn/SampleSites/sites/source/web.xml shows
// (Users, Fields, ContentTypes, Lists/List with Fields, ContentTypes, Items, WorkflowAssociations;
// Files keeps each file's Author, ModifiedBy, Created, TimeLastModified). Answers add a web
// root's ServerRelativeUrl and Url and a List's ItemCount.
// Adding a member: in a file of your own (csproj group "Members the engine calls"), add to the
// partial class a property that reads the loaded element (GetString/GetBool/GetInt/GetGuid/
// GetDate("AttributeName")), a navigation property returning Child<T>(Path + "/Sub/Element")
// (a collection type derives from ClientObjectCollection<T>), or a method that queues an
// operation: Context.Queue(Operation("Add", new XAttribute("Path", Path + "/Items"), element),
// result => ...); Operation adds the object's web, ExecuteQuery sends the batch.
namespace Microsoft.SharePoint.Client
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq.Expressions;
    using System.Net;
    using System.Text;
    using System.Xml.Linq;

    public enum ClientAuthenticationMode
    {
        Default
    }

    public partial class WebRequestExecutor
    {
        internal WebRequestExecutor(HttpWebRequest request)
        {
            WebRequest = request;
        }

        public HttpWebRequest WebRequest { get; private set; }
    }

    public partial class WebRequestEventArgs : EventArgs
    {
        internal WebRequestEventArgs(WebRequestExecutor executor)
        {
            WebRequestExecutor = executor;
        }

        public WebRequestExecutor WebRequestExecutor { get; private set; }
    }

    public partial class ClientResult<T>
    {
        public T Value { get; internal set; }
    }

    public partial class ClientRuntimeContext : IDisposable
    {
        readonly List<KeyValuePair<XElement, Action<XElement>>> _pending = new List<KeyValuePair<XElement, Action<XElement>>>();

        public ClientRuntimeContext(string webFullUrl)
        {
            Url = webFullUrl;
            RequestTimeout = 180000;
        }

        public string Url { get; private set; }
        public ICredentials Credentials { get; set; }
        public ClientAuthenticationMode AuthenticationMode { get; set; }
        public int RequestTimeout { get; set; }
        public string ApplicationName { get; set; }
        public Version ServerVersion { get; private set; }

        public event EventHandler<WebRequestEventArgs> ExecutingWebRequest;

        /// <summary>
        /// Queues an operation; onResult gets its Result element (the loaded or added elements).
        /// </summary>
        internal void Queue(XElement operation, Action<XElement> onResult)
        {
            _pending.Add(new KeyValuePair<XElement, Action<XElement>>(operation, onResult));
        }

        /// <summary>
        /// Queues the object's load; all attributes are always loaded.
        /// </summary>
        public void Load<T>(T clientObject, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
        {
            Queue(clientObject.CreateLoadOperation(), clientObject.SetLoaded);
        }

        public IEnumerable<T> LoadQuery<T>(ClientObjectCollection<T> clientObjects) where T : ClientObject, new()
        {
            Load(clientObjects);
            return clientObjects;
        }

        public void ExecuteQuery()
        {
            var batch = _pending.ToArray();
            _pending.Clear();

            XElement request = new XElement("Request");
            for (int i = 0; i < batch.Length; i++)
            {
                batch[i].Key.SetAttributeValue("N", i);
                request.Add(batch[i].Key);
            }

            HttpWebRequest web = (HttpWebRequest)System.Net.WebRequest.Create(Url.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery");
            web.Method = "POST";
            web.ContentType = "text/xml; charset=utf-8";
            web.Timeout = RequestTimeout;
            web.UserAgent = ApplicationName;
            if (Credentials != null)
            {
                web.Credentials = Credentials;
                NetworkCredential nc = Credentials.GetCredential(web.RequestUri, "Basic");
                if (nc != null && !string.IsNullOrEmpty(nc.UserName))
                {
                    string user = string.IsNullOrEmpty(nc.Domain) ? nc.UserName : nc.Domain + "\\" + nc.UserName;
                    web.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + nc.Password));
                }
            }
            if (ExecutingWebRequest != null)
                ExecutingWebRequest(this, new WebRequestEventArgs(new WebRequestExecutor(web)));

            byte[] body = Encoding.UTF8.GetBytes(request.ToString(SaveOptions.DisableFormatting));
            web.ContentLength = body.Length;
            using (Stream s = web.GetRequestStream())
                s.Write(body, 0, body.Length);

            XElement response;
            using (WebResponse answer = web.GetResponse())
            using (Stream s = answer.GetResponseStream())
                response = XElement.Load(s);

            ServerVersion = new Version((string)response.Attribute("ServerVersion"));
            foreach (XElement e in response.Elements())
            {
                int n = (int)e.Attribute("N");
                if (e.Name == "Error")
                {
                    string message = (string)e.Attribute("Message");
                    if ((string)e.Attribute("Type") == "ServerUnauthorizedAccessException")
                        throw new ServerUnauthorizedAccessException(message);
                    throw new ServerException(message);
                }
                if (batch[n].Value != null)
                    batch[n].Value(e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                _pending.Clear();
        }
    }

    public partial class ClientContext : ClientRuntimeContext
    {
        Web _web;
        Site _site;

        public ClientContext(string webFullUrl) : base(webFullUrl)
        {
        }

        public ClientContext(Uri webFullUrl) : this(webFullUrl.AbsoluteUri)
        {
        }

        public Web Web
        {
            get { return _web ?? (_web = ClientObject.Create<Web>(this, null, "/Web")); }
        }

        public Site Site
        {
            get { return _site ?? (_site = ClientObject.Create<Site>(this, null, null)); }
        }
    }
}
