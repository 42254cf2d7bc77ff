namespace DotNetImportExport.Export;

/// <summary>
/// File entries consist of the path to the file, and the name of the file.
/// </summary>
internal struct FileEntry
{
    public string Path;
    public string FileName;
}
