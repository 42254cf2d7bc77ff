namespace DotNetImportExport.Export;

/// <summary>
/// Items to ignore can be of two types; Folder and File.
/// </summary>
internal enum ItemToIgnoreType
{
    File,
    Folder
}
