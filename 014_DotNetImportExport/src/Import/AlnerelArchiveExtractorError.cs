/*
 * Lists the outcome codes for archive extraction, including one for no error.
 */
namespace DotNetImportExport.Import;
/// <summary>
/// Errors thrown
/// </summary>
public enum AlnerelArchiveExtractorError
{
    /// <summary>
    /// Being first, this member is zero and so is the enum's default value.
    /// </summary>
    NoError,
    ArchiveDoesNotExist,
    ArchiveNotAValidArchive,
    ArchiveNotAlnerelArchive
}
