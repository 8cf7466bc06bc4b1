/*
 * Talks to a SharePoint server's author.dll endpoint to download a file, upload a file with its
 * metadata, or create a folder. Each public method builds a form-encoded command string naming the
 * method, the target web and the URL-encoded path. CreateRequest opens the POST, attaches
 * credentials and cookies from the ClientContextEx, and writes the whole body at once. GetResponse
 * then reads the HTML status header that starts the reply and throws if it reports an error. It
 * hands back the rest of the same response stream, which for a download is the file content.
 */
namespace FenmeBex.WorkflowMigrator.Common
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Principal;
    using System.Text;
    using System.Threading;
    using System.Web;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
    using Microsoft.SharePoint.Client;
    using Microsoft.SharePoint.Client.Utilities;

    /// <summary>
    /// These class are responsible for transfering files to/from a server using the author.dll protocol.
    /// </summary>
    public static class AuthorDll
    {
        /// <summary>
        /// Version sent only by CreateUrlDirectory; the document methods build theirs from the
        /// context's ServerVersion.
        /// </summary>
        public static readonly string DefaultServerVersion = "14.0.0.4762";
        /// <summary>
        /// Five minutes in milliseconds (300000), used as the author.dll request timeout.
        /// </summary>
        public static readonly int RequestTimeout = 5 * 60 * 1000;

        /// <summary>
        /// The caller owns the returned stream and must dispose it, since it keeps the HTTP
        /// response open until then.
        /// </summary>
        public static Stream GetDocument(ClientContextEx clientContext, string fileServerRelativeUrl)
        {
            string targetWeb = clientContext.Web.ServerRelativeUrl;
            fileServerRelativeUrl = Helpers.ConvertToSiteRelativeUrl(clientContext, fileServerRelativeUrl);

            StringBuilder data = new StringBuilder();
            // The version goes out as Major.0.0.Build; a server version 14.0.7015.1000 gives "get
            // document:14.0.0.7015".
            data.AppendFormat("method=get document:{0}.0.0.{1}", clientContext.ServerVersion.Major, clientContext.ServerVersion.Build);
            data.Append("&service_name=" + targetWeb);
            data.Append("&document_name=");
            // The leading slash is dropped and the path URL-encoded, with any '/' still present
            // written as %2F, so the whole path travels as one form value.
            string url = HttpUtility.UrlEncode(fileServerRelativeUrl.TrimStart(new char[] { '/' }));
            url = url.Replace("/", "%2F");
            data.Append(url);
            data.Append("&old_theme_html=false&force=false&get_option=none&timeout=0");

            HttpWebRequest newRequest = null;
            using (MemoryStream content = new MemoryStream(Encoding.UTF8.GetBytes(data.ToString())))
            {
                // The body is sent inside CreateRequest, so disposing the MemoryStream right after
                // is fine.
                newRequest = CreateRequest(clientContext, content);
            }

            return GetResponse(newRequest);
        }

        /// <summary>
        /// The body is the command line, a single newline byte, then the raw file bytes; the server
        /// overwrites any existing file and leaves it checked in.
        /// </summary>
        public static void PutDocument(ClientContextEx clientContext, string targetFileServerRelativeUrl, Stream content, MetaInfoDictionary metaInfo = null)
        {
            string targetWeb = clientContext.Web.ServerRelativeUrl;
            targetFileServerRelativeUrl = Helpers.ConvertToSiteRelativeUrl(clientContext, targetFileServerRelativeUrl);

            StringBuilder data = new StringBuilder();
            data.AppendFormat("method=put document:{0}.0.0.{1}", clientContext.ServerVersion.Major, clientContext.ServerVersion.Build);
            data.Append("&service_name=" + targetWeb);
            data.Append("&document=[document_name=");
            string url = HttpUtility.UrlEncode(targetFileServerRelativeUrl.TrimStart(new char[] { '/' }));
            url = url.Replace("/", "%2F");
            data.Append(url);
            // Defaults are added into the caller's dictionary when keys are missing, so a passed
            // MetaInfoDictionary comes back changed.
            data.AppendFormat(";meta_info=[{0}]", GetMetaInfo(clientContext, metaInfo));
            data.Append("]");
            data.Append("&put_option=overwrite&comment=&keep_checked_out=false");

            ClientResult<string> xxc = Utility.FormatDateTime(clientContext, clientContext.Web, DateTime.Now, DateTimeFormat.ISO8601);

            HttpWebRequest newRequest = null;
            using (MemoryStream computedContent = new MemoryStream())
            {
                byte[] dataBuf = Encoding.UTF8.GetBytes(data.ToString());
                computedContent.Write(dataBuf, 0, dataBuf.Length);
                // Byte 10 is the newline that separates the form-encoded command from the file
                // content.
                computedContent.WriteByte(10);
                StreamExtension.CopyTo(content, computedContent);
                // Rewound because CreateRequest reads from the current position and uses Length as
                // the content length.
                computedContent.Position = 0;

                newRequest = CreateRequest(clientContext, computedContent);
            }

            // Only success matters here, so the reply stream is disposed at once, which also
            // closes the response.
            GetResponse(newRequest).Dispose();
        }

        /// <summary>
        /// Missing ModifiedBy and Author default to the current user's login and TimeLastModified
        /// to local now. Entries are joined as ";key|value" in dictionary order and the leading ';'
        /// is trimmed, so two entries give "A|x;B|y". An empty result can't happen, because the
        /// three defaults are always present.
        /// </summary>
        private static string GetMetaInfo(ClientContextEx clientContext, MetaInfoDictionary metaInfo)
        {
            if (null == metaInfo)
            {
                metaInfo = new MetaInfoDictionary();
            }

            StringBuilder strMetaInfo = new StringBuilder();
            if (false == metaInfo.ContainsKey(MetaInfoProperty.ModifiedBy))
            {
                metaInfo.Add(MetaInfoProperty.ModifiedBy, MetaInfoProperty.FromString(clientContext.Web.CurrentUser.LoginName));
            }
            if (false == metaInfo.ContainsKey(MetaInfoProperty.Author))
            {
                metaInfo.Add(MetaInfoProperty.Author, MetaInfoProperty.FromString(clientContext.Web.CurrentUser.LoginName));
            }
            if (false == metaInfo.ContainsKey(MetaInfoProperty.TimeLastModified))
            {
                metaInfo.Add(MetaInfoProperty.TimeLastModified, MetaInfoProperty.FromDateTime(DateTime.Now));
            }
            foreach (var entry in metaInfo)
            {
                strMetaInfo.AppendFormat(";{0}|{1}", entry.Key, entry.Value);
            }

            return strMetaInfo.ToString().TrimStart(new char[] { ';' });
        }

        /// <summary>
        /// Unlike the document methods, the path is not passed through ConvertToSiteRelativeUrl and
        /// is expected to be site-relative already.
        /// </summary>
        public static void CreateUrlDirectory(ClientContextEx clientContext, string targetFolderSiteRelativeUrl)
        {
            string targetWeb = clientContext.Web.ServerRelativeUrl;

            StringBuilder data = new StringBuilder();
            data.AppendFormat("method=create url-directories:{0}", DefaultServerVersion);
            data.Append("&service_name=" + targetWeb);
            data.Append("&urldirs=[[url=");
            string url = HttpUtility.UrlEncode(targetFolderSiteRelativeUrl.TrimStart(new char[] { '/' }));
            url = url.Replace("/", "%2F");
            data.Append(url);
            data.Append(";meta_info=[]]]");

            HttpWebRequest newRequest = null;
            using (MemoryStream content = new MemoryStream())
            {
                byte[] dataBuf = Encoding.UTF8.GetBytes(data.ToString());
                content.Write(dataBuf, 0, dataBuf.Length);
                content.Position = 0;

                newRequest = CreateRequest(clientContext, content);
            }

            GetResponse(newRequest).Dispose();
        }

        /// <summary>
        /// The body is written here, before returning, so the content stream must be seekable and
        /// positioned at its start. A null content sends no body.
        /// </summary>
        private static HttpWebRequest CreateRequest(ClientContextEx clientContext, Stream content)
        {
            // The trailing slash is trimmed so the endpoint path never gets a double slash.
            HttpWebRequest cUploadRequest = (HttpWebRequest)WebRequest.Create(clientContext.Url.TrimEnd(new char[] { '/' }) + "/_vti_bin/_vti_aut/author.dll");

            cUploadRequest.Proxy = WebRequest.GetSystemWebProxy();

            cUploadRequest.Method = "POST";
            cUploadRequest.Headers.Add("X-Vermeer-Content-Type: application/x-www-form-urlencoded");
            cUploadRequest.Headers.Add("Accept-Language: en-us, en;q=0.1");
            cUploadRequest.Headers.Add("Accept-encoding: gzip, deflate");
            cUploadRequest.ImpersonationLevel = TokenImpersonationLevel.Impersonation;
            cUploadRequest.ContentType = @"application/x-www-form-urlencoded";
            cUploadRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            cUploadRequest.AllowAutoRedirect = true;
            cUploadRequest.Timeout = AuthorDll.RequestTimeout;
            cUploadRequest.KeepAlive = true;

            if (clientContext.Credentials != null)
            {
                // Explicit context credentials win; without them the current Windows identity is
                // used.
                cUploadRequest.Credentials = clientContext.Credentials;
            }
            else
            {
                cUploadRequest.UseDefaultCredentials = true;
            }

            if (clientContext.Cookies != null)
            {
                // A fresh container per request carries the claims cookies kept by the context, so
                // cookie-based sign-ins reach author.dll too.
                cUploadRequest.CookieContainer = new CookieContainer();
                foreach (Cookie cookie in clientContext.Cookies)
                {
                    cUploadRequest.CookieContainer.Add(cookie);
                }
            }

            if (null != content)
            {
                cUploadRequest.ContentLength = content.Length;
                using (Stream reqStream = cUploadRequest.GetRequestStream())
                {
                    long copiedBytes = StreamExtension.CopyTo(content, reqStream);
                }
            }

            return cUploadRequest;
        }

        /// <summary>
        /// Reads characters until the buffer ends with "&lt;/html&gt;", the status header that
        /// precedes any file bytes. A "&lt;li&gt;msg=" line seen before a success message is
        /// treated as a server error, and its text after those 8 characters becomes the exception
        /// message. A stream that ends before "&lt;/html&gt;" raises EndOfStreamException from
        /// ReadChar. Every exception closes the response before it propagates.
        /// </summary>
        private static Stream GetResponse(HttpWebRequest request)
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            try
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new WebException(string.Format(@"Error sending request, code {0}.", response.StatusCode));
                }
                // Get the stream associated with the response.
                Stream receiveStream = response.GetResponseStream();
                Encoding encodingStream = Encoding.UTF8;
                try
                {
                    // CharacterSet may be empty or unknown; the lookup then throws and UTF-8 is
                    // kept.
                    encodingStream = Encoding.GetEncoding(response.CharacterSet);
                }
                catch { }

                try
                {
                    StringBuilder outBuffer = new StringBuilder();
                    // The reader wraps the live response stream, so the returned stream resumes
                    // right after the consumed header.
                    using (NoCloseBinaryReader streamReader = new NoCloseBinaryReader(receiveStream, encodingStream))
                    {
                        while (false == outBuffer.ToString().EndsWith(@"</html>"))
                        {
                            outBuffer.Append(streamReader.ReadChar());
                        }

                        using (StringReader sr = new StringReader(outBuffer.ToString()))
                        {
                            string lineData;
                            bool bSuccess = false;
                            while ((lineData = sr.ReadLine()) != null)
                            {
                                if (lineData.StartsWith(@"<p>message=successfully retrieved document", StringComparison.CurrentCultureIgnoreCase) ||
                                    lineData.StartsWith(@"<p>message=successfully put document", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    bSuccess = true;
                                }
                                else if (lineData.StartsWith(@"<li>msg=", StringComparison.CurrentCultureIgnoreCase) && !bSuccess)
                                {
                                    throw new Exception(lineData.Substring(8));
                                }
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    throw;
                }
                // The wrapper keeps the response alive, and the true flag presumably ties its
                // closing to the stream's disposal.
                return new ResponseReadStream(receiveStream, response, true);
            }
            catch (Exception)
            {
                response.Close();
                throw;
            }
        }
    }
}
