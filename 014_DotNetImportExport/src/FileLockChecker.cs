using System.Collections.Generic;
using System.IO;

namespace DotNetImportExport {
    public static class FileLockChecker {
        public static void CheckForLockFilesAndThrow(ICollection<string> filesList) {
            if (filesList.Count == 0) {
                return;
            }

            // Check all files for locks.
            foreach (string path in filesList) {
                FileInfo fileInfo = new FileInfo(path);
                CheckForLockFileAndThrow(fileInfo);
            }
        }

        public static void CheckForLockFilesAndThrow(string directoryPath) {
            if (!System.IO.Directory.Exists(directoryPath)) {
                return;
            }

            // Check all files for locks.
            foreach (string path in System.IO.Directory.EnumerateFiles(directoryPath, "*.*", System.IO.SearchOption.AllDirectories)) {
                CheckForLockFileAndThrow(path);
            }
        }

        public static void CheckForLockFileAndThrow(FileInfo fileInfo) {
            if (!fileInfo.Exists) {
                return;
            }

            // Try to open the file. If it's blocked, an exception will throw.
            using (FileStream stream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                // We can safely close this immediately, we're not planning to perform any actions.
                // This is only used for locking.
                stream.Close();
            }
        }
        public static void CheckForLockFileAndThrow(string filePath) {
            CheckForLockFileAndThrow(new FileInfo(filePath));
        }
    }
}
