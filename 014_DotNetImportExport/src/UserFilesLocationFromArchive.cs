/*
 * Reads user-file location data out of a backup archive, doing all its work in the constructor.
 * The archive is extracted into a new temporary folder, and BackupMetaData.txt is loaded as XML
 * for the product name and the supported languages. The folder layout then decides the schema and
 * the $userroot, $sharedroot and $voiceassistantroot map handed to UserFilesLocations. Failures in
 * these steps are caught, logged, kept in LastException and reported in Results. The temporary
 * folder, once created, is deleted at the end either way. As a side effect, the static
 * Constants.archiveType is set, which SettingsReconciler reads.
 */
using DotNetImportExport.Export;
using DotNetImportExport.Import;
using SyraRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static DotNetImportExport.Export.UserFilesLocations;
namespace DotNetImportExport
{
    public class UserFilesLocationFromArchive
    {
        /// <summary>
        /// Set before extraction starts, so the constructor's finally block also removes a partly
        /// extracted folder.
        /// </summary>
        private string? _tempExtractedFolder;
        private string? _productName;
        private XDocument? _metadataDocument;

        // The $userroot/$sharedroot/$voiceassistantroot path map.
        private Dictionary<string, string> _pathsMap = new Dictionary<string, string>();

        /// <summary>
        /// This contains the information limited to the x,y,z, path="" and to="" attributes. You can use
        /// UserFilesLocations to turn it into the full structure normally created for export.
        /// </summary>
        public string LocationDataInXML { get; private set; }
        /// <summary>
        /// The outcome of the classification, as a result XML string.
        /// </summary>
        public string Results { get; private set; }
        /// <summary>
        /// Null when a step failed without an exception, such as metadata lacking an Application
        /// element.
        /// </summary>
        public Exception? LastException { get; private set; }

