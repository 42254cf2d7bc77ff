using System.IO;

namespace ImageRecognition.Utilities
{
    /// <summary>System.IO.FileSystemWatcher seen through IFileSystemWatcher (its members already match).</summary>
    internal class FileSystemWatcherAdapter : FileSystemWatcher, IFileSystemWatcher
    {
    }
}
