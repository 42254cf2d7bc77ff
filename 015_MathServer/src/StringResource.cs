/*
 * Looks up named UI strings, preferring a per-language MathServer.xml settings file and falling
 * back to an XML document embedded in the assembly. The embedded document is loaded once in the
 * static constructor, while the settings file is loaded afresh on every lookup. Each public
 * property fetches one named string. A name found in neither source yields an empty string, so the
 * properties never return null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml;

namespace MathServer
{
    static class StringResource
    {
        /// <summary>
        /// Stays an empty document if the embedded resource is missing or fails to parse, so
        /// fallback lookups then find nothing.
        /// </summary>
        static readonly XmlDocument m_defaultDocument;

        static StringResource() {
            m_defaultDocument = new XmlDocument();

            string xml = null;
            Assembly assembly = Assembly.GetExecutingAssembly();
            // nameof(MathServer) gives MathServer, so the name resolves to
            // MathServer.Language.MathServer.xml.
            string resourceName = @$"{nameof(MathServer)}.Language.{nameof(MathServer)}.xml";

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new(stream ?? Stream.Null)) {
                try {
                    xml = reader.ReadToEnd();
                }
                catch (Exception) {
                    // Returning inside the using blocks still disposes the reader and the stream.
                    return;
                }
            }
            try {
                m_defaultDocument.LoadXml(xml);
            }
            catch (Exception) {
                return;
            }
        }

        static string GetString(XmlDocument document, [NotNull] string name)
        {
            // Matches the value child of the string element whose name attribute equals name; a
            // name containing a single quote ends the literal, and the resulting XPath error gives
            // null.
            string path = $"strings/string[@name = '{name}']/value";
            XmlNode node = null;
            try
            {
                node = document.SelectSingleNode(path);
            }
            catch (Exception)
            {
                return null;
            }

            if (node == null)
                return null;
            // Whitespace around the value in the XML is trimmed.
            return node.InnerText.Trim();
        }

        static string GetString([NotNull] string resourceFile, [NotNull] string name)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                // Parses the whole file on each call; an unreadable or malformed file gives null,
                // which sends the caller on to the default document.
                document.Load(resourceFile);
            }
            catch (Exception)
            {
                return null;
            }

            return GetString(document, name);
        }

        static string GetString([NotNull] string name)
        {
            return GetStringForLanguage(name, null);
        }

        static string GetStringForBraille([NotNull] string name)
        {
            return GetStringForLanguage(name, Global.BrailleLanguageTLA);
        }

        // returns the string from the language file, or from the default resource if the language file doesn't have it
        static string GetStringForLanguage([NotNull] string name, string languageTLA)
        {
            string result = null;
            // A null language asks for the settings file with an empty language code.
            string path = Global.GetSettingsFilePath(@"MathServer.xml", languageTLA ?? string.Empty);
            if (path != null)
            {
                result = GetString(path, name);
                // A file string wins over the embedded one; null here means the file or the string
                // was missing, and both cases fall through to the default.
                if (result != null)
                    return result;
            }
            result = GetString(m_defaultDocument, name);
            if (result == null)
                return "";
            return result;
        }

        public static string TableCoordinatesFormatForBraille
        {
            // Uses the braille language's file, while TableCoordinatesFormat below uses the one
            // for an empty language code.
            get { return GetStringForBraille("TableCoordinatesFormat"); }
        }

        public static string DescriptionError
        {
            get { return GetString("DescriptionError"); }
        }

        public static string FileNotFound
        {
            get { return GetString("FileNotFound"); }
        }

        public static string OpenFileError
        {
            get { return GetString("OpenFileError"); }
        }

        public static string Title
        {
            get { return GetString("Title"); }
        }

        public static string ColumnInfo
        {
            get { return GetString("ColumnInfo"); }
        }

        public static string RowInfo
        {
            get { return GetString("RowInfo"); }
        }

        public static string TableCoordinatesFormat
        {
            get { return GetString("TableCoordinatesFormat"); }
        }



        public static string AboutBoxMenuItem
        {
            get { return GetString("AboutBoxMenuItem"); }
        }

        public static string AboutBoxTitle
        {
            get { return GetString("AboutBoxTitle"); }
        }

        public static string AboutBoxOKButton
        {
            get { return GetString("AboutBoxOKButton"); }
        }

        /// <summary>
        /// Assembly text is read from the string resources like every other property, not from
        /// assembly attributes.
        /// </summary>
        public static string AssemblyTitle
        {
            get { return GetString("AssemblyTitle"); }
        }

        public static string AssemblyProduct
        {
            get { return GetString("AssemblyProduct"); }
        }

        public static string AssemblyCompany
        {
            get { return GetString("AssemblyCompany"); }
        }

        public static string AssemblyCopyright
        {
            get { return GetString("AssemblyCopyright"); }
        }

        public static string AssemblyVersion
        {
            get { return GetString("AssemblyVersion"); }
        }

        public static string AssemblyDescription
        {
            get { return GetString("AssemblyDescription"); }
        }
    }
}
