/*
 * Builds three views of installed software from the registry: a text file of Uninstall entries, a
 * text file of Run and RunOnce values, and a "Common Products Installed" section in the report
 * summary built from App Paths entries. Collect runs these in that order after creating storage,
 * then hashes every file in the storage folder into the manifest. Each source list pairs a base
 * key opened in a chosen registry view with a subkey path and an architecture label, so the 64-bit
 * and 32-bit views are read separately. The text files are opened for appending, so repeated runs
 * into the same folder add to them.
 */
using SyraRex;
using CydaVan.ReportDetails.Writers;
using CydaVan.Settings;
using CydaVan.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class InstalledProducts : DataCollector
    {
        /// <summary>
        /// Both names are read by CreateFile during Collect, so any change must be made before
        /// Collect is called.
        /// </summary>
        public string InstalledProductsFileName { get; set; } = "All Applications.txt";
        public string StartupApplicationsFileName { get; set; } = "Startup Applications.txt";
        /// <summary>
        /// Matched exactly against App Paths subkey names in WriteSummaryInfo; List.Contains
        /// compares case-sensitively, so each casing here has to equal the registry key name.
        /// </summary>
        private readonly IReadOnlyList<string> m_commonProductsList;
        /// <summary>
        /// Matches names that begin with ZT or JAWS, four digits and an exe extension, such as
        /// JAWS1234.exe; only the start is anchored, so text after the extension is allowed.
        /// </summary>
        private const string m_FSProductsRegex = @"^(ZT|JAWS)([0-9]{4})(.exe)";

        public InstalledProducts(CollectorSettings settings)
            :  base(settings)
        {
            m_commonProductsList = new List<string>
            {
                "AcroRd32.exe",
                "IEXPLORE.EXE",
                "chrome.exe",
                "firefox.exe",
                "msedge.exe",
                "excel.exe",
                "MSACCESS.EXE",
                "OUTLOOK.EXE",
                "powerpnt.exe",
                "Winword.exe"
            };
        }
        
        public override void Collect(IReport report)
        {
            Logging.FSLogInformation(Logger.General, "Starting Installed Products Collection.");
            if (!CreateStorage(report.RootPath))
            {
                return;
            }
            
            CollectInstalledProductInfo();
            CollectStartupProductsInfo();
            // Writes into report.Summary rather than a file; this step has no try/catch, so a
            // registry exception here leaves Collect before the manifest entry is added.
            CollectSummaryData(report);

            var output = DirectoryHelper.GetFilesCollected(this.StoragePath);
            report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(output));

            Logging.FSLogInformation(Logger.General, "Installed Products Collection Completed.");
        }
        void CollectSummaryData(IReport report)
        {
            report.Summary.Write("Common Products Installed");
            report.Summary.WriteLine();
            // App Paths from both hives, in the view that matches the OS bitness.
            var controlKeyValues = InitializeCommonProductsKeyValues();
            foreach (var controlKey in controlKeyValues)
            {
                WriteSummaryInfo(report, controlKey);
            }
        }
        /// <summary>
        /// Queries the App Paths registry keys to write summary info for common and product executables.
        /// </summary>
        void WriteSummaryInfo(IReport report, RegistryKeyInfo info)
        {
            // Built once per source key and reused for every subkey name.
            var regex = new Regex(m_FSProductsRegex);
            using (RegistryKey regHelpKey = info.RegistryKeyRoot.OpenSubKey(info.SubKey))
            {
                if (regHelpKey == null)
                {
                    return;
                }
                var subKeyList = regHelpKey.GetSubKeyNames();
                foreach (var subKey in subKeyList)
                {
                    RegistryKey regSubKey = regHelpKey.OpenSubKey(subKey);
                    if (regSubKey == null)
                    {
                        continue;
                    }
                    // A subkey qualifies by exact name in the common list or by matching the
                    // product pattern.
                    if ((m_commonProductsList.Contains(subKey) || regex.IsMatch(subKey)))
                    {
                        // GetValue(null) reads the key's default value, which App Paths uses for
                        // the executable's full path.
                        var path = regSubKey.GetValue(null) as string;
                        // Entries with no path, or with a path to a missing file, are skipped, so
                        // GetVersionInfo only receives existing files.
                        if (string.IsNullOrEmpty(path) || !File.Exists(path))
                        {
                            continue;
                        }
                        // Name, publisher and versions come from the file's version resource, not
                        // from the registry.
                        var fileVersionInfo = FileVersionInfo.GetVersionInfo(path);
                        report.Summary.Write($"Display Name: {fileVersionInfo.ProductName}");
                        report.Summary.Write($"RootPath: {fileVersionInfo.FileName}");
                        report.Summary.Write($"Publisher: {fileVersionInfo.CompanyName}");
                        report.Summary.Write($"File Version:: {fileVersionInfo.FileVersion}");
                        report.Summary.Write($"Product Version: {fileVersionInfo.ProductVersion}");
                        report.Summary.WriteLine();
                    }
                }
                regHelpKey.Close();
            }
        }
        void CollectInstalledProductInfo()
        {
            try
            {
                // CreateFile returns null on failure; the writer method then returns early, and
                // the Close below throws NullReferenceException, which the catch logs.
                StreamWriter reportOutput = CreateFile(InstalledProductsFileName);

                var controlKeyValues = InitializeInstalledProductsKeyValues();
                foreach (var controlKey in controlKeyValues)
                {
                    WriteInstalledProductsInfo(reportOutput, controlKey);
                }

                reportOutput.Close();
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Unable to collect installed products info.\nError Message: {0}", e);
            }
        }

        void CollectStartupProductsInfo()
        {
            try
            {
                StreamWriter reportOutput = CreateFile(StartupApplicationsFileName);

                var controlKeyValues = InitializeStartupProductKeyValues();
                foreach (var controlKey in controlKeyValues)
                {
                    WriteStartUpApplicationInfo(reportOutput, controlKey);
                }

                reportOutput.Close();
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Unable to collect startup products info.\nError Message: {0}", e);
            }
        }

        /// <summary>
        /// Writes one block for each Uninstall subkey that has both DisplayName and DisplayVersion;
        /// subkeys lacking either are left out.
        /// </summary>
        void WriteInstalledProductsInfo(StreamWriter fileStream, RegistryKeyInfo info)
        {
            if (fileStream == null)
            {
                return;
            }
            if (info == null)
            {
                return;
            }
            using (RegistryKey regHelpKey = info.RegistryKeyRoot.OpenSubKey(info.SubKey))
            {
                if (regHelpKey == null)
                {
                    return;
                }
                var subKeyList = regHelpKey.GetSubKeyNames();
                foreach (var subKey in subKeyList)
                {
                    using (RegistryKey regSubKey = regHelpKey.OpenSubKey(subKey))
                    {
                        // The ?. makes a subkey that cannot be opened fail the check.
                        // DisplayVersion is required here but not printed; the Version line reads
                        // a separate value.
                        if (regSubKey?.GetValue("DisplayName") != null && regSubKey.GetValue("DisplayVersion") != null)
                        {
                            fileStream.WriteLine("Display Name: {0}", ParseRegistryValue(regSubKey, "DisplayName"));
                            fileStream.WriteLine("Install Source: {0}", ParseRegistryValue(regSubKey, "InstallSource"));
                            fileStream.WriteLine("Install Date: {0}", ParseRegistryValue(regSubKey, "InstallDate"));
                            fileStream.WriteLine("Publisher: {0}", ParseRegistryValue(regSubKey, "Publisher"));
                            fileStream.WriteLine("Language: {0}", ParseRegistryValue(regSubKey, "Language"));
                            fileStream.WriteLine("Version: {0}", ParseRegistryValue(regSubKey, "Version"));
                            // The architecture label comes from the registry view that was read,
                            // not from the product itself.
                            fileStream.WriteLine("Architecture: {0}", info.Architecture);
                            fileStream.WriteLine();
                        }
                    }
                }
                regHelpKey.Close();
            }
        }

        /// <summary>
        /// For one Run or RunOnce key, writes a header naming the key and its view, then one block
        /// for each value: the value name as DisplayName and its data as Path.
        /// </summary>
        void WriteStartUpApplicationInfo(StreamWriter fileStream, RegistryKeyInfo info)
        {
            if (fileStream == null)
            {
                return;
            }
            if (info == null)
            {
                return;
            }
            // RegistryKey.ToString returns the hive name, so the header reads like
            // HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Run; it is written even
            // when the key is absent, so the file shows every key that was checked.
            fileStream.WriteLine("RegistryKey: {0}\\{1}", info.RegistryKeyRoot, info.SubKey);
            fileStream.WriteLine("Architecture: {0}", info.Architecture);
            fileStream.WriteLine();
            using (RegistryKey regHelpKey = info.RegistryKeyRoot.OpenSubKey(info.SubKey))
            {
                if (regHelpKey == null)
                {
                    return;
                }
                var valueList = regHelpKey.GetValueNames();
                foreach (var value in valueList)
                {
                    fileStream.WriteLine("  DisplayName: {0}", value);
                    fileStream.WriteLine("  Path: {0}", ParseRegistryValue(regHelpKey, value));
                    fileStream.WriteLine();
                }
                regHelpKey.Close();
            }
        }
        
        StreamWriter CreateFile(string fileName)
        {
            try
            {
                // The true argument opens the file for appending, so existing text is kept and new
                // lines go at the end.
                return new StreamWriter(Path.Combine(StoragePath, fileName), true);
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Unable to create file.\n {0}", e);
                // null tells the caller that no file could be opened.
                return null;
            }
        }
        string ParseRegistryValue(RegistryKey subKey, string valueName)
        {
            var value = subKey.GetValue(valueName);
            // A missing value or one whose text is empty prints *Unavailable*; other values print
            // their ToString, so a multi-string value shows as System.String[].
            return string.IsNullOrEmpty(value?.ToString()) ? "*Unavailable*" : value.ToString();
        }
        /// <summary>
        /// Four sources: the Uninstall key in each hive, each read through both the 64-bit and the
        /// 32-bit view.
        /// </summary>
        IEnumerable<RegistryKeyInfo> InitializeInstalledProductsKeyValues()
        {
            var controlKeyValues = new List<RegistryKeyInfo>
            {
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                    SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    Architecture = "x64"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
                    SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    Architecture = "x64"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32),
                    SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    Architecture = "x86"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32),
                    SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    Architecture = "x86"
                }
            };
            return controlKeyValues;
        }
        /// <summary>
        /// No Architecture is set, because the summary does not print it.
        /// </summary>
        IEnumerable<RegistryKeyInfo> InitializeCommonProductsKeyValues()
        {
            var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            var controlKeyValues = new List<RegistryKeyInfo>
            {
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView),
                    SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView),
                    SubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths"
                }
            };
            return controlKeyValues;
        }
        /// <summary>
        /// Eight sources, Run and RunOnce in each hive and each view; the startup file follows this
        /// order, with HKLM before HKCU and 64-bit before 32-bit.
        /// </summary>
        IEnumerable<RegistryKeyInfo> InitializeStartupProductKeyValues()
        {
            var controlKeyValues = new List<RegistryKeyInfo>
            {
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\Run",
                    Architecture = "x64"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\Run",
                    Architecture = "x86"

                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\RunOnce",
                    Architecture = "x64"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\RunOnce",
                    Architecture = "x86"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\Run",
                    Architecture = "x64"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\Run",
                    Architecture = "x86"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\RunOnce",
                    Architecture = "x64"
                },
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32),
                    SubKey =  @"Software\Microsoft\Windows\CurrentVersion\RunOnce",
                    Architecture = "x86"
                }
            };
            return controlKeyValues;
        }
    }
}
