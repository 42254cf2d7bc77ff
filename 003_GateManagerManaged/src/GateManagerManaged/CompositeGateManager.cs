namespace GateManagerManaged
{
    /// <summary>
    /// The Gate Manager that a window works with: the product's own (primary) Gate Manager together with the
    /// Gate Managers of its dependent products (GateManagerConfig.DependentProducts) that are running, so that
    /// one dialog shows and changes the feature gates of all of them.
    /// </summary>
    internal sealed class CompositeGateManager : IDisposable
    {
        private readonly List<GateManager> _gateManagers = new List<GateManager>();
        private readonly List<GateManager> _dependentGateManagers = new List<GateManager>();

        public CompositeGateManager(GateManager primaryGateManager)
        {
            PrimaryGateManager = primaryGateManager;
            _gateManagers.Add(primaryGateManager);

            var dependentProducts = primaryGateManager.GateManagerConfig?.DependentProducts ?? new List<string>();
            foreach (var product in dependentProducts)
            {
                // Holds a reference to the dependent product's Gate Manager until Dispose.
                var gateManager = GateManagerFactory.Instance.QueryInstance(product, null);
                if (gateManager == null)
                {
                    continue;
                }
                if (_gateManagers.Contains(gateManager))
                {
                    GateManagerFactory.Instance.ReleaseInstance(gateManager);
                    continue;
                }
                _dependentGateManagers.Add(gateManager);
                _gateManagers.Add(gateManager);
            }

            foreach (var gateManager in _gateManagers)
            {
                gateManager.ComplexFeatureGateStateChanged += OnComplexFeatureGateStateChanged;
            }
        }

        public GateManager PrimaryGateManager { get; }

        public event Action<ComplexFeatureGate> ComplexFeatureGateStateChanged;

        /// <summary>The feature gates of all the Gate Managers; the primary's gate wins for an ID found twice.</summary>
        public IReadOnlyDictionary<string, ComplexFeatureGate> GetComplexFeatureGatesCopy(bool eapFeaturesOnly, bool overridableFeaturesOnly)
        {
            var complexFeatureGates = new Dictionary<string, ComplexFeatureGate>();
            foreach (var gateManager in _gateManagers)
            {
                foreach (var complexFeatureGate in gateManager.GetComplexFeatureGatesCopy(eapFeaturesOnly, overridableFeaturesOnly))
                {
                    complexFeatureGates.TryAdd(complexFeatureGate.Key, complexFeatureGate.Value);
                }
            }
            return complexFeatureGates;
        }

        /// <summary>Overrides the gate in the Gate Manager that owns it.</summary>
        public void OverrideFeatureGate(string featureId, bool? userEnabled)
        {
            var owner = _gateManagers.FirstOrDefault(gateManager => gateManager.GetComplexFeatureGatesCopy(false, false).ContainsKey(featureId));
            owner?.OverrideFeatureGate(featureId, userEnabled);
        }

        public Task SendTelemetryAsync(GateManagerTelemetryReasons reason, bool eapFeaturesOnly, bool overridableFeaturesOnly)
        {
            return Task.WhenAll(_gateManagers.Select(gateManager => gateManager.SendTelemetryAsync(reason, eapFeaturesOnly, overridableFeaturesOnly)));
        }

        public bool IsRestartRequired => _gateManagers.Any(gateManager => gateManager.IsRestartRequired);

        public void Dispose()
        {
            foreach (var gateManager in _gateManagers)
            {
                gateManager.ComplexFeatureGateStateChanged -= OnComplexFeatureGateStateChanged;
            }
            foreach (var gateManager in _dependentGateManagers)
            {
                GateManagerFactory.Instance.ReleaseInstance(gateManager);
            }
            _dependentGateManagers.Clear();
            _gateManagers.Clear();
        }

        private void OnComplexFeatureGateStateChanged(ComplexFeatureGate complexFeatureGate)
        {
            ComplexFeatureGateStateChanged?.Invoke(complexFeatureGate);
        }
    }
}
