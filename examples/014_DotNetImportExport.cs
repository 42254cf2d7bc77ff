using System;
using DotNetImportExport.Export;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- backupinfo &lt;archive.zip&gt;: the metadata result XML of a settings archive.</summary>
        private static int BackupInfo(string[] input)
        {
            Console.WriteLine(new ArchiveRequestParser().GetArchiveMetadata(input[0]));
            return 0;
        }
    }
}