        private string GetTemporaryDirectory()
        {
            // GetRandomFileName gives each instance its own folder under the system temp path.
            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        /// <summary>
        /// Returns false instead of throwing; the caller reads LastException for the cause.
        /// </summary>
        private bool ExtractArchiveToTempFolder(string archivePath)
        {
            try
            {
                _tempExtractedFolder = GetTemporaryDirectory();
                using (AlnerelArchiveExtractor archive = new AlnerelArchiveExtractor() { ArchivePath = archivePath })
                {
                    archive.OpenArchive(true);
                    archive.ExtractToFolder(_tempExtractedFolder);
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
            return true;
        }

        public UserFilesLocationFromArchive(string archivePath, string filesClassifierFile, string[] languages)
        {
            try
            {
                // Every early return still passes through the finally block, so the temporary
                // folder is removed on failure too.
                if (!ExtractArchiveToTempFolder(archivePath))
                {
                    if (LastException != null)
                    {
                        Logging.FSLogError(Logger.General, "Archive could not be extracted to Temporary folder.", LastException);
                    }
                    else
                    {
                        Logging.FSLogError(Logger.General, "Archive could not be extracted to Temporary folder.");
                    }
                    // Builds a result element with success="no", plus an ErrorException child
                    // holding the message and stack trace when an exception exists.
                    Results = Utilities.ReturnResult(ClassificationErrors.ClassificationError, "Archive could not be extracted to Temporary folder.", LastException);
                    return;
                }

                var tempFolder = Utilities.RequiredSetting(_tempExtractedFolder, nameof(_tempExtractedFolder));
                // A missing or malformed metadata file throws here and ends in the general catch.
                _metadataDocument = XDocument.Load(Path.Combine(tempFolder, "BackupMetaData.txt"));
                if (!GetProductFromMetaData())
                {
                    if (LastException != null)
                    {
                        Logging.FSLogError(Logger.General, "Could not get the product from metadata.", LastException);
                    }
                    else
                    {
                        Logging.FSLogError(Logger.General, "Could not get the product from metadata.");
                    }
                    Results = Utilities.ReturnResult(ClassificationErrors.ClassificationError, "Could not get the product from metadata.", LastException);
                    return;
                }
                // Null means there is no SupportedLanguages element or the read failed. An empty
                // element still yields a list holding one empty string, so no fallback happens.
                var langInMeta = GetLanguagesFromMetadata();
                //Many old archives could contain invalid metadata, so fall back to the given languages
                if (langInMeta == null)
                {
                    langInMeta = languages.ToList();
                }
                var targetFolder = "";

                var product = Utilities.RequiredSetting(_productName, nameof(_productName));
                var userFolder = Path.Combine(tempFolder, product, "UserRoot");
                var sharedFolder = Path.Combine(tempFolder, product, "SharedRoot");
                var voiceAssistantFolder = Path.Combine(tempFolder, product, "VoiceAssistantRoot");
                // ALNEREL archives can be Schema1 (flat layout) or Schema2 (user/shared/voiceassistant roots). 
                if (Directory.Exists(userFolder) || Directory.Exists(sharedFolder))
                {
                    // SettingsReconciler reads this static value to pick its archive paths, so the
                    // last archive inspected decides its layout.
                    Constants.archiveType = Constants.ArchiveType.Schema2;
                    _pathsMap.Add("$userroot", userFolder);
                    _pathsMap.Add("$sharedroot", sharedFolder);
                    _pathsMap.Add("$voiceassistantroot", voiceAssistantFolder);
                }
                else
                {
                    Constants.archiveType = Constants.ArchiveType.Schema1;
                    _pathsMap.Add("$userroot", Path.Combine(tempFolder, product));
                    _pathsMap.Add("$sharedroot", Path.Combine(tempFolder, product));
                    _pathsMap.Add("$voiceassistantroot", voiceAssistantFolder);
                }


                var locations = new Export.UserFilesLocations(_pathsMap, filesClassifierFile, targetFolder, langInMeta.ToArray(), false);
                this.LocationDataInXML = RemovePathAttribute(Utilities.RequiredSetting(locations.LocationDataInXML, nameof(locations.LocationDataInXML)));
                Results = Utilities.ReturnResult("Success", "Archive extracted successfully");
                return;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                Logging.FSLogError(Logger.General, "General error while extracting to Temporary folder.", this.LastException);
                Results = Utilities.ReturnResult(ClassificationErrors.ClassificationError, "General error while extracting to Temporary folder.", LastException);
                return;
            }
            finally
            {
                // Null only when creating the temporary folder failed, leaving nothing to delete.
                if (_tempExtractedFolder != null)
                {
                    Directory.Delete(_tempExtractedFolder, true);
                }

            }

        }

        /// <summary>
        /// Setting an attribute to null removes it, so every element with a path attribute loses
        /// it; ToList fixes the element set before the changes.
        /// </summary>
        private string RemovePathAttribute(string locationDataInXML)
        {
            var locData = XDocument.Parse(locationDataInXML);
            locData.Descendants()
                   .Where(e => (e.Attribute("path") != null))
                   .ToList()
                   .ForEach(e => e.SetAttributeValue("path", null));
            return locData.ToString();
        }

        private List<string>? GetLanguagesFromMetadata()
        {
            List<string>? languages = null;
            try
            {
                var metadataDoc = _metadataDocument ??
                    throw new InvalidOperationException($"{nameof(_metadataDocument)} must be loaded before this operation runs.");
                var appElements = from e in metadataDoc.Descendants("SupportedLanguages")
                                  select e;
                if (appElements.Any())
                {
                    // Only the first SupportedLanguages element counts. Its text is split on
                    // commas without trimming, so "enu,deu" gives enu and deu.
                    languages = appElements.First().Value.Split(',').ToList();
                }
            }
            catch (Exception)
            {
                languages = null;
            }
            return languages;
        }

        private bool GetProductFromMetaData()
        {
            try
            {
                var metadataDoc = _metadataDocument ??
                    throw new InvalidOperationException($"{nameof(_metadataDocument)} must be loaded before this operation runs.");
                var appElements = from e in metadataDoc.Descendants("Application")
                                  select e;
                // Fails without setting LastException, so the caller logs the message alone.
                if (!appElements.Any())
                {
                    return false;
                }
                else
                {
                    // The first Application element's text names the product folder under the
                    // extraction root.
                    _productName = appElements.First().Value;
                }
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
            return true;
        }
    }
}
