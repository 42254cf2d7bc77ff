namespace DotNetImportExport.Export;

/// <summary>
/// When exporting files for a container, we need to ignore certain things.
/// </summary>
internal struct ItemToIgnore
{
    public ItemToIgnoreType IgnoreType;
    public string Name;
    public string Path;
}
