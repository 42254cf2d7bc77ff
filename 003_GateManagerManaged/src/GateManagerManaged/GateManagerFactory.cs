/*
 * Process-wide factory that hands out shared GateManager instances, one per matching product and
 * version, and keeps a reference count on each one. CreateInstance holds a lock on the collection
 * while it looks up an existing manager, so two threads cannot both create one for the same
 * product. A lookup that finds a match bumps that manager's count. Otherwise a new manager is
 * built, initialized and stored with a count of 1. ReleaseInstance lowers the count and destroys
 * the manager once the count reaches zero. When the first manager in the process is created for an
 * online, interactive user, a background feature-gate query is also started.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SyraRex;

using Exc = System.Exception;

namespace GateManagerManaged
{
    /// <summary>
    /// Thread-safe list of live managers with their configs; every method locks the inner list, so
    /// each single call is atomic.
    /// </summary>
    class GateManagerCollection
    {
        private readonly List<GateManagerInfo> _gateManagers = new List<GateManagerInfo>();

        public GateManagerCollection() { }

        /// <summary>
        /// Stores a new entry with reference count 1 and never checks for duplicates; a null
        /// manager or config is logged and rejected with false.
        /// </summary>
        public bool AddGateManager(GateManager gateManager, GateManagerConfig config)
        {
            if (gateManager == null || config == null)
            {
                Logging.FSLogError(LogGateManager.General, "AddGateManager: Gate Manager or Gate Manager Config is not set.");
                return false;
            }

            lock (_gateManagers)
            {
                _gateManagers.Add(new GateManagerInfo(gateManager, config));
            }
            return true;
        }

        /// <summary>
        /// Returns the first stored manager whose IsForProduct accepts the product and version, and
        /// counts the caller as a new holder; returns null when none matches, without changing any
        /// count.
        /// </summary>
        public GateManager QueryGateManager(string product, Version version)
        {
            lock (_gateManagers)
            {
                foreach (var item in _gateManagers)
                {
                    if (item.GateManager.IsForProduct(product, version))
                    {
                        item.IncrementRefCount();
                        return item.GateManager;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when this call dropped the last reference and removed the entry. It
        /// returns false both while other holders remain and when the manager is not in the list.
        /// </summary>
        public bool ReleaseGateManager(GateManager gateManager)
        {
            if (gateManager == null)
            {
                Logging.FSLogError(LogGateManager.General, "ReleaseGateManager: Gate Manager is not set.");
                return false;
            }

            lock (_gateManagers)
            {
                for (int i = 0; i < _gateManagers.Count; i++)
                {
                    GateManagerInfo item = _gateManagers[i];
                    if (item.GateManager == gateManager)
                    {
                        // Example: a manager created once and queried once has count 2; the first
                        // release leaves 1 and returns false, and the second leaves 0, so the
                        // entry is removed.
                        if (0 < item.DecrementRefCount())
                        {
                            return false;
                        }
                        _gateManagers.RemoveAt(i);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Empties the collection without touching reference counts or destroying anything, and
        /// hands the removed managers back to the caller.
        /// </summary>
        public List<GateManager> RemoveAll()
        {
            List<GateManager> gateManagers = new List<GateManager>();
            lock (_gateManagers)
            {
                foreach (var item in _gateManagers)
                    gateManagers.Add(item.GateManager);
                _gateManagers.Clear();
            }
            return gateManagers;
        }

        public bool IsEmpty()
        {
            lock (_gateManagers)
                return _gateManagers.Count == 0;
        }
    }

    class GateManagerInfo
    {
        /// <summary>
        /// Starts at 1 because an entry is only created for the caller that just built the manager.
        /// </summary>
        private int _refCount = 1;
        public GateManagerInfo(GateManager gateManager, GateManagerConfig config)
        { 
            GateManager = gateManager;
            Config = config;
        }

        public GateManager GateManager { get; private set; }
        public GateManagerConfig Config { get; private set; }

        public int IncrementRefCount()
        {
            int refCount;
            lock (this)
            {
                refCount = ++_refCount;
            }
            return refCount;
        }

        public int DecrementRefCount()
        {
            int refCount;
            lock (this)
            {
                refCount = --_refCount;
            }
            return refCount;
        }
    }
    //-------------------------------------------------------------------------
    // GateManager Factory
    public class GateManagerFactory
    {
        /// <summary>
        /// Factory-level lock target used to make query-then-create atomic; the collection still
        /// takes its own inner lock on each call.
        /// </summary>
        private readonly GateManagerCollection _gateManagerCollection = new GateManagerCollection();
        /// <summary>
        /// Created eagerly by the static initializer, so Instance is never null.
        /// </summary>
        private static GateManagerFactory _instance = new GateManagerFactory();

        private GateManagerFactory() { }
        public static GateManagerFactory Instance => _instance;

        public GateManager CreateInstance(GateManagerConfig gateManagerConfig, bool isInteractiveUser)
        {
            if (gateManagerConfig == null)
            {
                Logging.FSLogError(LogGateManager.General, "GateManagerConfig is not set.");
                return null;
            }

            LogGateManagerConfig(gateManagerConfig);

            GateManager gateManager = null;
            bool isFirstGateManager = false;
            lock (_gateManagerCollection) // Prevent other thead from creating GM at the same time
            {
                // Reuses an existing manager, whose count has already been incremented, so the
                // caller must release it like a newly created one.
                gateManager = QueryInstance(gateManagerConfig.Product, gateManagerConfig.Version);
                if (gateManager != null)
                {
                    Logging.FSLogInformation(LogGateManager.General, "Attached to existing GateManager for the specified product.");
                    return gateManager;
                }

                // Taken before the add, so it is true only for the caller that fills an empty
                // collection.
                isFirstGateManager = _gateManagerCollection.IsEmpty();

                gateManager = new GateManager(isInteractiveUser); // Interactive user can display UI to modify feature gates while not interactive user should not.
                // A failed initialization returns null without adding anything, so nothing is left
                // to release.
                if (!gateManager.Initialize(gateManagerConfig))
                {
                    return null;
                }

                if (!_gateManagerCollection.AddGateManager(gateManager, gateManagerConfig))
                {
                    gateManager.Destroy();
                    return null;
                }

                Logging.FSLogInformation(LogGateManager.General, "New GateManager has been created and initialized.");
            }

            // Runs outside the lock so the background query does not hold up other callers of the
            // factory.
            if (isFirstGateManager &&                      // Only want to issue dll query for first GM in proc space
                GateManager.AsyncQueryFeatureGateService && // Service query async
                gateManagerConfig.IsOnline &&              // Running online
                isInteractiveUser)                         // Interative user
            {
                // Use async because gated feature implementation shouldn't be delayed if online server is down because
                // FeatureGateService has a long timeout before it gives up the request.
                Task.Run(() =>
                {
                    // If false creates a non-associated GM instance, else returns an assocaited GM instance. Nothing to do with GM instance
                    // so it will be destroyed automatically.
                    using var issueOnlineRequest = new GateManagerFeatureGates(isOnline: true, isInteractiveUser);
                });
            }

            return gateManager;
        }

        // Return a shared instance which increases ref count
        internal GateManager QueryInstance(string product, Version version)
        {
            lock (_gateManagerCollection)
            {
                return _gateManagerCollection.QueryGateManager(product, version);
            }
        }

        public bool ReleaseInstance(GateManager gateManager)
        {
            if (gateManager == null)
            {
                Logging.FSLog(LogGateManager.General, "GateManager is null. Not Releasing instance.");
                return false;
            }

            // A false from the collection, meaning other holders remain, maps to true without
            // destroying. Only the final release returns Destroy's result.
            return !_gateManagerCollection.ReleaseGateManager(gateManager) ? true : gateManager.Destroy();
        }

        /// <summary>
        /// Logs the config summary and then one line per feature gate. This enumerates FeatureGates
        /// directly, so a null list would throw here before any manager is created.
        /// </summary>
        private void LogGateManagerConfig(GateManagerConfig gateManagerConfig)
        {
            string msg = string.Format("Initialize GateManager - product={0}, version={1}, pid={2}, loacle={3}, online={4}",
                                        gateManagerConfig.Product, gateManagerConfig.Version, gateManagerConfig.ProcessId, gateManagerConfig.Locale, gateManagerConfig.IsOnline);
            Logging.FSLogInformation(LogGateManager.General, msg);

            var featureGates = gateManagerConfig.FeatureGates;

            foreach (var item in featureGates)
            {
                Logging.FSLogInformation(LogGateManager.General, $"FeatureGate - {item.FeatureId}, {item.FeatureStyle}");
            }
        }
    }
}
