// Stand-in for the vendor's Picture Smart web service: dotnet run --project stubs/PictureSmartService -- <port> [minimum product version]
using System;
using System.Threading;

namespace PictureSmartService
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: PictureSmartService <port> [minimum product version]");
                return 2;
            }
            using (var server = new PictureSmartServer(port, args.Length > 1 ? args[1] : null))
            {
                server.Start();
                Console.WriteLine("Picture Smart service stand-in on " + server.BaseUrl + " (Ctrl+C stops it)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
