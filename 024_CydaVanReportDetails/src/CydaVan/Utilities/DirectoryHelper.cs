namespace CydaVan.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CydaVan.ReportDetails;
using SyraRex;

/// <summary>
/// File and folder work of the data collectors: copying, ordering, hashing and checking the collected files.
/// </summary>
internal static class DirectoryHelper
{
    public enum FileType
    {
        Error,
        Executable,
        NotExecutable
    }

    /// <summary>
    /// Every file under the directory with the hash of its content when collected.
    /// </summary>
    public static IEnumerable<Tuple<byte[], string>> GetFilesCollected(string directory)
    {
        if (!Directory.Exists(directory))
            return new List<Tuple<byte[], string>>();

        return Directory.EnumerateFiles(directory, "*", SearchOption.AllDirectories)
            .Select(path => new Tuple<byte[], string>(GetHashFromFile(path), path))
            .ToList();
    }

    /// <summary>
    /// The path below a special folder; the relative path is written with Windows separators.
    /// </summary>
    public static string AttachSpecialFolderPath(Environment.SpecialFolder folder, string relativePath) =>
        Path.Combine(Environment.GetFolderPath(folder), relativePath.Replace('\\', Path.DirectorySeparatorChar));

    /// <summary>
    /// SHA-256 of the file's content, or null when the file cannot be read.
    /// </summary>
    public static byte[] GetHashFromFile(this string path)
    {
        try
        {
            using var stream = File.OpenRead(path);
            return SHA256.HashData(stream);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Logging.FSLogWarning(Logger.General, "Unable to hash {0}.\nError Message: {1}", path, e.Message);
            return null;
        }
    }

    /// <summary>
    /// Whether the file still has the content it had when collected.
    /// </summary>
    public static bool IsSameFileHash(Tuple<byte[], string> file)
    {
        var current = GetHashFromFile(file.Item2);
        return file.Item1 != null && current != null && current.AsSpan().SequenceEqual(file.Item1);
    }

    /// <summary>
    /// Copies a directory tree, leaving out the entries the predicate ignores.
    /// </summary>
    public static void CopyDirectory(string source, string destination, Predicate<FileSystemInfo> ignore = null)
    {
        Directory.CreateDirectory(destination);
        foreach (var entry in new DirectoryInfo(source).EnumerateFileSystemInfos())
        {
            if (ignore != null && ignore(entry))
                continue;

            var target = Path.Combine(destination, entry.Name);
            if (entry is DirectoryInfo directory)
                CopyDirectory(directory.FullName, target, ignore);
            else
                CopyFile((FileInfo)entry, target);
        }
    }

    /// <summary>
    /// Copies the files of a directory (not its subdirectories) that match the pattern, leaving out the ignored ones.
    /// </summary>
    public static void CopyFiles(string source, string destination, string pattern, Predicate<FileSystemInfo> ignore = null)
    {
        if (!Directory.Exists(source))
            return;

        Directory.CreateDirectory(destination);
        foreach (var file in new DirectoryInfo(source).EnumerateFiles(pattern))
        {
            if (ignore != null && ignore(file))
                continue;

            CopyFile(file, Path.Combine(destination, file.Name));
        }
    }

    /// <summary>
    /// The files of a directory, newest first.
    /// </summary>
    public static FileInfo[] OrderFilesByCreationTime(string directory) =>
        new DirectoryInfo(directory).GetFiles().OrderByDescending(file => file.CreationTimeUtc).ToArray();

    /// <summary>
    /// The subdirectories of a directory, newest first.
    /// </summary>
    public static IEnumerable<DirectoryInfo> OrderDirectoriesByCreationTime(string directory) =>
        new DirectoryInfo(directory).GetDirectories().OrderByDescending(dir => dir.CreationTimeUtc);

    /// <summary>
    /// Whether the file is a PE image (MZ header pointing at a "PE\0\0" signature).
    /// </summary>
    public static FileType IsExecutableImage(string path)
    {
        try
        {
            using var reader = new BinaryReader(File.OpenRead(path));
            var stream = reader.BaseStream;
            if (stream.Length < 0x40 || reader.ReadUInt16() != 0x5A4D)
                return FileType.NotExecutable;

            stream.Position = 0x3C;
            var peOffset = reader.ReadInt32();
            if (peOffset < 0 || peOffset > stream.Length - 4)
                return FileType.NotExecutable;

            stream.Position = peOffset;
            return reader.ReadUInt32() == 0x00004550 ? FileType.Executable : FileType.NotExecutable;
        }
        catch (Exception e)
        {
            Logging.FSLogWarning(Logger.General, "Unable to read {0}.\nError Message: {1}", path, e.Message);
            return FileType.Error;
        }
    }

    /// <summary>
    /// Removes the empty folders that collectors left under the report root.
    /// </summary>
    public static void Cleanup(string root)
    {
        try
        {
            foreach (var directory in Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories)
                         .OrderByDescending(path => path.Length))
            {
                if (!Directory.EnumerateFileSystemEntries(directory).Any())
                    Directory.Delete(directory);
            }
        }
        catch (Exception e)
        {
            Logging.FSLogWarning(Logger.General, "Unable to clean up {0}.\nError Message: {1}", root, e.Message);
        }
    }

    private static void CopyFile(FileInfo file, string target)
    {
        try
        {
            file.CopyTo(target, true);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Logging.FSLogWarning(Logger.General, "Unable to copy {0}.\nError Message: {1}", file.FullName, e.Message);
        }
    }
}
