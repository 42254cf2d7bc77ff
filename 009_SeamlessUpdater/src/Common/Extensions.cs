/*
 * Helpers for service addresses, enum mapping and response bodies. URIs are reduced to one
 * trailing slash before escaped segments are joined to them. The two ItemType enums are cast by
 * numeric value, and HTTP content is read with a bounded wait.
 */
using System;
using System.Linq;
using System.Net.Http;

namespace SeamlessUpdater.Core
{
    internal static class Extensions
    {
        /// <summary>The address as a directory, ending in '/', so that relative paths are taken below it.</summary>
        public static Uri Format(this Uri uri) => new(uri.AbsoluteUri.TrimEnd('/') + "/");

        public static Uri Append(this Uri uri, params string[] segments) =>
            new(uri.AbsoluteUri.TrimEnd('/') + "/" + string.Join("/", segments.Select(Uri.EscapeDataString)));

        public static Common.Functions.ItemType Convert(this Fetcher.ItemType type) => (Common.Functions.ItemType)type;

        public static Fetcher.ItemType Convert(this Common.Functions.ItemType type) => (Fetcher.ItemType)type;

        public static string Convert(this HttpContent content, int timeout)
        {
            var read = content.ReadAsStringAsync();
            // The timeout is in milliseconds, and a read still pending when it runs out yields an
            // empty string.
            return read.Wait(timeout) ? read.Result : string.Empty;
        }
    }
}
