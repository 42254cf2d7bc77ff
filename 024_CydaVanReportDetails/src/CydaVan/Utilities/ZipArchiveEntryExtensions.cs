namespace CydaVan.Utilities;

using System;
using System.IO.Compression;

internal static class ZipArchiveEntryExtensions
{
    /// <summary>
    /// Whether the entry is the file of that name in the collector's folder (its path starts with the collector's identifier).
    /// </summary>
    public static bool IsEntryNamed(this ZipArchiveEntry entry, string identifier, string fileName) =>
        entry.FullName.StartsWith(identifier, StringComparison.OrdinalIgnoreCase) &&
        string.Equals(entry.Name, fileName, StringComparison.OrdinalIgnoreCase);
}
