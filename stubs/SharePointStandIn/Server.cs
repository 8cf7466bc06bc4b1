// Stand-in for a SharePoint 2010 server, for runs and tests where no SharePoint is at hand. It
// serves the webs kept under a data folder (one folder per web, named by its URL path, holding
// web.xml and the web's files) on http://127.0.0.1:<port>/ only, and answers the stand-in client
// library (client.svc/ProcessQuery, see stubs/Microsoft.SharePoint.Client/ClientRuntimeContext.cs),
// author.dll (get document, put document, create url-directories), and a sign-in form for
// claims-only webs. Every change is written to disk at once.
namespace SharePointStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public class Server : IDisposable
    {
        const string WebFile = "web.xml";
        readonly string _root;
        readonly HttpListener _listener = new HttpListener();
        readonly object _sync = new object();

        public Server(string dataFolder, int port)
        {
            _root = Path.GetFullPath(dataFolder);
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Handle(ctx); });
            }
        }

        /// <summary>A web: its server-relative URL, folder and XML document.</summary>
        class WebData
        {
            public string Url;
            public string Folder;
            public XDocument Doc;
            public bool Changed;
        }

        WebData LoadWeb(string url)
        {
            string folder = Path.Combine(_root, url.Trim('/').Replace('/', Path.DirectorySeparatorChar));
            if (!File.Exists(Path.Combine(folder, WebFile)))
                return null;
            return new WebData { Url = "/" + url.Trim('/'), Folder = folder, Doc = XDocument.Load(Path.Combine(folder, WebFile)) };
        }

        void Save(WebData web)
        {
            if (web.Changed)
                web.Doc.Save(Path.Combine(web.Folder, WebFile));
            web.Changed = false;
        }

        /// <summary>The deepest web whose path starts the given URL path.</summary>
        WebData FindWeb(string path, out string rest)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int n = parts.Length; n > 0; n--)
            {
                WebData web = LoadWeb(string.Join("/", parts, 0, n));
                if (web != null)
                {
                    rest = string.Join("/", parts, n, parts.Length - n);
                    return web;
                }
            }
            rest = null;
            return null;
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                // Requests wait on one lock and are answered one at a time, each with the web's
                // XML loaded afresh from disk; a SharePoint server answers them side by side.
                lock (_sync)
                    Route(ctx);
            }
            catch (Exception ex)
            {
                try
                {
                    Send(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        void Route(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            // The body is read before any refusal, so the connection stays usable for the retry.
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }

            if (path == "/_login")
            {
                SignIn(ctx, body);
                return;
            }

            string rest;
            WebData web = FindWeb(path, out rest);
            if (web == null)
            {
                Send(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("No web at " + path));
                return;
            }

            XElement user;
            if (!Authenticate(ctx, web, out user))
                return;

            // Only these two POST endpoints and a request for the web's root are answered; files
            // are not served at their own URLs, as SharePoint serves them, but get 404.
            if (req.HttpMethod == "POST" && rest.Equals("_vti_bin/client.svc/ProcessQuery", StringComparison.OrdinalIgnoreCase))
                ProcessQuery(ctx, web, user, body);
            else if (req.HttpMethod == "POST" && rest.Equals("_vti_bin/_vti_aut/author.dll", StringComparison.OrdinalIgnoreCase))
                AuthorDll(ctx, web, user, body);
            else if (rest.Length == 0)
                Send(ctx.Response, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><head><title>" + HttpUtility.HtmlEncode((string)web.Doc.Root.Attribute("Title")) + "</title></head><body></body></html>"));
            else
                Send(ctx.Response, 404, "text/plain", Encoding.UTF8.GetBytes("No file at " + path));
        }

        static void Send(HttpListenerResponse response, int status, string contentType, byte[] data)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        // ---- Sign-in ----

        /// <summary>
        /// A web with users holding passwords lets in a matching Basic user, or, for a claims-only
        /// web (ClaimsOnly="true"), only the FedAuth cookie its sign-in form gives (others get 403
        /// with X-Forms_Based_Auth_Required, a browser's GET the form). Without passwords the
        /// first user is the current user.
        /// </summary>
        bool Authenticate(HttpListenerContext ctx, WebData web, out XElement user)
        {
            user = FindUser(web, ctx.Request);
            if (user != null)
                return true;
            if ((bool?)web.Doc.Root.Attribute("ClaimsOnly") == true)
            {
                string login = BaseUrl + "_login?ReturnUrl=" + Uri.EscapeDataString(web.Url);
                if (ctx.Request.HttpMethod == "GET")
                {
                    // A browser is sent to the sign-in form; client requests get the refusal.
                    ctx.Response.Redirect(login);
                    ctx.Response.Close();
                    return false;
                }
                ctx.Response.AddHeader("X-Forms_Based_Auth_Required", login);
                Send(ctx.Response, 403, "text/plain", Encoding.UTF8.GetBytes("403 FORBIDDEN"));
                return false;
            }
            // Only Basic is offered here, never NTLM or Negotiate, which an IIS-hosted SharePoint
            // with Windows sign-in asks for.
            ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"" + ctx.Request.Url.Host + "\"");
            Send(ctx.Response, 401, "text/plain", Encoding.UTF8.GetBytes("401 UNAUTHORIZED"));
            return false;
        }

        static XElement FindUser(WebData web, HttpListenerRequest req)
        {
            var users = web.Doc.Root.Elements("Users").Elements("User").ToList();
            if (!users.Any(u => u.Attribute("Password") != null))
                return users.FirstOrDefault();

            string pair = null;
            if ((bool?)web.Doc.Root.Attribute("ClaimsOnly") == true)
            {
                Cookie cookie = req.Cookies["FedAuth"];
                if (cookie != null)
                    pair = Decode(cookie.Value);
            }
            else
            {
                string auth = req.Headers["Authorization"];
                if (auth != null && auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                    pair = Decode(auth.Substring(6).Trim());
            }
            return MatchUser(users, pair);
        }

        static string Decode(string base64)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static XElement MatchUser(IEnumerable<XElement> users, string pair)
        {
            if (pair == null || pair.IndexOf(':') < 0)
                return null;
            string name = pair.Substring(0, pair.IndexOf(':'));
            string password = pair.Substring(name.Length + 1);
            return users.FirstOrDefault(u => (string)u.Attribute("Password") == password &&
                (string.Equals((string)u.Attribute("LoginName"), name, StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(((string)u.Attribute("LoginName")).Split('\\', '|').Last(), name, StringComparison.OrdinalIgnoreCase)));
        }

        static bool CanWrite(XElement user)
        {
            // Rights is the only permission kept: any signed-in user without Rights="Read" may
            // write anywhere in the web, where SharePoint grants permissions per web, list and
            // item.
            return user != null && (string)user.Attribute("Rights") != "Read";
        }

        /// <summary>
        /// The claims sign-in page: a form for user name and password; a match sets the FedAuth
        /// cookie (base64 of "user:password") and goes back to ReturnUrl.
        /// </summary>
        void SignIn(HttpListenerContext ctx, byte[] body)
        {
            string returnUrl = ctx.Request.QueryString["ReturnUrl"] ?? "/";
            string message = "";
            if (ctx.Request.HttpMethod == "POST")
            {
                var values = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                string rest;
                WebData web = FindWeb(returnUrl, out rest);
                string pair = values["user"] + ":" + values["password"];
                XElement user = web == null ? null : MatchUser(web.Doc.Root.Elements("Users").Elements("User"), pair);
                if (user != null)
                {
                    string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(pair));
                    ctx.Response.AppendHeader("Set-Cookie", "FedAuth=" + token + "; path=/");
                    ctx.Response.Redirect(BaseUrl + returnUrl.TrimStart('/'));
                    ctx.Response.Close();
                    return;
                }
                message = "<p>The user name or password is incorrect.</p>";
            }
            string page = "<html><head><title>Sign In</title></head><body>" + message +
                "<form method=\"post\" action=\"/_login?ReturnUrl=" + HttpUtility.HtmlAttributeEncode(Uri.EscapeDataString(returnUrl)) + "\">" +
                "User name: <input name=\"user\"/> Password: <input name=\"password\" type=\"password\"/> <input type=\"submit\" value=\"Sign In\"/></form></body></html>";
            Send(ctx.Response, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(page));
        }

        // ---- Files ----

        /// <summary>A site-relative file path inside the web's folder; ".." is refused.</summary>
        static string FilePath(WebData web, string siteRelative)
        {
            string[] parts = siteRelative.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == ".." || p == "."))
                throw new InvalidOperationException("Invalid URL: " + siteRelative);
            return Path.Combine(new[] { web.Folder }.Concat(parts).ToArray());
        }

        /// <summary>True for the web's own XML and for anything inside a child web's folder.</summary>
        static bool IsWebFile(WebData web, string siteRelative)
        {
            string path = FilePath(web, siteRelative);
            if (File.Exists(Path.Combine(path, WebFile)) || string.Equals(path, Path.Combine(web.Folder, WebFile)))
                return true;
            for (string dir = Path.GetDirectoryName(path); dir.Length > web.Folder.Length; dir = Path.GetDirectoryName(dir))
                if (File.Exists(Path.Combine(dir, WebFile)))
                    return true;
            return false;
        }

        // ---- author.dll ----

        /// <summary>
        /// The FrontPage RPC forms that AuthorDll sends: a form line, for put document followed by
        /// one LF and the file's bytes. The answer is an HTML status block, then the document.
        /// </summary>
        void AuthorDll(HttpListenerContext ctx, WebData web, XElement user, byte[] body)
        {
            int lf = Array.IndexOf(body, (byte)10);
            string form = Encoding.UTF8.GetString(body, 0, lf < 0 ? body.Length : lf);
            string method = Value(form, "method=", '&');
            string name = method.Split(':')[0];
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n<p>method=" + method + "\n");
            byte[] document = new byte[0];
            try
            {
                if (name == "get document")
                {
                    string url = HttpUtility.UrlDecode(Value(form, "document_name=", '&'));
                    string file = FilePath(web, url);
                    if (!File.Exists(file) || IsWebFile(web, url))
                        throw new FileNotFoundException("There is no file with URL '" + url + "' in this Web.");
                    document = File.ReadAllBytes(file);
                    html.Append("<p>message=successfully retrieved document '" + url + "' from '" + url + "'\n");
                    html.Append("<p>document=\n<ul>\n<li>document_name=" + url + "\n<li>meta_info=\n<ul>\n");
                    // Only vti_filesize is sent as meta-information, where FrontPage RPC's get
                    // document lists the document's other properties as well, such as
                    // vti_timelastmodified.
                    html.Append("<li>vti_filesize\n<li>IR|" + document.Length + "\n</ul>\n</ul>\n");
                }
                else if (name == "put document")
                {
                    if (!CanWrite(user))
                        throw new UnauthorizedAccessException("Access denied.");
                    string url = HttpUtility.UrlDecode(Value(form, "document_name=", ';'));
                    string file = FilePath(web, url);
                    if (IsWebFile(web, url))
                        throw new UnauthorizedAccessException("Cannot write '" + url + "'.");
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    // No put_option is read from the form, so an existing file is always
                    // overwritten, where FrontPage RPC's put document refuses unless the option
                    // asks to overwrite.
                    using (FileStream fs = File.Create(file))
                        fs.Write(body, lf + 1, body.Length - lf - 1);
                    RecordFile(web, url, user, Value(form, "meta_info=[", ']'));
                    Save(web);
                    html.Append("<p>message=successfully put document '" + url + "' as '" + url + "'\n");
                    html.Append("<p>document=\n<ul>\n<li>document_name=" + url + "\n</ul>\n");
                }
                else if (name == "create url-directories")
                {
                    if (!CanWrite(user))
                        throw new UnauthorizedAccessException("Access denied.");
                    string url = HttpUtility.UrlDecode(Value(form, "url=", ';'));
                    Directory.CreateDirectory(FilePath(web, url));
                }
                else
                    throw new NotSupportedException("The method '" + method + "' is not supported.");
            }
            catch (Exception ex)
            {
                html.Append("<p>status=\n<ul>\n<li>status=" + (ex is UnauthorizedAccessException ? "589829" : "589826") + "\n<li>osstatus=0\n<li>msg=" + ex.Message + "\n<li>osmsg=\n</ul>\n");
                document = new byte[0];
            }
            html.Append("</body>\n</html>");
            byte[] head = Encoding.UTF8.GetBytes(html.ToString());
            Send(ctx.Response, 200, "application/octet-stream", head.Concat(document).ToArray());
        }

        static string Value(string form, string key, char end)
        {
            int i = form.IndexOf(key, StringComparison.Ordinal);
            if (i < 0)
                return "";
            i += key.Length;
            int j = form.IndexOf(end, i);
            return j < 0 ? form.Substring(i) : form.Substring(i, j - i);
        }

        // ---- client.svc ----

        class OperationException : Exception
        {
            public OperationException(string type, string message) : base(message)
            {
                Type = type;
            }

            public string Type;
        }

        void ProcessQuery(HttpListenerContext ctx, WebData web, XElement user, byte[] body)
        {
            // The request is the stub client's own XML, one element per operation, and the answer
            // is XML too; SharePoint's client.svc takes an Actions and ObjectPaths request and
            // answers in JSON.
            XElement request = XElement.Parse(Encoding.UTF8.GetString(body));
            XElement response = new XElement("Response", new XAttribute("ServerVersion", (string)web.Doc.Root.Attribute("ServerVersion")));
            var webs = new Dictionary<string, WebData>(StringComparer.OrdinalIgnoreCase) { { web.Url, web } };
            var users = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase) { { web.Url, user } };
            try
            {
                foreach (XElement op in request.Elements())
                {
                    XElement result = new XElement("Result", new XAttribute("N", (string)op.Attribute("N")));
                    try
                    {
                        string url = (string)op.Attribute("Web") ?? web.Url;
                        WebData target;
                        if (!webs.TryGetValue(url, out target))
                        {
                            target = LoadWeb(url);
                            if (target == null)
                                throw new OperationException("ServerException", "There is no Web named \"" + url + "\".");
                            webs[url] = target;
                            users[url] = FindUser(target, ctx.Request);
                        }
                        if (users[url] == null)
                            throw new OperationException("ServerUnauthorizedAccessException", "Access denied. You do not have permission to perform this action or access this resource.");
                        Run(op, target, users[url], result);
                        response.Add(result);
                    }
                    catch (Exception ex)
                    {
                        OperationException oe = ex as OperationException;
                        response.Add(new XElement("Error", new XAttribute("N", (string)op.Attribute("N")),
                            new XAttribute("Type", oe != null ? oe.Type : "ServerException"), new XAttribute("Message", ex.Message)));
                        break;
                    }
                }
            }
            finally
            {
                foreach (WebData w in webs.Values)
                    Save(w);
            }
            Send(ctx.Response, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting)));
        }

        static readonly string[] Changes = { "Add", "Delete", "WriteFile", "DeleteFile" };

        void Run(XElement op, WebData web, XElement user, XElement result)
        {
            string name = op.Name.LocalName;
            string path = (string)op.Attribute("Path");
            if (Changes.Contains(name))
            {
                if (!CanWrite(user))
                    throw new OperationException("ServerUnauthorizedAccessException", "Access denied. You do not have permission to perform this action or access this resource.");
                if (name.EndsWith("File") == false)
                    web.Changed = true;
            }

            switch (name)
            {
                case "Query":
                    int depth = (int?)op.Attribute("Depth") ?? 0;
                    for (WebData w = web; w != null; w = (bool?)op.Attribute("Inherit") == true ? Parent(w) : null)
                        foreach (XElement e in w.Doc.XPathSelectElements(path))
                            result.Add(Copy(e, depth, w));
                    break;
                case "Add":
                    XElement parent = Single(web, path);
                    string autoId = (string)op.Attribute("AutoId");
                    foreach (XElement e in op.Elements().ToList())
                    {
                        XElement added = new XElement(e);
                        if (autoId != null)
                            added.SetAttributeValue(autoId, 1 + parent.Elements(e.Name).Select(x => (int?)x.Attribute(autoId) ?? 0).DefaultIfEmpty(0).Max());
                        parent.Add(added);
                        result.Add(Copy(added, -1, web));
                    }
                    break;
                case "Delete":
                    foreach (XElement e in Many(web, path))
                    {
                        // A deleted list takes its folder (documents, attachments) with it.
                        string root = e.Name == "List" ? (string)e.Attribute("RootFolder") : null;
                        if (!string.IsNullOrEmpty(root) && Directory.Exists(FilePath(web, root)) && !IsWebFile(web, root))
                        {
                            Directory.Delete(FilePath(web, root), true);
                            web.Doc.Root.Elements("Files").Elements("File").Where(f => IsUnder((string)f.Attribute("Url"), root.Trim('/'))).Remove();
                        }
                        e.Remove();
                    }
                    break;
                case "Webs":
                    foreach (string dir in ChildWebs(web.Folder))
                    {
                        WebData child = LoadWeb(dir.Substring(_root.Length).Replace(Path.DirectorySeparatorChar, '/'));
                        result.Add(Copy(child.Doc.Root, 0, child));
                    }
                    break;
                case "Site":
                    WebData top = web;
                    while (Parent(top) != null)
                        top = Parent(top);
                    // The site is the topmost web found above this one on disk, so a separate site
                    // collection kept in a folder below another web, as under SharePoint's managed
                    // paths, is taken for part of that web's site.
                    result.Add(new XElement("Site", new XAttribute("Url", BaseUrl.TrimEnd('/') + top.Url), new XAttribute("ServerRelativeUrl", top.Url)));
                    break;
                case "CurrentUser":
                    result.Add(Copy(user, 0, web));
                    break;
                case "FormatDateTime":
                    result.Value = DateTime.Parse((string)op.Attribute("Value"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                    break;
                case "Files":
                    string folder = FilePath(web, (string)op.Attribute("Folder"));
                    if (!Directory.Exists(folder) || IsWebFile(web, (string)op.Attribute("Folder")))
                        throw new OperationException("ServerException", "File Not Found.");
                    foreach (string d in Directory.GetDirectories(folder).Where(d => !File.Exists(Path.Combine(d, WebFile))).OrderBy(d => d))
                        result.Add(new XElement("Folder", new XAttribute("Name", Path.GetFileName(d)), new XAttribute("ServerRelativeUrl", ServerUrl(web, d))));
                    foreach (string f in Directory.GetFiles(folder).Where(f => f != Path.Combine(web.Folder, WebFile)).OrderBy(f => f))
                        result.Add(FileElement(web, f));
                    break;
                case "WriteFile":
                    string write = FilePath(web, path);
                    if (IsWebFile(web, path))
                        throw new OperationException("ServerUnauthorizedAccessException", "Access denied.");
                    Directory.CreateDirectory(Path.GetDirectoryName(write));
                    File.WriteAllBytes(write, Convert.FromBase64String(op.Value));
                    RecordFile(web, path, user, null);
                    result.Add(FileElement(web, write));
                    break;
                case "DeleteFile":
                    string del = FilePath(web, path);
                    if (IsWebFile(web, path) || del == web.Folder)
                        throw new OperationException("ServerUnauthorizedAccessException", "Access denied.");
                    string url = SiteUrl(web, del);
                    web.Doc.Root.Elements("Files").Elements("File").Where(f => IsUnder((string)f.Attribute("Url"), url)).Remove();
                    web.Changed = true;
                    if (File.Exists(del))
                        File.Delete(del);
                    else if (Directory.Exists(del))
                        Directory.Delete(del, true);
                    else
                        throw new OperationException("ServerException", "File Not Found.");
                    break;
                default:
                    throw new OperationException("ServerException", "Unknown operation " + name);
            }
        }

        static XElement Single(WebData web, string path)
        {
            var found = Many(web, path);
            if (found.Count != 1)
                throw new OperationException("ServerException", "Expected one element at " + path + ", found " + found.Count + ".");
            return found[0];
        }

        static List<XElement> Many(WebData web, string path)
        {
            var found = web.Doc.XPathSelectElements(path).ToList();
            if (found.Count == 0)
                throw new OperationException("ServerException", "Item does not exist. It may have been deleted by another user. (" + path + ")");
            return found;
        }

        /// <summary>
        /// A copy to send: children to the given depth (-1 all), no passwords; a web root gets its
        /// URLs, a list its ItemCount.
        /// </summary>
        XElement Copy(XElement e, int depth, WebData web)
        {
            XElement c = new XElement(e.Name, e.Attributes().Where(a => a.Name != "Password"));
            if (depth != 0)
                c.Add(e.Nodes().Select(n => n is XElement ? (XNode)Copy((XElement)n, depth - 1, web) : n is XText ? new XText(((XText)n).Value) : null));
            if (e == web.Doc.Root)
            {
                c.SetAttributeValue("ServerRelativeUrl", web.Url);
                c.SetAttributeValue("Url", BaseUrl.TrimEnd('/') + web.Url);
            }
            if (e.Name == "List")
                c.SetAttributeValue("ItemCount", e.Elements("Items").Elements().Count());
            return c;
        }

        WebData Parent(WebData web)
        {
            string url = web.Url;
            while (url.LastIndexOf('/') > 0)
            {
                url = url.Substring(0, url.LastIndexOf('/'));
                WebData parent = LoadWeb(url);
                if (parent != null)
                    return parent;
            }
            return null;
        }

        /// <summary>The nearest webs below a folder.</summary>
        static IEnumerable<string> ChildWebs(string folder)
        {
            foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                if (File.Exists(Path.Combine(dir, WebFile)))
                    yield return dir;
                else
                    foreach (string d in ChildWebs(dir))
                        yield return d;
            }
        }

        static string ServerUrl(WebData web, string path)
        {
            return web.Url + path.Substring(web.Folder.Length).Replace(Path.DirectorySeparatorChar, '/');
        }

        static string SiteUrl(WebData web, string path)
        {
            return path.Substring(web.Folder.Length).Replace(Path.DirectorySeparatorChar, '/').Trim('/');
        }

        static bool IsUnder(string url, string folder)
        {
            return string.Equals(url, folder, StringComparison.OrdinalIgnoreCase) || url.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
        }

        static string Iso(DateTime utc)
        {
            return utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A file as listed: name, URLs, length, and the Author, ModifiedBy, Created and
        /// TimeLastModified the web keeps for it under Files (the disk's time where it keeps none).
        /// </summary>
        static XElement FileElement(WebData web, string file)
        {
            FileInfo fi = new FileInfo(file);
            XElement e = new XElement("File", new XAttribute("Name", fi.Name), new XAttribute("ServerRelativeUrl", ServerUrl(web, file)),
                new XAttribute("Length", fi.Length), new XAttribute("TimeLastModified", Iso(fi.LastWriteTimeUtc)));
            XElement record = FileRecord(web, SiteUrl(web, file));
            if (record != null)
                foreach (XAttribute a in record.Attributes().Where(a => a.Name != "Url"))
                    e.SetAttributeValue(a.Name, a.Value);
            return e;
        }

        static XElement FileRecord(WebData web, string url)
        {
            return web.Doc.Root.Elements("Files").Elements("File").FirstOrDefault(f => string.Equals((string)f.Attribute("Url"), url, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Keeps who wrote a file and when: from author.dll's meta_info (vti_author, vti_modifiedby,
        /// vti_timelastmodified, e.g. "vti_modifiedby;SR|CONTOSO\\user", backslash escapes undone) where it has them, else the
        /// signed-in user and now.
        /// </summary>
        static void RecordFile(WebData web, string url, XElement user, string metaInfo)
        {
            url = url.Replace('\\', '/').Trim('/');
            XElement files = web.Doc.Root.Element("Files");
            if (files == null)
                web.Doc.Root.Add(files = new XElement("Files"));
            XElement record = FileRecord(web, url);
            string login = user == null ? null : (string)user.Attribute("LoginName");
            string now = Iso(DateTime.UtcNow);
            if (record == null)
                files.Add(record = new XElement("File", new XAttribute("Url", url), new XAttribute("Author", login ?? ""), new XAttribute("Created", now)));
            record.SetAttributeValue("ModifiedBy", login ?? "");
            record.SetAttributeValue("TimeLastModified", now);
            foreach (Match m in Regex.Matches(metaInfo ?? "",
                @"(?:vti_)?(author|modifiedby|timelastmodified)[^|;]*(?:;[A-Z]{2})?\|(?:[A-Z]{2}\|)?([^;\]]*)", RegexOptions.IgnoreCase))
            {
                string key = m.Groups[1].Value.ToLowerInvariant();
                string value = Regex.Replace(m.Groups[2].Value, @"\\(.)", "$1");
                DateTime time;
                if (key == "author")
                    record.SetAttributeValue("Author", value);
                else if (key == "modifiedby")
                    record.SetAttributeValue("ModifiedBy", value);
                else if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
                    record.SetAttributeValue("TimeLastModified", Iso(time));
            }
            web.Changed = true;
        }
    }
}
