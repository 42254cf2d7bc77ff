/*
 * Answers the watcher's disk questions with System.IO calls: whether a directory or file exists,
 * creating directories, and whether a file is in use. The in-use test tries to open the file for
 * reading with no sharing. FileSystemWatcherFactory returns a new FileSystemWatcherAdapter on each
 * Make call.
 */
using System.IO;
using ImageRecognition.Utilities;

namespace ImageRecognition
{
    /// <summary>The watcher's view of the disk.</summary>
    internal class FileSystem : IFileSystem
    {
        public bool IsDirectory(string path)
        {
            // IsDirectory and DirectoryExists both return Directory.Exists, which is false for a
            // path that names a file.
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>A file another program still writes cannot be opened for sole use.</summary>
        public bool IsFileLocked(string path)
        {
            try
            {
                // With FileShare.None, the open throws an IOException while any other handle is
                // open. FileNotFoundException derives from IOException, so a missing file also
                // returns true here.
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }

    internal class FileSystemWatcherFactory : IFileSystemWatcherFactory
    {
        public IFileSystemWatcher Make()
        {
            return new FileSystemWatcherAdapter();
        }
    }
}
