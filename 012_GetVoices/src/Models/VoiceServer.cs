/*
 * Loads the catalogue of available voices. Connect reads the manifest location from the path
 * attribute of /configuration/voiceservermanifest in GetVoices.xml next to the assembly. An
 * absolute http or https address is first downloaded to the temp folder. The local JSON file is
 * then deserialized into VoiceServerManifest, and its voices replace Voices. Success sets
 * IsConnected and clears ErrorString. Any failure is logged, clears IsConnected and sets
 * ErrorString to the localized message, with the HTTP status code appended when one was received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using SyraRex;
using Newtonsoft.Json;
using static GetVoices.Localization.Localizer;

namespace GetVoices.Models
{
    internal class VoiceServer
    {
        /// <summary>
        /// Localized once when the type is initialized, not on each error.
        /// </summary>
        private static readonly string StandardError = Localize("Unable to communicate with the server. Check your Internet connection and try again. If the problem persists, contact technical support for assistance.");
        private static readonly string ErrorCodeFormat = Localize("\n\nError Code:  {0}");

        private HttpStatusCode? m_httpStatusCode;
        private List<Voice> m_voices = new List<Voice>();

        public string ErrorString { get; private set; }

        public bool IsConnected { get; private set; }

        public IEnumerable<Voice> Voices => m_voices;

        public bool Connect()
        {
            try
            {
                string manifestPath = GetManifestPath();
                // Any value that is not an absolute http or https address is passed on unchanged
                // and opened as a local file.
                if (Uri.TryCreate(manifestPath, UriKind.Absolute, out Uri serverUri))
                {
                    if (serverUri.Scheme == Uri.UriSchemeHttp || serverUri.Scheme == Uri.UriSchemeHttps)
                    {
                        // Download the file.
                        string localPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(serverUri.LocalPath));
                        DownloadManifest(serverUri, localPath);
                        manifestPath = localPath;
                    }
                }

                // Manifest should be on the local file system either way.
                ParseManifestFile(manifestPath);

                IsConnected = true;
                ErrorString = null;
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Failed to connect to the voice server.");
                Logging.FSLogError(Logger.General, e);
                IsConnected = false;
                string errorString = StandardError;
                // Set only by DownloadManifest when the server sent a response; a 404, for
                // example, appends "Error Code:  404" after two line breaks.
                if (m_httpStatusCode != null)
                {
                    errorString += string.Format(ErrorCodeFormat, (int)m_httpStatusCode);
                }
                ErrorString = errorString;
            }

            return IsConnected;
        }

        private void DownloadManifest(Uri manifestUri, string localPath)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(manifestUri, localPath);
                }
            }
            catch (WebException e)
            {
                // Response is null when no HTTP response arrived, such as a name-resolution
                // failure, so no code is appended.
                m_httpStatusCode = ((HttpWebResponse)e.Response)?.StatusCode;
                Logging.FSLogError(Logger.General, "Error downloading the server manifest file. Status code: {0}", m_httpStatusCode);
                throw;
            }
        }

        private void ParseManifestFile(string manifestFile)
        {
            try
            {
                using (StreamReader reader = File.OpenText(manifestFile))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    VoiceServerManifest manifest = (VoiceServerManifest)serializer.Deserialize(reader, typeof(VoiceServerManifest));
                    // The list is cleared only after deserialization succeeds, so a file that
                    // fails to deserialize keeps the previous voices.
                    m_voices.Clear();
                    foreach (Voice voice in manifest.Voices)
                    {
                        m_voices.Add(voice);
                    }
                }
            }
            catch (Exception)
            {
                Logging.FSLogError(Logger.General, "Error parsing the server manifest file.");
                throw;
            }
        }

        private string GetManifestPath()
        {
            try
            {
                string assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string configPath = Path.Combine(assemblyLocation, "GetVoices.xml");

                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(configPath);
                // A missing element or attribute throws here; that is logged and rethrown into
                // Connect's catch.
                return configDoc.SelectSingleNode("/configuration/voiceservermanifest").Attributes["path"].Value;
            }
            catch (Exception)
            {
                Logging.FSLogError(Logger.General, "Failed to get the manifest path from GetVoices.xml.");
                throw;
            }
        }
    }
}
