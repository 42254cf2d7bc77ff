/*
 * Runs gpresult once for the User scope and once for the Computer scope through cmd.exe,
 * redirecting each report into a text file in the collector's storage. Collect then adds every
 * file in the storage folder to the report manifest. PoliciesCollected counts the launches that
 * did not throw.
 */
using SyraRex;
using CydaVan.ReportDetails.Writers;
using CydaVan.Settings;
using CydaVan.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class GroupPolicies : DataCollector
    {
        public int PoliciesCollected { get; set; }
        /// <summary>
        /// Each value becomes gpresult's /scope argument and the output file's prefix, which gives
        /// UserPolicies.txt and ComputerPolicies.txt.
        /// </summary>
        private readonly string[] m_policyScopes = new[] { @"User", @"Computer" };
        public GroupPolicies(CollectorSettings settings)
            :  base(settings)
        {
            
        }
       
        public override void Collect(IReport report)
        {
            Logging.FSLogInformation(Logger.General, "Starting Group Policies Collection.");
            if (!CreateStorage(report.RootPath))
            {
                return;
            }
            CollectGroupPolicies();

            var output = DirectoryHelper.GetFilesCollected(this.StoragePath);
            report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(output));
            Logging.FSLogInformation(Logger.General, "Group Policies Collection Completed.");
        }

        void CollectGroupPolicies()
        {
            foreach (var policyScope in m_policyScopes)
            {
                LaunchCmdProcess(GetGroupPolicyProcessInfo(policyScope));
            }
        }

        void LaunchCmdProcess(ProcessStartInfo process)
        {
            try
            {
                // The wait is capped at 5 seconds, and the return value is not checked, so the
                // counter goes up whether or not gpresult has exited.
                const int timeout = 5000;
                using (Process gpResult = System.Diagnostics.Process.Start(process))
                {
                    gpResult.WaitForExit(timeout);
                }
                PoliciesCollected++;
            }
            catch (Exception e)
            {
                // A launch failure is logged, and the loop goes on with the next scope.
                Logging.FSLogError(Logger.General, "Unable to collect Group Policies:\nError Message: {0}", e);
            }
        }

        ProcessStartInfo GetGroupPolicyProcessInfo(string scope)
        {
            var fileName = $@"{scope}Policies.txt";
            return new ProcessStartInfo()
            {
                FileName = "cmd.exe",
                Arguments = $@"/C gpresult /scope {scope} /z > ""{Path.Combine(StoragePath, fileName)}""",
                UseShellExecute = false,
                CreateNoWindow = true
            };
        }
    }
}
