namespace FenmeBex.WorkflowMigrator.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using SharePointStandIn;

    /// <summary>
    /// The SharePoint stand-in on a copy of its sample sites, on a free loopback port:
    /// Url("sites/source") is the source site's URL. Dispose stops it and drops the copy.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        readonly Server _server;

        public StandIn()
        {
            Folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleSites"), Folder);
            for (int attempt = 0; ; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                try
                {
                    _server = new Server(Folder, port);
                    _server.Start();
                    break;
                }
                catch (Exception)
                {
                    if (attempt == 5)
                        throw;
                }
            }
        }

        /// <summary>The copy of the sample sites the stand-in serves and writes to.</summary>
        public string Folder { get; private set; }

        /// <summary>http://127.0.0.1:port/</summary>
        public string BaseUrl { get { return _server.BaseUrl; } }

        public string Url(string webPath)
        {
            return BaseUrl + webPath.Trim('/');
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            _server.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
