/*
 * Defines the request and result shapes that Fetcher serializes to JSON and sends to the remote
 * service, plus the shared naming constants. Every request type derives from Function, whose Name
 * joins Prefix with a fixed suffix, so a serialized request carries both its function name and its
 * arguments. Each request has a matching result type for the reply, such as base64 bytes, an item
 * listing or an existence flag. GetFunction reverses the naming by stripping Prefix.
 */
using System;
using System.Collections.Generic;

using String = System.String;

namespace SeamlessUpdater.Common
{
    internal class Functions
    {
        public static readonly string Prefix = "SeamlessUpdater-";

        public static readonly string Bucket = (Prefix + "Storage").ToLower(); // AWS S3 Bucket Names are lowercase only

        public static readonly string Delimiter = "/";

        /// <summary>
        /// Name is computed once at construction; Download, for example, gets
        /// "SeamlessUpdater-Download", which GetFunction maps back to "Download".
        /// </summary>
        public class Function(string name)
        {
            public string Name { get; } = Prefix + name;
        }

        public class Download(string file) : Function("Download")
        {
            public string File { get; } = file;
        }

        public class DownloadResult(string base64)
        {
            public string Base64 { get; } = base64;
        }

        /// <summary>
        /// Describes one byte range of a file, starting at Offset and Size bytes long; Fetcher
        /// never asks for more than its segment size in one request.
        /// </summary>
        public class DownloadSegment(string file, long offset, long size) : Function("DownloadSegment")
        {
            public string File { get; } = file;

            public long Offset { get; } = offset;

            public long Size { get; } = size;
        }

        public class DownloadSegmentResult(string base64)
        {
            public string Base64 { get; } = base64;
        }

        public class Enumerate(string path, ItemType type) : Function("Enumerate")
        {
            public string Path { get; } = path;

            public ItemType Type { get; } = type;
        }

        public class EnumerateResult(List<EnumerateResult.Item> items)
        {
            public List<Item> Items { get; } = items;

            public class Item(string name, ItemType type, string hash)
            {
                public string Name { get; } = name;

                public ItemType Type { get; } = type;

                public string Hash { get; } = hash;
            }
        }

        public class EnumerateSize(String path, ItemType type) : Function("EnumerateSize")
        {
            public String Path { get; } = path;

            public ItemType Type { get; } = type;
        }

        public class EnumerateSizeResult(List<EnumerateSizeResult.Item> items)
        {
            public List<Item> Items { get; } = items;

            public class Item(String name, ItemType type, String hash, Int64 size)
            {
                public String Name { get; } = name;

                public ItemType Type { get; } = type;

                public String Hash { get; } = hash;

                public Int64 Size { get; } = size;
            }
        }

        public class Exists(string path, ItemType type) : Function("Exists")
        {
            public string Path { get; } = path;

            public ItemType Type { get; } = type;
        }

        public class ExistsResult(bool exists)
        {
            public bool Exists { get; } = exists;
        }

        /// <summary>
        /// The flag values 1 and 2 can be combined, giving 3 for both kinds.
        /// </summary>
        [Flags]
        public enum ItemType
        {
            Directory = 1 << 0,

            File = 1 << 1
        }

        /// <summary>
        /// Returns the text after Prefix, or null when name is shorter than Prefix or starts
        /// differently. The comparison is case-sensitive: "SeamlessUpdater-Exists" gives "Exists",
        /// "seamlessupdater-Exists" gives null, and Prefix alone gives an empty string.
        /// </summary>
        public static string GetFunction(string name)
        {
            if(name.Length < Prefix.Length || String.Compare(name[..Prefix.Length], Prefix, StringComparison.InvariantCulture) != 0)
                return null;
            else
                return name[Prefix.Length..];
        }
    }
}
