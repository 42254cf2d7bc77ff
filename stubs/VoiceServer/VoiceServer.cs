// Stand-in for GetVoices' voice server (the voice manifest and the voice packages), which can't be had here.
// It serves the files of one folder over HTTP on 127.0.0.1; a missing file answers 404.
// Run: dotnet run --project stubs/VoiceServer -- <folder> <port>
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace VoiceServer
{
    public sealed class FolderServer : IDisposable
    {
        private readonly string _root;
        private readonly HttpListener _listener = new();

        public FolderServer(string folder, int port)
        {
            _root = Path.GetFullPath(folder);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        public static int Main(string[] args)
        {
            using var server = new FolderServer(args[0], int.Parse(args[1]));
            Console.WriteLine($"Serving {args[0]} on http://127.0.0.1:{args[1]}/ (Enter stops)");
            Console.ReadLine();
            return 0;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                string file = Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).TrimStart('/'));
                if (File.Exists(file))
                {
                    using var stream = File.OpenRead(file);
                    context.Response.ContentLength64 = stream.Length;
                    await stream.CopyToAsync(context.Response.OutputStream);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
