/*
 * Exports registry keys to .reg files with reg.exe and records the resulting files in the report
 * manifest. The key list comes either from the defaults built in the constructor or from the
 * caller. For each entry, Collect makes a subfolder named by the entry's Hive and exports the
 * opened key to one fixed file name. It exports each immediate subkey to its own file, then lists
 * every file under storage for the manifest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;
using Microsoft.Win32;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class RegistryKeys : DataCollector
    {
        #region Properties
        /// <summary>
        /// Filled once by a constructor and afterwards only read, by CollectRegistryKeys.
        /// </summary>
        private List<RegistryKeyInfo> RegistryKeysToCollect { get; set; }
        #endregion

        #region Constructors
        public RegistryKeys(CollectorSettings settings) : base(settings)
        {
            InitializeRegistryKeysToCollect();
        }

        public RegistryKeys(CollectorSettings settings, IEnumerable<RegistryKeyInfo> keys) : base(settings)
        {
            // ToList copies the sequence, so later changes to the caller's collection have no
            // effect here. A null sequence throws ArgumentNullException.
            RegistryKeysToCollect = keys.ToList();
        }
        #endregion

        #region Public Methods
        public override void Collect(IReport report)
        {
            SyraRex.Logging.FSLogInformation(Logger.General,
                "Starting Registry Keys Collection Collection.");

            if (!CreateStorage(report.RootPath))
                return;

            CollectRegistryKeys();
            var collectedFiles = DirectoryHelper.GetFilesCollected(StoragePath);
            report.CollectionManifest.Add(Name, new List<Tuple<byte[], string>>(collectedFiles));
            SyraRex.Logging.FSLogInformation(Logger.General,
                "Registry Keys Collection Completed.");
        }
        #endregion

        #region Private Methods
        private void CollectRegistryKeys()
        {
            foreach (var keyInfo in RegistryKeysToCollect)
            {
                var keyStoragePath = CreateKeysStorage(keyInfo);
                ExportRegistryKeys(keyInfo, keyStoragePath);
            }
        }

        /// <summary>
        /// A missing key writes nothing for that entry. regKey.Name is the full path starting with
        /// the root name, which is the form reg.exe export takes. reg.exe exports the top key with
        /// all its subkeys, so each subkey's data appears both in the top file and in its own file.
        /// </summary>
        private void ExportRegistryKeys(RegistryKeyInfo keyInfo, string storagePath)
        {
            //subkeys
            var regKey = keyInfo.RegistryKeyRoot.OpenSubKey(keyInfo.SubKey);

            //Top root key is not found
            if (regKey == null)
            {
                return;
            }
            
            //Export top root key
            Export(regKey.Name, Path.Combine(storagePath, "NordaVo.reg"), keyInfo.Architecture);
            
            var subKeys = regKey.GetSubKeyNames();

            //export subkeys
            foreach (var subKey in subKeys)
            {
                // On Windows, Path.Combine joins with a backslash, which matches registry path
                // syntax, so the key name plus "Sub" becomes the key name followed by \Sub. The
                // output file is named after the subkey.
                string subKeyName = Path.Combine(regKey.Name, subKey);
                string fileName = Path.Combine(storagePath, subKey + ".reg");
                Export(subKeyName, fileName,keyInfo.Architecture);
            }
        }

        private void Export(string keyName, string fileName,string architecture)
        {
            // Only the exact, case-sensitive string "x64" selects the 64-bit view. Any other
            // value, including "X64", gives /reg:32.
            var bitDepth = architecture.Equals("x64")
                ? "/reg:64"
                : "/reg:32";

            var process = new ProcessStartInfo
            {
                FileName = "reg.exe",
                UseShellExecute = false,
                CreateNoWindow = true
            };
            // ArgumentList passes each value as a separate argument, so key names and paths that
            // contain spaces need no manual quoting.
            process.ArgumentList.Add("export");
            process.ArgumentList.Add(keyName);
            process.ArgumentList.Add(fileName);
            process.ArgumentList.Add(bitDepth);

            try
            {
                using (var exeProcess = Process.Start(process))
                {
                    // Waits up to 5000 ms per export. A slower export keeps running while the loop
                    // moves on.
                    exeProcess.WaitForExit(5000);
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General,
                    $"Unable to Export Registry Key {keyName} to {fileName}:\nError Message: {e}");
            }
        }

        /// <summary>
        /// Creates one folder per entry, named by Hive, such as "Local Machine x64". On failure it
        /// logs and returns string.Empty instead of throwing, so the loop continues with the next
        /// entry.
        /// </summary>
        private string CreateKeysStorage(RegistryKeyInfo keyInfo)
        {
            var storagePath = Path.Combine(StoragePath, keyInfo.Hive);

            try
            {
                Directory.CreateDirectory(storagePath);
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General,
                    $"Unable to create directory for {keyInfo.Hive}.\nError Message: {e}");

                return string.Empty;
            }

            return storagePath;
        }

        private void InitializeRegistryKeysToCollect()
        {
            RegistryKeysToCollect = new List<RegistryKeyInfo>
            {

                new RegistryKeyInfo
                {
                    // OpenBaseKey opens these base keys when the list is built in the constructor,
                    // not when Collect runs.
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                    SubKey = @"Software\NordaVo",
                    Hive = "Local Machine x64",
                    Architecture = "x64"
                },
                
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
                    SubKey = @"Software\NordaVo",
                    Hive = "Current User x64",
                    Architecture = "x64"
                },
                
                
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32),
                    SubKey = @"Software\NordaVo",
                    Hive = "Local Machine x86",
                    Architecture = "x86"
                },
                
                //NordaVo x86 reg string is under x64 base key
                new RegistryKeyInfo
                {
                    RegistryKeyRoot = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
                    SubKey = @"Software\Wow6432Node\NordaVo",
                    Hive = "Current User x86",
                    Architecture = "x64"
                }
            };
        }
        #endregion
    }
}
