/*
 * Loads an XML classifier of File elements and answers whether a given file should be handled as
 * an INI file, matching exact file names before extensions.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace DotNetImportExport
{
    internal class ReconcilliationTypeInformation
    {
        private Dictionary<string, bool> _fileNameReconcilable;
        private Dictionary<string, bool> _fileExtensionsReconcilable;

        public ReconcilliationTypeInformation(string fileClassifier)
        {
            var doc = XElement.Load(fileClassifier);
            // Keys are lower-cased file names, and a value is true only when filetype is exactly
            // "ini" (case-sensitive); ToDictionary throws if two File elements share a name after
            // lower-casing.
            _fileNameReconcilable = doc.Descendants("File").Where(x => x.Attribute("name") != null).Select(x=> new
                    {
                        Name = Utilities.RequiredValue(x.Attribute("name"), "name"),
                        ReconcilliationType = Utilities.RequiredValue(x.Attribute("filetype"), "filetype"),
                    }).ToDictionary(x => x.Name.ToLower(), x => x.ReconcilliationType == "ini");
            // Extensions get a leading dot so they match FileInfo.Extension; an attribute of "INI"
            // becomes the key ".ini".
            _fileExtensionsReconcilable = doc.Descendants("File").Where(x => x.Attribute("extension") != null).Select(x => new
                        {
                            Extension = Utilities.RequiredValue(x.Attribute("extension"), "extension"),
                            ReconcilliationType = Utilities.RequiredValue(x.Attribute("filetype"), "filetype"),
                        }).ToDictionary(x => "." + x.Extension.ToLower(), x => x.ReconcilliationType == "ini");
        }

        public bool IsFileReconcilable(FileInfo userFile) 
        {
            // A name entry decides alone, even when false: a file listed by name with another
            // filetype is not reconcilable even if its extension is listed as ini.
            if (_fileNameReconcilable.ContainsKey(userFile.Name.ToLower()))
            {
                return _fileNameReconcilable[userFile.Name.ToLower()];
            }
            return _fileExtensionsReconcilable.ContainsKey(userFile.Extension.ToLower()) && _fileExtensionsReconcilable[userFile.Extension.ToLower()];
        }

    }
}
