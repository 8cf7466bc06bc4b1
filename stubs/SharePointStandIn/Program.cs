// Stand-in for a SharePoint 2010 server (see Server.cs): mono SharePointStandIn.exe <data folder> <port>
namespace SharePointStandIn
{
    using System;
    using System.Threading;

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: SharePointStandIn.exe <data folder> <port>");
                return 2;
            }
            // Serves the loopback address only, unlike a real SharePoint server.
            Server server = new Server(args[0], int.Parse(args[1]));
            server.Start();
            Console.WriteLine("SharePoint stand-in serving " + args[0] + " on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
