/*
 * Puts path-based checks on files and directories, plus directory creation, behind one interface.
 */
namespace ImageRecognition;


public interface IFileSystem
{
    bool IsDirectory(string path);
    void CreateDirectory(string path);
    bool DirectoryExists(string path);
    bool FileExists(string path);
    bool IsFileLocked(string path);
}
