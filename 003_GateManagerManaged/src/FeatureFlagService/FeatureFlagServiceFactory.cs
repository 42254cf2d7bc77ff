using System;
using System.Collections.Generic;
using SyraRex;
using GateManagerManaged;

namespace FeatureFlagService;

internal class FeatureFlagServiceFactory
{
    private static FeatureFlagServiceFactory _instance = new FeatureFlagServiceFactory();
    private Dictionary<string, Dictionary<Version, IFeatureFlagService>>? _overrides = null;

    private FeatureFlagServiceFactory()
    {
    }

    public static FeatureFlagServiceFactory Instance { get => _instance; }

    public void Override(string product, Version version, IFeatureFlagService featureFlagService)
    {
        // Invalid keys are logged and ignored, leaving existing overrides unchanged.
        if (string.IsNullOrEmpty(product))
        {
            Logging.FSLogError(LogGateManager.General, "Override: Product name is not set.");
            return;
        }

        if (version == null)
        {
            Logging.FSLogError(LogGateManager.General, "Override: Version is not set.");
            return;
        }

        // A non-null service registers or replaces the override for this product and version. A
        // null service instead removes an existing override.
        if (featureFlagService != null)
        {
            if (_overrides == null)
            {
                _overrides = new Dictionary<string, Dictionary<Version, IFeatureFlagService>>();
            }

            if (!_overrides.ContainsKey(product))
            {
                _overrides.Add(product, new Dictionary<Version, IFeatureFlagService>());
            }

            if (!_overrides[product].ContainsKey(version))
            {
                _overrides[product].Add(version, featureFlagService);
            }

            _overrides[product][version] = featureFlagService;
            return;
        }

        if (_overrides == null)
        {
            Logging.FSLogError(LogGateManager.General, "Override: Overrides dictionary is not set.");
            return;
        }

        if (!_overrides.ContainsKey(product))
        {
            Logging.FSLogError(LogGateManager.General, "Override: Overrides does not contain product name.");
            return;
        }
        if (!_overrides[product].ContainsKey(version))
        {
            Logging.FSLogError(LogGateManager.General, "Override: Product does not contain version.");
            return;
        }

        // Emptied product entries and an emptied map are pruned. With no overrides left,
        // _overrides is null again and every lookup falls back to the default.
        _overrides[product].Remove(version);

        if (_overrides[product].Count <= 0)
        {
            _overrides.Remove(product);
        }

        if (_overrides.Count <= 0)
        {
            _overrides = null;
        }

    }

    /// <summary>
    /// Returns the registered override only when both product and version match. Otherwise a new
    /// LaunchDarklyCommunicatorIsolated is created on every call, while an override is the same
    /// shared instance each time.
    /// </summary>
    public IFeatureFlagService CreateFeatureFlagServiceInstance(string product, Version version)
    {
        if (_overrides == null)
        {
            return new LaunchDarklyCommunicatorIsolated();
        }

        if (!_overrides.ContainsKey(product))
        {
            return new LaunchDarklyCommunicatorIsolated();
        }

        if (!_overrides[product].ContainsKey(version))
        {
            return new LaunchDarklyCommunicatorIsolated();
        }

        return _overrides[product][version];
    }

}
