// Stand-in for the document portal's server: starts PortalServer on 127.0.0.1.
// Usage: dotnet run --project stubs/server [port] [catalogue folder]
using System;
using System.IO;
using System.Threading;

namespace Forensic.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "catalogue");
            var server = new PortalServer(folder);
            Console.WriteLine("Portal stand-in listening on " + server.Start(port));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
