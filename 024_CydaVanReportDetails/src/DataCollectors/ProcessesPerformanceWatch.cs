/*
 * Samples per-process CPU usage through the Windows "Process" performance counters. A static table
 * maps each process ID to a "% Processor Time" counter. Initialize fills it and takes a first
 * baseline reading for each counter. GetProcessCpuUsage then reads the change since the previous
 * read and scales it by the number of cores. Dispose releases every counter and clears the
 * singleton, so Instance builds a fresh one.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SyraRex;

namespace CydaVan.ReportDetails.DataCollectors
{
    /// <summary>
    /// Used for monitoring purpose, due to the nature of percent processor usage counter return 0
    /// for new process Initialize is called towards the beginning of process execution.
    /// After a cool down period, process percentage usage will be ready to be accessed.
    /// </summary>
    public sealed class ProcessesPerformanceWatch : System.IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Static and keyed by process ID; Add throws on a duplicate ID, which the catch in
        /// Initialize logs.
        /// </summary>
        private static readonly Dictionary<int, PerformanceCounter> m_processesPerformanceCounters =
            new Dictionary<int, PerformanceCounter>();

        private static ProcessesPerformanceWatch m_instance;
        private bool m_disposed;
        #endregion

        #region Constructors 
        private ProcessesPerformanceWatch()
        {
        }
        #endregion

        #region Properties
        public static ProcessesPerformanceWatch Instance
        {
            get
            {
                if (m_instance != null)
                    return m_instance;

                // Created on first access; after Dispose sets this to null, the next access
                // creates a new instance.
                m_instance = new ProcessesPerformanceWatch();
                return m_instance;
            }
        }
        #endregion

        #region Public Methods
        public void Initialize()
        {
            var processes = Process.GetProcesses();
            // Read once for all processes; a failure is logged with each process, as creating its counter fails too.
            var instanceNames = new System.Lazy<string[]>(() => new PerformanceCounterCategory("Process").GetInstanceNames());
            foreach (var process in processes)
            {
                try
                {
                    // The resolved instance name tells apart processes sharing an executable name,
                    // such as "svchost" and "svchost#1".
                    var performanceCounter = new PerformanceCounter("Process", "% Processor Time", GetInstanceName(process, instanceNames.Value));
                    // The first read has no earlier sample and returns 0, so this call only sets
                    // the baseline.
                    performanceCounter.NextValue();
                    m_processesPerformanceCounters.Add(process.Id, performanceCounter);
                }
                catch (System.Exception e)
                {
                    SyraRex.Logging.FSLogError(Logger.General,
                        "Unable to create performance counter for {0}.\n Error Message: {1} ", process.ProcessName, e);
                }
            }
        }

        private static string GetInstanceName(Process process, string[] instanceNames)
        {
            foreach (var instanceName in instanceNames)
            {
                // The prefix test also admits the "#n" instances; the ID check below picks the
                // exact one.
                if (!instanceName.StartsWith(process.ProcessName))
                    continue;

                try
                {
                    // If the instance disappears between listing and reading, the
                    // InvalidOperationException is ignored and the search continues.
                    using (var idCounter = new PerformanceCounter("Process", "ID Process", instanceName, true))
                    {
                        if ((int)idCounter.RawValue == process.Id)
                            return instanceName;
                    }
                }
                catch (System.InvalidOperationException)
                {
                }
            }
            // Used when no instance's ID matches.
            return process.ProcessName;
        }

        public double GetProcessCpuUsage(int processId)
        {
            // Processes started after Initialize, or whose counter failed, report 0.
            if (!m_processesPerformanceCounters.ContainsKey(processId))
                return 0;

            // The counter sums across cores, so one process using all four cores reads 400, which
            // becomes 100.
            var cpuUsagePercentage = m_processesPerformanceCounters[processId].NextValue() / System.Environment.ProcessorCount;
            return cpuUsagePercentage;
        }

        public void Dispose()
        {
            if (m_disposed)
                return;

            foreach (var processesPerformanceCounter in m_processesPerformanceCounters)
            {
                processesPerformanceCounter.Value.Dispose();
            }
            m_processesPerformanceCounters.Clear();
            m_instance = null;

            System.GC.SuppressFinalize(this);

            m_disposed = true;
        }
        #endregion
    }
}
