/*
 * Stages file copies and applies them together. CopyFileWithOverwrite only queues pairs. Commit
 * replaces each target while keeping a renamed backup of it, and undoes every step in reverse if
 * any copy throws. When no commit succeeded, Dispose removes the directories that EnsureDirectory
 * created, and the deadline set at creation bounds when Commit may start.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SeamlessUpdater.Core
{
    /// <summary>
    /// Copies files as one unit: the copies take effect on <see cref="Commit"/>, all of them or none, and a transaction
    /// disposed without a commit leaves the files as they were (directories it created are removed again).
    /// </summary>
    internal sealed class Transaction : IDisposable
    {
        /// <summary>
        /// Fixed at creation in UTC: Create(5000) followed by a Commit six seconds later returns
        /// false without touching any file.
        /// </summary>
        private readonly DateTime _deadline;
        private readonly List<(string From, string To)> _copies = new();
        /// <summary>
        /// Holds only directories this transaction made itself, in creation order, so Dispose never
        /// deletes one that already existed.
        /// </summary>
        private readonly List<string> _createdDirectories = new();
        private bool _committed;

        private Transaction(uint timeoutMs)
        {
            _deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        }

        public static Transaction? Create(uint timeoutMs) => new(timeoutMs);

        public bool EnsureDirectory(string directory)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                    _createdDirectories.Add(directory);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool CopyFileWithOverwrite(string from, string to)
        {
            // Only the source's existence is checked now; the copy itself happens in Commit, so a
            // source removed in between makes Commit fail and roll back.
            if (_committed || !File.Exists(from))
                return false;
            _copies.Add((from, to));
            return true;
        }

        public bool Commit()
        {
            if (_committed || DateTime.UtcNow > _deadline)
                return false;

            var done = new List<(string To, string? Backup)>();
            try
            {
                foreach (var (from, to) in _copies)
                {
                    string? backup = null;
                    if (File.Exists(to))
                    {
                        backup = to + "." + Guid.NewGuid().ToString("N") + ".bak";
                        File.Move(to, backup);
                    }
                    // Recorded before the copy so that a copy that throws still gets its target
                    // deleted and its backup restored.
                    done.Add((to, backup));
                    File.Copy(from, to, true);
                }
            }
            catch (Exception)
            {
                // Reverse order matters when two queued copies share a target: the later backup
                // holds the earlier copy's result and the earlier backup holds the original, so
                // undoing last-first leaves the original in place.
                for (int i = done.Count - 1; i >= 0; i--)
                {
                    File.Delete(done[i].To);
                    if (done[i].Backup != null)
                        File.Move(done[i].Backup!, done[i].To);
                }
                return false;
            }

            // Backups are deleted only after every copy succeeded, so until then each replaced
            // target can still be restored.
            foreach (var (_, backup) in done)
                if (backup != null)
                    File.Delete(backup);
            _committed = true;
            return true;
        }

        public void Dispose()
        {
            if (_committed)
                return;
            for (int i = _createdDirectories.Count - 1; i >= 0; i--)
            {
                try { Directory.Delete(_createdDirectories[i], true); } catch (Exception) { }
            }
        }
    }
}
