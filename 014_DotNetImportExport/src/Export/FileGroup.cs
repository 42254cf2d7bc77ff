/*
 * Groups FileEntry items under a name, a FileGroupType and a language. The constructor starts with
 * an empty list, and AddFiles appends entries in order without checking for duplicates.
 */
using System.Collections.Generic;

namespace DotNetImportExport.Export
{
    // Represents a Logical Grouping of files
    class FileGroup
    {
        public List<FileEntry> Files;

        public FileGroupType GroupType { get; }

        public string Name { get; }
        
        public string Language { get; }

        public FileGroup(string name, FileGroupType groupType, string language)
        {
            Name        = name;
            GroupType   = groupType;
            Language    = language;
            Files       = new List<FileEntry>();
        }

        public void AddFiles(FileEntry newFile)
        {
            Files.Add(newFile);
        }
    }
}
