namespace DotNetImportExport.Export;

/// <summary>
/// Each group is determined by the relationship between the application,
/// whether the file is in another language, or whether it is one particular
/// well known file that should be outside any group.
/// </summary>
internal enum FileGroupType
{
    OnePerApplication,
    SingleInstanceFiles,
    SharedByApplications,
    Miscellaneous,
    LanguageAgnosticSettings,
    LanguageAgnosticMiscellaneous
}
