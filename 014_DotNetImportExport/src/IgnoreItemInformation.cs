/*
 * Loads rules from an XML file that mark INI settings, whole INI files and one script-file
 * extension to be skipped, and answers lookups against those rules. The constructor reads every
 * IniEntry and File element and the first IgnoreJSBFiles element. The lookups compare only the
 * file-name part of the given path, ignoring case. IniEntry rules can also be limited to archives
 * up to a given major version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Runtime;

namespace DotNetImportExport
{
    class IgnoreItemInformation
    {
        private string _ignoreInformationFile = null;
        private List<IgnoreIniSetting> _ignoreIniSettings = new List<IgnoreIniSetting>();
        private List<IgnoreIniFile> _ignoreIniFiles = new List<IgnoreIniFile>();
        /// <summary>
        /// A struct, so it holds default values until an IgnoreJSBFiles element is read;
        /// IsJSBFileToBeIgnored uses a non-empty Message to tell that a rule was loaded.
        /// </summary>
        private IgnoreJSBFiles _ignoreJSBFiles;
        public struct IgnoreIniSetting
        {
            public String Section;
            public String Option;
            public String Filename;
            public bool ShouldDisplayMessage;
            /// <summary>
            /// Empty when the attribute is absent, which makes the rule apply to every archive
            /// version.
            /// </summary>
            public String MaxMajorVersionToIgnore;
            public String Message;
        }
        public struct IgnoreIniFile
        {
            public String Filename;
            public bool ShouldDisplayMessage;
            public String Message;
        }
        public struct IgnoreJSBFiles
        {
            public String Extension;
            public bool ShouldDisplayMessage;
            public String Message;
            public bool FormatNeeded;
        }

        public IgnoreItemInformation(String IngoreInformationFile)
        {
            _ignoreInformationFile = IngoreInformationFile;
            LoadIgnoreInformation();
        }

        private void LoadIgnoreInformation()
        {
            XDocument doc = XDocument.Load(_ignoreInformationFile);

            //load Ini settings
            foreach (XElement element in doc.Descendants("IniEntry"))
            {
                IgnoreIniSetting ignoreSetting = new IgnoreIniSetting();
                ignoreSetting.Option = Utilities.RequiredValue(element.Attribute("name"), "name");
                ignoreSetting.Section = Utilities.RequiredValue(element.Attribute("section"), "section");
                ignoreSetting.Filename = Utilities.RequiredValue(element.Attribute("file"), "file");
                ignoreSetting.Message = Utilities.RequiredValue(element.Attribute("message"), "message");

                // The attribute is optional; when it is present, it goes through the same
                // RequiredValue check as the other attributes.
                ignoreSetting.MaxMajorVersionToIgnore = element.Attribute("MaxMajorVersionToIgnore") != null ?
                    Utilities.RequiredValue(element.Attribute("MaxMajorVersionToIgnore"), "MaxMajorVersionToIgnore") : "";

                // Only "yes", in any letter case, turns the message display on; any other value
                // turns it off.
                ignoreSetting.ShouldDisplayMessage =
                    Utilities.RequiredValue(element.Attribute("display_message"), "display_message").ToLower() == "yes" ? true : false;
                _ignoreIniSettings.Add(ignoreSetting);
            }

            //load Ini files
            foreach (XElement element in doc.Descendants("File"))
            {
                IgnoreIniFile ignoreFile = new IgnoreIniFile();
                ignoreFile.Message = Utilities.RequiredValue(element.Attribute("message"), "message");
                ignoreFile.ShouldDisplayMessage = Utilities.RequiredValue(element.Attribute("display_message"), "display_message").ToLower() == "yes";
                ignoreFile.Filename = Utilities.RequiredValue(element.Attribute("name"), "name");
                _ignoreIniFiles.Add(ignoreFile);
            }

            //load jsb files
            XElement ignoreJSBElement = (from el in doc.Descendants("IgnoreJSBFiles")
                                         select el).FirstOrDefault();
            if (ignoreJSBElement != null)
            {
                _ignoreJSBFiles.Message = Utilities.RequiredValue(ignoreJSBElement.Attribute("message"), "message");
                _ignoreJSBFiles.ShouldDisplayMessage = Utilities.RequiredValue(ignoreJSBElement.Attribute("display_message"), "display_message").ToLower() == "yes";
                _ignoreJSBFiles.Extension = Utilities.RequiredValue(ignoreJSBElement.Attribute("extension"), "extension");
                _ignoreJSBFiles.FormatNeeded = Utilities.RequiredValue(ignoreJSBElement.Attribute("format_needed"), "format_needed").ToLower()=="yes";
            }
        }

        /// <summary>
        /// True when any setting rule or file rule names this file, whatever the section, option or
        /// version.
        /// </summary>
        public bool IsFileAffected(String fileName)
        {
            FileInfo info = new FileInfo(fileName);
            //check settings
            foreach (IgnoreIniSetting ignoreSetting in _ignoreIniSettings)
            {
                if (ignoreSetting.Filename.ToLower() == info.Name.ToLower())
                {
                    return true;
                }
            }
            //check files
            foreach (IgnoreIniFile ignoreFile in _ignoreIniFiles)
            {
                if (ignoreFile.Filename.ToLower() == info.Name.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public IgnoreIniSetting? IsIniSettingToBeIgnored(String section, String option, String fileName, String archiveMajorVersion)
        {
            FileInfo info = new FileInfo(fileName);
            foreach (IgnoreIniSetting ignoreSetting in _ignoreIniSettings)
            {
                // The first entry that matches file, section and option (all ignoring case) and
                // passes the version check wins; null means the setting is kept.
                if (ignoreSetting.Filename.ToLower() == info.Name.ToLower() && ignoreSetting.Section.ToLower() == section.ToLower() && ignoreSetting.Option.ToLower() == option.ToLower() && AppliesToArchiveVersion(ignoreSetting.MaxMajorVersionToIgnore, archiveMajorVersion))
                {
                    return ignoreSetting;
                }
            }
            return null;
        }

        /// <summary>
        /// With a limit of "10", archive "9" or "10" is covered and archive "11" is not. An empty
        /// limit, or a value on either side that is not an integer, is treated as covering the
        /// archive.
        /// </summary>
        private static bool AppliesToArchiveVersion(String maxMajorVersionToIgnore, String archiveMajorVersion)
        {
            if (String.IsNullOrEmpty(maxMajorVersionToIgnore)) {
                return true; }

            int maxMajorVersion;
            int archiveVersion;
            if (!int.TryParse(maxMajorVersionToIgnore, out maxMajorVersion) || !int.TryParse(archiveMajorVersion, out archiveVersion)) {
                return true; }

            return maxMajorVersion >= archiveVersion;
        }

        public IgnoreIniFile? IsIniFileToBeIgnored(String fileName)
        {
            FileInfo info = new FileInfo(fileName);
            foreach (IgnoreIniFile ignoreFile in _ignoreIniFiles)
            {
                if (ignoreFile.Filename.ToLower() == info.Name.ToLower())
                {
                    return ignoreFile;
                }
            }
            return null;
        }

        public IgnoreJSBFiles? IsJSBFileToBeIgnored()
        {
            // An element with an empty message is treated the same as having no rule.
            if (!String.IsNullOrEmpty(_ignoreJSBFiles.Message))
            {
                return _ignoreJSBFiles;
            }
            return null;
        }


    }
}
