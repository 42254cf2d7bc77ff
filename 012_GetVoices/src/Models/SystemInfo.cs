/*
 * Finds installed voices by scanning the 32-bit uninstall registry entries through one shared
 * instance. Each entry's DisplayName must match the product pattern, and its UninstallString must
 * contain a braced product code. Matches are split into compact and premium lists, with duplicates
 * by product code dropped. When ReferenceVoices is set before discovery, names are normalized and
 * Language is taken from the matching reference voice. AreOnlyVE1VoicesInstalled reads these
 * lists, so DiscoverInstalledVoices must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using SyraRex;

namespace GetVoices.Models
{
    internal sealed class SystemInfo
    {
        /// <summary>
        /// For example, "Vocalizer Expressive 2.2.1 Tom Compact" gives voiceName "Tom" and
        /// voiceType "Compact". A name may carry one dash part and a trailing -ML.
        /// </summary>
        private readonly Regex VocalizerExpressiveProductRegex = new Regex("^Vocalizer Expressive\\s+[\\d\\.]+\\s+(?<voiceName>\\w+(-\\w+)?(-ML)?)\\s*(?<voiceType>.*)$");
        /// <summary>
        /// Captures the 8-4-4-4-12 hex GUID found inside braces, without the braces themselves.
        /// </summary>
        private readonly Regex ProductCodeRegex = new Regex("{(?<productCode>[0-9A-Fa-f]{8}-(?:[0-9A-Fa-f]{4}-){3}[0-9A-Fa-f]{12})}");
        private readonly string RegistryUninstallRoot = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        private readonly string RegistryVE1Install = "SOFTWARE\\NordaVo\\VocalizerExpressive\\1.1";

        private List<InstalledVoice> m_installedCompactVoices = new List<InstalledVoice>();
        private List<InstalledVoice> m_installedPremiumVoices = new List<InstalledVoice>();

        static SystemInfo()
        {
            Instance = new SystemInfo();
        }

        public static SystemInfo Instance { get; }

        public IEnumerable<InstalledVoice> InstalledCompactVoices => m_installedCompactVoices;

        public IEnumerable<InstalledVoice> InstalledPremiumVoices => m_installedPremiumVoices;

        public IEnumerable<InstalledVoice> InstalledVoices => m_installedPremiumVoices.Concat(m_installedCompactVoices);

        public IEnumerable<Voice> ReferenceVoices { get; set; }

        public bool AreOnlyVE1VoicesInstalled()
        {
            bool isOnlyVE1 = false;
            try
            {
                // This check reads the 64-bit registry view, while discovery reads the 32-bit
                // view.
                using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey VE1Key = localMachineKey.OpenSubKey(RegistryVE1Install))
                {
                    // True only when the key exists, its Target value is non-empty and discovery
                    // found no voices. Before any discovery the lists are empty, so the last
                    // condition holds trivially.
                    if (VE1Key != null &&
                        !string.IsNullOrEmpty((string)VE1Key.GetValue("Target")) &&
                        InstalledVoices?.Any() == false)
                    {
                        isOnlyVE1 = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "An error occurred while attempting to search for a VE1 installation.");
                Logging.FSLogError(Logger.General, e);
            }
            return isOnlyVE1;
        }

        public void DiscoverInstalledVoices()
        {
            // Clearing makes each call replace earlier results; an exception partway through
            // leaves only the entries read so far.
            m_installedCompactVoices.Clear();
            m_installedPremiumVoices.Clear();
            try
            {
                using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey uninstallKey = localMachineKey.OpenSubKey(RegistryUninstallRoot))
                {
                    // If the uninstall key is missing, this call throws and the catch below logs
                    // it, leaving both lists empty.
                    foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                    {
                        using (RegistryKey subKey = uninstallKey.OpenSubKey(subKeyName))
                        {
                            // A subkey that fails to open throws ArgumentNullException here, which
                            // ends the whole scan through the outer catch.
                            InstalledVoice iv = GetInstalledVoiceFromRegistryKey(subKey);
                            if (iv == null)
                            {
                                continue;
                            }

                            // Only the exact type "Compact" goes to the compact list; any other
                            // type, including an empty one, is treated as premium.
                            if (iv.VoiceType == "Compact")
                            {
                                if (!m_installedCompactVoices.Contains(iv))
                                {
                                    m_installedCompactVoices.Add(iv);
                                }
                            }
                            else if (!m_installedPremiumVoices.Contains(iv))
                            {
                                m_installedPremiumVoices.Add(iv);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "An error occurred while attempting to discover installed voices.");
                Logging.FSLogError(Logger.General, e);
            }
        }

        public bool IsPremiumVoiceInstalled(string voiceName)
        {
            // Compares names exactly and case-sensitively, using the name after any normalization
            // done during discovery.
            return InstalledPremiumVoices.Any(v => v.VoiceName == voiceName);
        }

        private InstalledVoice GetInstalledVoiceFromRegistryKey(RegistryKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            string displayName = (string)key.GetValue("DisplayName");
            if (string.IsNullOrEmpty(displayName))
            {
                // Null signals that the entry is not a voice; the caller skips it.
                return null;
            }

            // We're only interested in the Vocalizer Expressive entries.
            Match vocalizerProduct = VocalizerExpressiveProductRegex.Match(displayName);
            if (vocalizerProduct.Success)
            {
                // Dig into the property that holds the product code.
                string uninstallString = (string)key.GetValue("UninstallString");
                if (uninstallString != null)
                {
                    Match productCodeMatch = ProductCodeRegex.Match(uninstallString);
                    if (productCodeMatch.Success)
                    {
                        var installedVoice = new InstalledVoice
                        {
                            VoiceName = vocalizerProduct.Groups["voiceName"].Value,
                            VoiceType = vocalizerProduct.Groups["voiceType"].Value,
                            DisplayVersion = (string)key.GetValue("DisplayVersion"),
                            ProductCode = productCodeMatch.Groups["productCode"].Value,
                        };

                        if (ReferenceVoices != null)
                        {
                            int dashIndex = installedVoice.VoiceName.IndexOf("-");
                            // Replaces only the first dash, unless that dash starts "-ML".
                            // "Name-Var" becomes "Name Var", "Name-ML" stays, and "Name-Var-ML"
                            // becomes "Name Var-ML".
                            if (dashIndex > 0 && dashIndex != installedVoice.VoiceName.IndexOf("-ML"))
                            {
                                installedVoice.VoiceName = installedVoice.VoiceName.Substring(0, dashIndex) + " " + installedVoice.VoiceName.Substring(dashIndex + 1);
                            }

                            Voice foundVoice = ReferenceVoices.Where(v => v.VoiceName == installedVoice.VoiceName).FirstOrDefault();
                            // Voices with no matching reference name get an empty Language.
                            installedVoice.Language = foundVoice?.Language ?? "";
                        }

                        return installedVoice;
                    }
                }
            }

            return null;
        }
    }
}
