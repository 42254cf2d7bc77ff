// Stand-in for the remote SeamlessUpdater file service, which can't be had here. It serves one folder on 127.0.0.1
// through the JSON function calls that SeamlessUpdater's Fetcher sends in the body of a GET to the service address:
// SeamlessUpdater-EnumerateSize {Path, Type}, SeamlessUpdater-DownloadSegment {File, Offset, Size},
// SeamlessUpdater-Exists {Path, Type}. Sizes, MD5 hashes and segments are computed from the files it serves.
// Run: dotnet run --project stubs/SeamlessUpdaterFileService -- <folder> <port>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SeamlessUpdaterFileService
{
    public sealed class FileService : IDisposable
    {
        private const int Directory = 1, File = 2;
        private readonly string _root;
        private readonly HttpListener _listener = new();

        public FileService(string folder, int port)
        {
            _root = Path.GetFullPath(folder);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        public static int Main(string[] args)
        {
            using var service = new FileService(args[0], int.Parse(args[1]));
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

                try
                {
                    using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                    string answer = Answer(JsonDocument.Parse(await reader.ReadToEndAsync()).RootElement);
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(body);
                }
                catch (Exception exception)
                {
                    context.Response.StatusCode = exception is FileNotFoundException or DirectoryNotFoundException ? 404 : 400;
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(exception.Message));
                }
                context.Response.Close();
            }
        }

        private string Answer(JsonElement call)
        {
            switch (call.GetProperty("Name").GetString())
            {
                case "SeamlessUpdater-EnumerateSize":
                    {
                        string directory = Local(call.GetProperty("Path").GetString());
                        int type = call.GetProperty("Type").GetInt32();
                        var items = new DirectoryInfo(directory).EnumerateFileSystemInfos()
                            .Where(info => (type & (info is DirectoryInfo ? Directory : File)) != 0)
                            .OrderBy(info => info.Name, StringComparer.Ordinal)
                            .Select(info => info is FileInfo file
                                ? new { Name = file.Name, Type = File, Hash = Convert.ToHexString(MD5.HashData(System.IO.File.ReadAllBytes(file.FullName))), Size = file.Length }
                                : new { Name = info.Name, Type = Directory, Hash = string.Empty, Size = 0L });
                        return JsonSerializer.Serialize(new { Items = items });
                    }
                case "SeamlessUpdater-DownloadSegment":
                    {
                        using var stream = System.IO.File.OpenRead(Local(call.GetProperty("File").GetString()));
                        stream.Seek(call.GetProperty("Offset").GetInt64(), SeekOrigin.Begin);
                        byte[] segment = new byte[Math.Min(call.GetProperty("Size").GetInt64(), stream.Length - stream.Position)];
                        stream.ReadExactly(segment);
                        return JsonSerializer.Serialize(new { Base64 = Convert.ToBase64String(segment) });
                    }
                case "SeamlessUpdater-Exists":
                    {
                        string path = Local(call.GetProperty("Path").GetString());
                        int type = call.GetProperty("Type").GetInt32();
                        bool exists = ((type & Directory) != 0 && System.IO.Directory.Exists(path)) || ((type & File) != 0 && System.IO.File.Exists(path));
                        return JsonSerializer.Serialize(new { Exists = exists });
                    }
                default:
                    throw new InvalidOperationException("Unknown function");
            }
        }

        private string Local(string? path) => Path.Combine(_root, (path ?? string.Empty).TrimStart('/'));

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
