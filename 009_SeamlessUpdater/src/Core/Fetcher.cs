/*
 * Fetches file contents and listings from a remote endpoint by sending Functions requests as JSON
 * bodies over HTTP GET. Initialize must succeed before any other call; it creates the HttpClient
 * and fixes the URI, the wait timeout and the segment size that every later call uses. The
 * Download overloads split each file into segments, request each one, decode the base64 replies
 * and append them to a memory stream; the list overload then writes each file into a local
 * directory. Enumerate and Exists each send a single request. All requests go through Send, and
 * failures are logged and returned as false, null or an empty list instead of being thrown.
 */
using SyraRex;
using SeamlessUpdater.Common;
using static SeamlessUpdater.Common.Functions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace SeamlessUpdater.Core
{
    internal class Fetcher : IDisposable
    {
        /// <summary>
        /// Initialize accepts segment sizes from 1 KiB to 6 MiB, bounds included.
        /// </summary>
        private static readonly int SegmentSizeMinimum = 1024;

        private static readonly int SegmentSizeMaximum = 6 * 1024 * 1024;

        internal static readonly string RootPath = string.Empty;

        /// <summary>
        /// Buffer size for the local files created by the list overload of Download.
        /// </summary>
        private readonly int WriteBufferSize = 4096;

        private HttpClient Client { get; set; } = null;

        /// <summary>
        /// Milliseconds handed to every Task.Wait; when Wait returns false because the task is
        /// still running, the caller logs a timeout and fails. A value of -1 waits without limit.
        /// </summary>
        private int Timeout { get; set; } = 0;

        private long SegmentSize { get; set; } = 0;

        public Uri Uri { get; private set; } = null;

        /// <summary>
        /// Refuses a second call while a client exists, and checks the segment size before creating
        /// anything, so a failed call leaves the fields unchanged. After Dispose the fetcher can be
        /// initialized again.
        /// </summary>
        public bool Initialize(Uri uri, int timeout, long segmentSize)
        {
            if (Client != null)
            {
                Logging.FSLogError(Logger.Base, "Already initialized");
                return false;
            }

            if (segmentSize < SegmentSizeMinimum || segmentSize > SegmentSizeMaximum)
            {
                Logging.FSLogError(Logger.Base, $"Segment size out of range {segmentSize}");
                return false;
            }

            Client = new HttpClient();
            Uri = uri;
            Timeout = timeout;
            SegmentSize = segmentSize;

            return true;
        }

        /// <summary>
        /// Appends the file's bytes to data at its current position, then rewinds data so the
        /// caller can read from the start. A size of zero or less sends no request and returns
        /// true. On failure data may already hold some segments.
        /// </summary>
        public bool Download(string file, long size, MemoryStream data)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(file))
                {
                    Logging.FSLogError(Logger.Base, "Invalid argument");
                    return false;
                }

                if (Uri == null)
                {
                    Logging.FSLogError(Logger.Base, "Not initialized");
                    return false;
                }

                // Each pass requests the smaller of the remaining bytes and SegmentSize. With size
                // 10 MiB and a 4 MiB segment size, the requests are (0, 4 MiB), (4 MiB, 4 MiB) and
                // (8 MiB, 2 MiB).
                for (var s = 0L; s < size; s += SegmentSize)
                {
                    // The reply stream is disposed at the end of each pass, so only one segment
                    // reply is held at a time.
                    using var result = Send(Uri, new DownloadSegment(file, s, Math.Min(size - s, SegmentSize)));

                    if (result == null || result.Length < 1)
                    {
                        Logging.FSLogError(Logger.Base, $"Send(DownloadSegment({file}, {s}, {Math.Min(size - s, SegmentSize)})) failed");
                        return false;
                    }

                    var content = JsonSerializer.Deserialize<DownloadSegmentResult>(result);

                    if (content == null)
                    {
                        Logging.FSLogError(Logger.Base, $"Deserialize(DownloadSegmentResult) failed");
                        return false;
                    }

                    // Invalid or null base64 throws here, and the catch below turns that into
                    // false.
                    var body = Convert.FromBase64String(content.Base64);

                    if(!data.WriteAsync(body, 0, body.Length).Wait(Timeout))
                    {
                        Logging.FSLogError(Logger.Base, "WriteAsync time out");
                        return false;
                    }
                }

                data.Seek(0, SeekOrigin.Begin);

                return true;
            }
            catch(Exception exception)
            {
                Logging.FSLogError(Logger.Base, $"Exception\n{exception}");
                return false;
            }
        }

        /// <summary>
        /// Checks the whole list, the target directory and initialization before sending anything.
        /// A null list throws inside the try and so yields false. Each file is buffered fully in
        /// memory and then written. If a later file fails, the files already written stay on disk.
        /// </summary>
        public bool Download(List<Tuple<string, long>> files, string path)
        {
            try
            {
                if (files.Count < 1)
                {
                    Logging.FSLogError(Logger.Base, "Invalid argument");
                    return false;
                }

                foreach (var file in files)
                    if (string.IsNullOrWhiteSpace(file.Item1))
                    {
                        Logging.FSLogError(Logger.Base, "Invalid argument");
                        return false;
                    }

                if (!Directory.Exists(path))
                {
                    Logging.FSLogError(Logger.Base, "Invalid argument");
                    return false;
                }

                if (Uri == null)
                {
                    Logging.FSLogError(Logger.Base, "Not initialized");
                    return false;
                }

                foreach (var file in files)
                {
                    // A new buffer for each file keeps one file's bytes out of the next.
                    using var data = new MemoryStream();

                    var item = file.Item1;

                    var size = file.Item2;

                    for(var s = 0L; s < size; s += SegmentSize)
                    {
                        using var result = Send(Uri, new DownloadSegment(item, s, Math.Min(size - s, SegmentSize)));

                        if (result == null || result.Length < 1)
                        {
                            Logging.FSLogError(Logger.Base, $"Send(DownloadSegment({item}, {s}, {Math.Min(size - s, SegmentSize)})) failed");
                            return false;
                        }

                        var content = JsonSerializer.Deserialize<DownloadSegmentResult>(result);

                        if (content == null)
                        {
                            Logging.FSLogError(Logger.Base, $"Deserialize(DownloadSegmentResult) failed");
                            return false;
                        }

                        var body = Convert.FromBase64String(content.Base64);

                        if (!data.WriteAsync(body, 0, body.Length).Wait(Timeout))
                        {
                            Logging.FSLogError(Logger.Base, "WriteAsync time out");
                            return false;
                        }
                    }

                    // Rewinds the buffer, because the copy below starts at the current position.
                    data.Seek(0, SeekOrigin.Begin);

                    // Only the file-name part of the item is used, so "a/b/c.bin" is written as
                    // c.bin directly inside path. File.Create truncates any existing file with
                    // that name.
                    using var stream = File.Create(Path.Combine(path, Path.GetFileName(item)), WriteBufferSize, FileOptions.Asynchronous);

                    if(!data.CopyToAsync(stream).Wait(Timeout))
                    {
                        Logging.FSLogError(Logger.Base, "CopyToAsync time out");
                        return false;
                    }
                }

                return true;
            }
            catch(Exception exception)
            {
                Logging.FSLogError(Logger.Base, $"Exception\n{exception}");
                return false;
            }
        }

        /// <summary>
        /// Sends EnumerateSize, not Enumerate, so that every entry arrives with its size. The local
        /// ItemType is passed through Convert() because the request takes the Functions.ItemType.
        /// Every failure returns an empty list, which looks the same to the caller as an empty
        /// listing.
        /// </summary>
        public IEnumerable<Item> Enumerate(string path, ItemType type = ItemType.Directory)
        {
            try
            {
                if (Uri == null)
                {
                    Logging.FSLogError(Logger.Base, "Not initialized");
                    return new List<Item>();
                }

                using var result = Send(Uri, new EnumerateSize(path, type.Convert()));

                if (result == null || result.Length < 1)
                {
                    Logging.FSLogError(Logger.Base, $"Send(EnumerateSize({path}, {type})) failed");
                    return new List<Item>();
                }

                var content = JsonSerializer.Deserialize<EnumerateSizeResult>(result);

                if (content == null)
                {
                    Logging.FSLogError(Logger.Base, "Deserialize(EnumerateResult) failed");
                    return new List<Item>();
                }

                var items = new List<Item>();

                // Each reply entry is copied into the local Item type, converting its Type back
                // the other way.
                foreach (var item in content.Items)
                    items.Add(new Item(item.Name, item.Type.Convert(), item.Hash, item.Size));

                return items;
            }
            catch(Exception exception)
            {
                Logging.FSLogError(Logger.Base, $"Exception\n{exception}");
                return new List<Item>();
            }
        }

        public List<string> GetDirectories(Uri uri)
        {
            var result = new List<string>();

            var path = Uri.UnescapeDataString(Uri.MakeRelativeUri(uri).ToString() ?? string.Empty);

            foreach(var item in Enumerate(path, ItemType.Directory))
                result.Add(item.Name);

            return result;
        }

        /// <summary>
        /// Returns false both when the item is absent and when the check fails, so false alone does
        /// not tell the two apart.
        /// </summary>
        public bool Exists(string path, ItemType type)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    Logging.FSLogError(Logger.Base, "Invalid argument");
                    return false;
                }

                if (Uri == null)
                {
                    Logging.FSLogError(Logger.Base, "Not initialized");
                    return false;
                }

                // The type is fully qualified because, inside this class, the bare name Exists
                // refers to this method.
                using var result = Send(Uri, new SeamlessUpdater.Common.Functions.Exists(path, type.Convert()));

                if (result == null || result.Length < 1)
                {
                    Logging.FSLogError(Logger.Base, $"Send(Exists({path})) failed");
                    return false;
                }

                var content = JsonSerializer.Deserialize<ExistsResult>(result);

                if (content == null)
                {
                    Logging.FSLogError(Logger.Base, "Deserialize(ExistsResult) failed");
                    return false;
                }

                return content.Exists;
            }
            catch(Exception exception)
            {
                Logging.FSLogError(Logger.Base, $"Exception\n{exception}");
                return false;
            }
        }

        /// <summary>
        /// Safe to call more than once because of the null-conditional call. The reset lets
        /// Initialize succeed again.
        /// </summary>
        public void Dispose()
        {
            Client?.Dispose();
            Client = null;
            Uri = null;
            Timeout = 0;
            SegmentSize = 0;
        }

        /// <summary>
        /// Posts content as a JSON body on a GET to uri and accepts only 200 or 206 responses. The
        /// body is read into bytes, staged in temp and then copied into a fresh stream. That stream
        /// is rewound and returned, and the caller must dispose it. Any failure returns null.
        /// </summary>
        private MemoryStream Send(Uri uri, object content)
        {
            try
            {
                if (Client == null)
                {
                    Logging.FSLogError(Logger.Base, "Not initialized");
                    return null;
                }

                var serialized = JsonSerializer.Serialize(content);

                using var temp = new MemoryStream();

                {
                    // The inner block ends the using scope of the request message before the
                    // response bytes are copied out.
                    using var message = new HttpRequestMessage();

                    message.Method = HttpMethod.Get;

                    message.RequestUri = uri;

                    message.Content = new StringContent(serialized, Encoding.UTF8, "application/json");

                    var send = Client.SendAsync(message);

                    if (!send.Wait(Timeout))
                    {
                        Logging.FSLogError(Logger.Base, "SendAsync time out");
                        return null;
                    }

                    if (send.Result.StatusCode != HttpStatusCode.OK && send.Result.StatusCode != HttpStatusCode.PartialContent)
                    {
                        Logging.FSLogError(Logger.Base, $"SendAsync returned {send.Result.StatusCode} {send.Result.Content.Convert(Timeout)}");
                        return null;
                    }

                    var read = send.Result.Content.ReadAsByteArrayAsync();

                    if (!read.Wait(Timeout))
                    {
                        Logging.FSLogError(Logger.Base, "ReadAsByteArrayAsync time out");
                        return null;
                    }

                    if (!temp.WriteAsync(read.Result, 0, read.Result.Length).Wait(Timeout))
                    {
                        Logging.FSLogError(Logger.Base, "WriteAsync time out");
                        return null;
                    }
                }

                // Ownership of data passes to the caller on success; it is disposed here only when
                // the copy times out.
                var data = new MemoryStream();

                temp.Seek(0, SeekOrigin.Begin);

                if (!temp.CopyToAsync(data).Wait(Timeout))
                {
                    Logging.FSLogError(Logger.Base, "CopyToAsync time out");
                    data.Dispose();
                    return null;
                }

                data.Seek(0, SeekOrigin.Begin);

                return data;
            }
            catch(Exception exception)
            {
                Logging.FSLogError(Logger.Base, $"Exception\n{exception}");
                return null;
            }
        }

        /// <summary>
        /// Describes one listed entry together with its byte size, built from an
        /// EnumerateSizeResult item.
        /// </summary>
        internal class Item(string name, ItemType type, string hash, long size)
        {
            public string Name { get; } = name;

            public ItemType Type { get; } = type;

            public string Hash { get; } = hash;

            public long Size { get; } = size;
        }

        /// <summary>
        /// Mirrors Functions.ItemType with the same flag values; Convert() is used to move between
        /// the two.
        /// </summary>
        [Flags]
        public enum ItemType
        {
            Directory = 1 << 0,

            File = 1 << 1
        }
    }
}
