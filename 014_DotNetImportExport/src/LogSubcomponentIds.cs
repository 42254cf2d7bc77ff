namespace DotNetImportExport
{
    /// <summary>The keyword bits of ImportExport's log subcomponents (bit 0 is the component's own).</summary>
    enum LogSubcomponentIds
    {
        General = 1
    }
}
