/*
 * Wraps the file-system watcher members used here: the Created and Changed events, path, filter
 * and the enable switch, plus a factory that makes watchers.
 */
namespace ImageRecognition;

using System.IO;

public interface IFileSystemWatcher
{
    event FileSystemEventHandler Created;

    event FileSystemEventHandler Changed;

    bool EnableRaisingEvents { get; set; }

    string Path { get; set; }

    string Filter { get; set; }

    void Dispose();
}

public interface IFileSystemWatcherFactory
{
    IFileSystemWatcher Make();
}
