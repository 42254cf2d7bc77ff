/*
 * Tests the managed Gate Manager against local files instead of services. GateTestFiles writes a
 * flag-values file and a service-definitions file in a temporary folder and points environment
 * variables at them and at a telemetry file. On Dispose it removes all of these, along with the
 * settings and diagnostics files of each config it made. Each test builds configs through it,
 * creates managers with GateManagerFactory, rewrites the flag file to change flags while a manager
 * runs, and polls with WaitFor where the effect arrives later. A product's manager is shared
 * between Creates and must be released once per Create.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using System.Text.Json;
using System.Threading;
using FeatureFlagService;
using GateManagerClient;
using GateManagerManaged;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The flag file, the service-definitions file and the telemetry file of one test, named by the settings
    /// (environment variables) the stand-ins read. Tests that set them run one at a time in the "FeatureGates" collection.
    /// </summary>
    internal sealed class GateTestFiles : IDisposable
    {
        /// <summary>
        /// Every config made through Config, kept so Dispose can delete the files of its product
        /// and version. Dispose reads Version only then, so a version changed after Config (as to
        /// 7.1 below) is the one cleaned up.
        /// </summary>
        private readonly List<GateManagerConfig> _configs = new List<GateManagerConfig>();

        /// <summary>
        /// Products written into the definitions file so far; each Define rewrites the whole file
        /// from this list.
        /// </summary>
        private readonly List<string> _definedProducts = new List<string>();

        public GateTestFiles(string flagValuesJson, params string[] definedProducts)
        {
            // With no products given, the definitions file doesn't exist until the first Config or
            // Define call writes it.
            Directory = System.IO.Directory.CreateTempSubdirectory("gates").FullName;
            FlagFile = Path.Combine(Directory, "flags.json");
            TelemetryFile = Path.Combine(Directory, "telemetry.jsonl");
            foreach (string product in definedProducts)
                Define(product);
            WriteFlags(flagValuesJson);
            Environment.SetEnvironmentVariable("LAUNCHDARKLY_FLAG_FILE", FlagFile);
            Environment.SetEnvironmentVariable("SERVICE_DEFINITIONS_FILE", Path.Combine(Directory, "definitions.json"));
            Environment.SetEnvironmentVariable("MANAGED_TELEMETRY_FILE", TelemetryFile);
        }

        public string Directory { get; }
        public string FlagFile { get; }
        public string TelemetryFile { get; }

        /// <summary>Adds the product's feature-gate service (its mobile key) to the service definitions.</summary>
        public void Define(string product)
        {
            _definedProducts.Add(product);
            // Example: products JAWS and TestX give a FeatureGatesServices array of two objects,
            // {"Product":"JAWS","ServiceName":"JAWS gates","MobileKey":"mob-JAWS"} and the same
            // for TestX, inside a Production object.
            string definitions = string.Join(",", _definedProducts.Select(p => $"{{\"Product\":\"{p}\",\"ServiceName\":\"{p} gates\",\"MobileKey\":\"mob-{p}\"}}"));
            File.WriteAllText(Path.Combine(Directory, "definitions.json"), $"{{\"Production\":{{\"FeatureGatesServices\":[{definitions}]}}}}");
        }

        /// <summary>
        /// The values are wrapped as {"flagValues": ...}; rewriting this file while a manager runs
        /// is how the tests change a flag live.
        /// </summary>
        public void WriteFlags(string flagValuesJson) => File.WriteAllText(FlagFile, $"{{\"flagValues\":{flagValuesJson}}}");

        /// <summary>A product name of its own for this test run ("Test..." names use their own service definition).</summary>
        public static string NewProduct(string name) => $"Test{name}{Guid.NewGuid():N}".Substring(0, 24);

        /// <summary>
        /// Version 1.0 and en-US are fixed here, and callers change them on the returned object.
        /// The config is registered for cleanup and its product is defined, so no separate Define
        /// is needed.
        /// </summary>
        public GateManagerConfig Config(string product, bool isOnline, params FeatureGate[] gates)
        {
            var config = new GateManagerConfig()
            {
                Product = product,
                Version = new Version(1, 0),
                IsOnline = isOnline,
                Locale = new CultureInfo("en-US"),
                FeatureGates = gates.ToList(),
            };
            _configs.Add(config);
            Define(product);
            return config;
        }

        /// <summary>
        /// One JsonElement per line of the file; Clone detaches each element from its JsonDocument.
        /// A missing file means no data points were written, so the list is empty.
        /// </summary>
        public List<JsonElement> TelemetryLines()
            => File.Exists(TelemetryFile)
                ? File.ReadAllLines(TelemetryFile).Select(line => JsonDocument.Parse(line).RootElement.Clone()).ToList()
                : new List<JsonElement>();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LAUNCHDARKLY_FLAG_FILE", null);
            Environment.SetEnvironmentVariable("SERVICE_DEFINITIONS_FILE", null);
            Environment.SetEnvironmentVariable("MANAGED_TELEMETRY_FILE", null);
            foreach (var (product, version) in _configs.Select(c => (c.Product, c.Version)))
            {
                File.Delete(FeatureGateSettingsFactory.GetSettingsFilePath(product, version, true));
                File.Delete(FeatureGateSettingsFactory.GetSettingsFilePath(product, version, false));
                File.Delete(FeatureGatesDiagnostics.GetDiagnosticsFilePath(product, version, true));
            }
            System.IO.Directory.Delete(Directory, true);
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Up to 200 checks 50 ms apart, about 10 seconds in all, then one last check gives the
            // result, so a condition that turns true during the final sleep still passes.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }
    }

    /// <summary>
    /// Keeps one offline Gate Manager for the whole collection, so that no test's manager is the process's first one
    /// (the first one starts the "GateManager" product's manager in the background, which would outlive the test).
    /// </summary>
    public sealed class GateManagerAnchor : IDisposable
    {
        private readonly GateManager _anchor = GateManagerFactory.Instance.CreateInstance(
            new GateManagerConfig() { Product = "TestAnchorOffline", Version = new Version(1, 0), IsOnline = false }, isInteractiveUser: false);

        public void Dispose() => GateManagerFactory.Instance.ReleaseInstance(_anchor);
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another and creates the GateManagerAnchor
    /// fixture once for them all, disposing it after the last test.
    /// </summary>
    [CollectionDefinition("FeatureGates")]
    public sealed class FeatureGatesCollection : ICollectionFixture<GateManagerAnchor> { }

    internal sealed class RecordingCallback : IGateManagerCallback
    {
        /// <summary>
        /// Filled from whatever thread raises the callback and read through Saw under the same
        /// lock.
        /// </summary>
        public readonly List<(string FeatureId, bool IsEnabled)> FeatureStateChanges = new List<(string, bool)>();
        public void Restart() { }
        public void OnInitializationFinished(bool success) { }
        public void OnFeatureStateChanged(string featureId, bool isEnabled) { lock (FeatureStateChanges) FeatureStateChanges.Add((featureId, isEnabled)); }
        public void OnUIStateChanged(UIType uiType, nint hWnd, bool visible) { }
        public bool Saw(string featureId, bool isEnabled) { lock (FeatureStateChanges) return FeatureStateChanges.Contains((featureId, isEnabled)); }
    }

    [Collection("FeatureGates")]
    public class P003GateManagerTests
    {
        /// <summary>
        /// Every test manager is for an interactive user; the anchor is the only non-interactive
        /// one.
        /// </summary>
        private static GateManager Create(GateManagerConfig config) => GateManagerFactory.Instance.CreateInstance(config, isInteractiveUser: true);

        [Fact]
        public void GateManagerCombinesDefaultsUserSettingsAndFlagFileAndWritesItsJson()
        {
            // Flag values: P.ServiceOff off, E.ServiceOn and E.NeedsOptIn on; the other gates have
            // no flag at all.
            using var files = new GateTestFiles("{\"P.ServiceOff\":false,\"E.ServiceOn\":true,\"E.NeedsOptIn\":true}");
            // NewProduct keeps 24 characters: "TestStates" plus the first 14 hex digits of a new
            // Guid, so each run gets a product of its own.
            string product = GateTestFiles.NewProduct("States");
            var config = files.Config(product, true,
                new FeatureGate("P.DefaultOn", PredefinedFeatureStyles.ProductionFeatureStyle),
                new FeatureGate("P.ServiceOff", PredefinedFeatureStyles.ProductionFeatureStyle),
                new FeatureGate("P.UserOn", PredefinedFeatureStyles.ProductionDisabledFeatureStyle),
                new FeatureGate("E.ServiceOn", PredefinedFeatureStyles.EAPEnabledFeatureStyle),
                new FeatureGate("E.NeedsOptIn", PredefinedFeatureStyles.EAPFeatureStyle),
                new FeatureGate("E.NoService", PredefinedFeatureStyles.EAPEnabledFeatureStyle),
                new FeatureGate("E.Forced", PredefinedFeatureStyles.EAPEnabledFeatureStyle));
            // The user's settings of an earlier version: a user override and a forced-visible EAP feature.
            string settingsFile = FeatureGateSettingsFactory.GetSettingsFilePath(product, config.Version, true);
            // The settings folder may not exist before this product's first manager, so it is
            // created before the earlier settings are written.
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            File.WriteAllText(settingsFile, "{\"Version\":\"0.9\",\"FeatureGates\":{\"P.UserOn\":{\"UserEnabled\":true},\"E.Forced\":{\"ForceVisible\":true}}}");

            var gateManager = Create(config);
            // Read before the release, because a released manager no longer knows its gates.
            var enabled = config.FeatureGates.ToDictionary(g => g.FeatureId, g => gateManager.IsFeatureEnabledExternal(g.FeatureId));
            GateManagerFactory.Instance.ReleaseInstance(gateManager);

            // Expected by gate: production is on unless its flag is off, and the disabled
            // production style needs UserEnabled. An EAP-enabled gate needs a true flag unless
            // ForceVisible is set, and E.NoService has no flag. The plain EAP style stays off even
            // with its flag on.
            Assert.True(enabled["P.DefaultOn"]);
            Assert.False(enabled["P.ServiceOff"]);
            Assert.True(enabled["P.UserOn"]);
            Assert.True(enabled["E.ServiceOn"]);
            Assert.False(enabled["E.NeedsOptIn"]);
            Assert.False(enabled["E.NoService"]);
            Assert.True(enabled["E.Forced"]);
            Assert.False(gateManager.IsFeatureEnabledExternal("P.DefaultOn")); // released: the manager knows no gate now

            using var settings = JsonDocument.Parse(File.ReadAllText(settingsFile));
            // The settings file is rewritten with the config's 1.0 in place of 0.9. It records
            // each flag as ServiceEnabled and keeps the user's UserEnabled.
            Assert.Equal("1.0", settings.RootElement.GetProperty("Version").GetString());
            var gates = settings.RootElement.GetProperty("FeatureGates");
            Assert.True(gates.GetProperty("E.ServiceOn").GetProperty("ServiceEnabled").GetBoolean());
            Assert.False(gates.GetProperty("P.ServiceOff").GetProperty("ServiceEnabled").GetBoolean());
            Assert.True(gates.GetProperty("P.UserOn").GetProperty("UserEnabled").GetBoolean());
            using var diagnostics = JsonDocument.Parse(File.ReadAllText(FeatureGatesDiagnostics.GetDiagnosticsFilePath(product, config.Version, true)));
            Assert.True(diagnostics.RootElement.GetProperty("IsOnline").GetBoolean());
            // The diagnostics file lists exactly the four gates found enabled above, compared in
            // ordinal order.
            Assert.Equal(new[] { "E.Forced", "E.ServiceOn", "P.DefaultOn", "P.UserOn" },
                diagnostics.RootElement.GetProperty("FeatureGates").EnumerateObject().Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void LiveFlagChangeReachesRealTimeGatesAndCallbacksWhileQueriedGatesKeepTheirValue()
        {
            // R.Live uses the real-time production style and F.Frozen the plain one; both start
            // off.
            using var files = new GateTestFiles("{\"R.Live\":false,\"F.Frozen\":false}");
            var config = files.Config(GateTestFiles.NewProduct("Live"), true,
                new FeatureGate("R.Live", PredefinedFeatureStyles.ProductionRealTimeFeatureStyle),
                new FeatureGate("F.Frozen", PredefinedFeatureStyles.ProductionFeatureStyle));
            var gateManager = Create(config);
            var callback = new RecordingCallback();
            Assert.True(gateManager.RegisterCallback(callback));
            Assert.False(gateManager.IsFeatureEnabledExternal("R.Live"));
            Assert.False(gateManager.IsFeatureEnabledExternal("F.Frozen"));

            files.WriteFlags("{\"R.Live\":true,\"F.Frozen\":true}");

            // The real-time gate's change reaches the callback and later queries. F.Frozen,
            // already answered as off, keeps that value, so the manager reports that a restart is
            // required and makes no callback for it.
            Assert.True(GateTestFiles.WaitFor(() => callback.Saw("R.Live", true)));
            Assert.True(gateManager.IsFeatureEnabledExternal("R.Live"));
            Assert.True(GateTestFiles.WaitFor(() => gateManager.IsRestartRequired));
            Assert.False(gateManager.IsFeatureEnabledExternal("F.Frozen"));
            Assert.DoesNotContain(callback.FeatureStateChanges, c => c.FeatureId == "F.Frozen");
            Assert.True(gateManager.UnregisterCallback(callback));
            GateManagerFactory.Instance.ReleaseInstance(gateManager);
        }

        [Fact]
        public void OverrideLocaleChangeHideAndReleaseOfASharedManager()
        {
            using var files = new GateTestFiles("{\"E.OptIn\":true}");
            var config = files.Config(GateTestFiles.NewProduct("Edit"), true,
                new FeatureGate("E.OptIn", PredefinedFeatureStyles.EAPRealTimeFeatureStyle) { DisplayName = "Opt in" },
                new FeatureGate("P.Shown", PredefinedFeatureStyles.ProductionFeatureStyle));
            var gateManager = Create(config);
            Assert.Same(gateManager, Create(config)); // one shared manager per product
            var callback = new RecordingCallback();
            gateManager.RegisterCallback(callback);
            Assert.False(gateManager.IsFeatureEnabledExternal("E.OptIn"));

            // The composite is disposed at the end of this statement; the two releases further
            // down still match the two Creates.
            using (var composite = new CompositeGateManager(gateManager))
                composite.OverrideFeatureGate("E.OptIn", true); // what the Features dialog's OK does

            // The override reaches the registered callback at once and is saved as UserEnabled in
            // the user's settings file.
            Assert.True(callback.Saw("E.OptIn", true));
            var saved = JsonDocument.Parse(File.ReadAllText(FeatureGateSettingsFactory.GetSettingsFilePath(config.Product, config.Version, true)));
            Assert.True(saved.RootElement.GetProperty("FeatureGates").GetProperty("E.OptIn").GetProperty("UserEnabled").GetBoolean());

            // A second config for the same product with a German display name; Config registers it
            // for cleanup and defines the product again.
            var german = files.Config(config.Product, true, new FeatureGate("E.OptIn", PredefinedFeatureStyles.EAPRealTimeFeatureStyle) { DisplayName = "Mitmachen" });
            german.Locale = new CultureInfo("de-DE");
            // UpdateConfiguration brings the new locale and display names into the running
            // manager.
            Assert.True(gateManager.UpdateConfiguration(german));
            Assert.Equal("de-DE", gateManager.GateManagerConfig.Locale.Name);
            Assert.Equal("Mitmachen", gateManager.GetComplexFeatureGatesCopy(false, false)["E.OptIn"].DisplayName);

            // Hiding only clears ShouldBeDisplayed and leaves the gate's state unchanged.
            gateManager.HideFeature("P.Shown", true);
            Assert.False(gateManager.GetComplexFeatureGatesCopy(false, false)["P.Shown"].ShouldBeDisplayed);
            Assert.True(gateManager.IsFeatureEnabledExternal("P.Shown")); // hidden, still on

            GateManagerFactory.Instance.ReleaseInstance(gateManager);
            Assert.True(gateManager.IsFeatureEnabledExternal("P.Shown")); // the second holder keeps it alive
            GateManagerFactory.Instance.ReleaseInstance(gateManager);
            // The second release frees the manager, which then holds no gates. The next Create
            // makes a new manager that reads the saved override back.
            Assert.Empty(gateManager.GetComplexFeatureGatesCopy(false, false));
            var next = Create(config);
            Assert.NotSame(gateManager, next);
            Assert.True(next.IsFeatureEnabledExternal("E.OptIn")); // the user's override was kept
            GateManagerFactory.Instance.ReleaseInstance(next);
        }

        [Fact]
        public void FeaturesDialogAndDiagnosticsSeeThePrimaryAndDependentProductsGates()
        {
            using var files = new GateTestFiles("{\"J.Eap\":true,\"Z.Eap\":true}");
            var jaws = files.Config(GateTestFiles.NewProduct("Jaws"), true,
                new FeatureGate("J.Eap", PredefinedFeatureStyles.EAPFeatureStyle),
                new FeatureGate("J.EapNoService", PredefinedFeatureStyles.EAPFeatureStyle),
                new FeatureGate("J.Production", PredefinedFeatureStyles.ProductionFeatureStyle));
            // Fusion lists the JAWS product as dependent, so a composite over Fusion's manager
            // also sees the JAWS gates.
            var fusion = files.Config(GateTestFiles.NewProduct("Fusion"), true, new FeatureGate("Z.Eap", PredefinedFeatureStyles.EAPFeatureStyle));
            fusion.DependentProducts = new List<string>() { jaws.Product };
            var jawsManager = Create(jaws);
            var fusionManager = Create(fusion);
            // Off, since the plain EAP style waits for the user; the same query is made again
            // after the composite is gone.
            Assert.False(jawsManager.IsFeatureEnabledExternal("J.Eap"));

            using (var composite = new CompositeGateManager(fusionManager))
            {
                Assert.Same(fusionManager, composite.PrimaryGateManager);
                // Features dialog: the EAP features the user can change; Diagnostics: every gate.
                Assert.Equal(new[] { "J.Eap", "Z.Eap" }, composite.GetComplexFeatureGatesCopy(true, true).Keys.OrderBy(k => k));
                Assert.Equal(new[] { "J.Eap", "J.EapNoService", "J.Production", "Z.Eap" }, composite.GetComplexFeatureGatesCopy(false, false).Keys.OrderBy(k => k));
                var changed = new List<string>();
                // The list is locked in the handler and in the WaitFor below, since the event may
                // arrive after the override returns.
                composite.ComplexFeatureGateStateChanged += gate => { lock (changed) changed.Add(gate.FeatureId); };

                composite.OverrideFeatureGate("J.Eap", true);

                // The override shows at once in the composite's real-time view of the gate.
                Assert.True(composite.GetComplexFeatureGatesCopy(true, true)["J.Eap"].IsEnabledRealTime);
                Assert.True(composite.IsRestartRequired); // J.Eap was asked for before: JAWS must restart
                Assert.True(GateTestFiles.WaitFor(() => { lock (changed) return changed.Contains("J.Eap"); }));
            }
            Assert.False(jawsManager.IsFeatureEnabledExternal("J.Eap")); // frozen until restart
            GateManagerFactory.Instance.ReleaseInstance(fusionManager);
            GateManagerFactory.Instance.ReleaseInstance(jawsManager); // the composite gave its reference back
            Assert.Empty(jawsManager.GetComplexFeatureGatesCopy(false, false));
        }

        [Fact]
        public void StartupAndDialogDataPointsReachTheTelemetryFile()
        {
            // JAWS is defined by the constructor and again by Config; its flag turns J.Eap's
            // service state on.
            using var files = new GateTestFiles("{\"J.Eap\":true}", "JAWS");
            var config = files.Config("JAWS", true,
                new FeatureGate("J.Eap", PredefinedFeatureStyles.EAPFeatureStyle),
                new FeatureGate("J.Production", PredefinedFeatureStyles.ProductionFeatureStyle));
            // Changed on the object Config registered, so the data points carry "7.1" and Dispose
            // deletes the 7.1 files.
            config.Version = new Version(7, 1);
            var gateManager = Create(config);
            GateManagerFactory.Instance.ReleaseInstance(gateManager); // waits for the startup telemetry

            var startup = files.TelemetryLines();
            // One startup data point per gate, two here, each carrying product, reason, version
            // and locale as strings.
            Assert.Equal(2, startup.Count);
            Assert.All(startup, line =>
            {
                Assert.Equal("JAWS", line.GetProperty("Product").GetString());
                Assert.Equal("FeatureGate", line.GetProperty("DataPoint").GetString());
                Assert.Equal("Startup", line.GetProperty("Attributes").GetProperty("Reason").GetString());
                Assert.Equal(config.Version.ToString(), line.GetProperty("Attributes").GetProperty("Version").GetString());
                Assert.Equal("en-US", line.GetProperty("Attributes").GetProperty("Locale").GetString());
            });
            var eap = startup.Single(l => l.GetProperty("Attributes").GetProperty("FeatureId").GetString() == "J.Eap").GetProperty("Attributes");
            // Attribute values are strings: J.Eap is reported as an EAP feature that is off, as
            // the plain EAP style stays off without the user.
            Assert.Equal("True", eap.GetProperty("IsEAPFeature").GetString());
            Assert.Equal("False", eap.GetProperty("IsEnabled").GetString());

            gateManager = Create(config);
            using (var composite = new CompositeGateManager(gateManager))
            {
                // Overriding a gate and then sending explicitly produces the dialog data point;
                // Wait blocks until the send has finished.
                composite.OverrideFeatureGate("J.Eap", true);
                composite.SendTelemetryAsync(GateManagerTelemetryReasons.EAPFeaturesStateChanged, true, true).Wait();
            }
            GateManagerFactory.Instance.ReleaseInstance(gateManager);

            // Reason EAPFeaturesStateChanged is expected in the file as "EAPDialog", with a single
            // line for J.Eap and none for J.Production.
            var dialog = files.TelemetryLines().Where(l => l.GetProperty("Attributes").GetProperty("Reason").GetString() == "EAPDialog").ToList();
            var attributes = Assert.Single(dialog).GetProperty("Attributes");
            Assert.Equal("J.Eap", attributes.GetProperty("FeatureId").GetString());
            Assert.Equal("True", attributes.GetProperty("IsEnabled").GetString());
        }

        [Fact]
        public void NoTelemetryOfflineOrForAProductTelemetryDoesNotKnow()
        {
            using var files = new GateTestFiles("{}");
            // Two cases, an unknown Test product online and JAWS offline, each at version 6.0;
            // each must still turn its production gate on.
            foreach (bool online in new[] { true, false })
            {
                var product = online ? GateTestFiles.NewProduct("Unknown") : "JAWS";
                var config = files.Config(product, online, new FeatureGate("P.On", PredefinedFeatureStyles.ProductionFeatureStyle));
                config.Version = new Version(6, 0);
                var gateManager = Create(config);
                Assert.True(gateManager.IsFeatureEnabledExternal("P.On"));
                GateManagerFactory.Instance.ReleaseInstance(gateManager);
            }
            // Neither case may write any data point.
            Assert.Empty(files.TelemetryLines());
        }

        [Fact]
        public void CachedServiceStateIsUsedOnlineEvenWhenTheServiceFailsButNotOffline()
        {
            string product = GateTestFiles.NewProduct("Cache");
            using var files = new GateTestFiles("{\"E.Cached\":true}");
            var gate = new FeatureGate("E.Cached", PredefinedFeatureStyles.EAPEnabledFeatureStyle);
            // Online with the flag on, the gate is on and its service state is kept for later
            // starts.
            var gateManager = Create(files.Config(product, true, gate));
            Assert.True(gateManager.IsFeatureEnabledExternal("E.Cached"));
            GateManagerFactory.Instance.ReleaseInstance(gateManager);

            // Offline, the kept state isn't used, so the EAP-enabled gate is off.
            gateManager = Create(files.Config(product, false, gate));
            Assert.False(gateManager.IsFeatureEnabledExternal("E.Cached"));
            GateManagerFactory.Instance.ReleaseInstance(gateManager);

            File.Delete(files.FlagFile); // the flag service cannot be reached
            // Online but with no flag file, the manager falls back to the kept state, and the gate
            // is on again.
            gateManager = Create(files.Config(product, true, gate));
            Assert.True(gateManager.IsFeatureEnabledExternal("E.Cached"));
            GateManagerFactory.Instance.ReleaseInstance(gateManager);
        }

        [Fact]
        public void AdminSuppressionTurnsOffItsCategoryAndHidesItFromTheDialog()
        {
            using var files = new GateTestFiles("{\"E.On\":true}");
            // GateManagerStates is static and used by every manager, so it is restored in finally;
            // the collection's one-at-a-time order keeps other tests from seeing the change.
            var states = GateManager.GateManagerStates;
            try
            {
                foreach (var suppressed in new[] { SuppressedCategories.EAPFeatures, SuppressedCategories.ProductionFeatures })
                {
                    GateManager.GateManagerStates = new GateManagerStates(SuppressedCategories.None, suppressed);
                    var gateManager = Create(files.Config(GateTestFiles.NewProduct("Admin"), true,
                        new FeatureGate("E.On", PredefinedFeatureStyles.EAPEnabledFeatureStyle),
                        new FeatureGate("P.On", PredefinedFeatureStyles.ProductionFeatureStyle)));
                    bool eapSuppressed = suppressed == SuppressedCategories.EAPFeatures;
                    // Worked both ways: EAP suppressed gives E.On off, P.On on and an empty dialog
                    // list; production suppressed gives E.On on, P.On off and E.On in the dialog.
                    Assert.Equal(!eapSuppressed, gateManager.IsFeatureEnabledExternal("E.On"));
                    Assert.Equal(eapSuppressed, gateManager.IsFeatureEnabledExternal("P.On"));
                    Assert.Equal(eapSuppressed ? new string[0] : new[] { "E.On" }, gateManager.GetComplexFeatureGatesCopy(true, true).Keys);
                    GateManagerFactory.Instance.ReleaseInstance(gateManager);
                }
            }
            finally
            {
                GateManager.GateManagerStates = states;
            }
        }

        [Fact]
        public void SecondFlagServiceIsLoadedInItsOwnContextAndAnswers()
        {
            using var files = new GateTestFiles("{\"A\":true,\"B\":false}", "TestIsolation");
            // The context passed to Initialize: product, version and locale as JSON.
            string context = new FeatureFlagServiceContext() { Product = "TestIsolation", Version = "1.0", Locale = "en-US" }.ToJSON();
            var first = FeatureFlagServiceFactory.Instance.CreateFeatureFlagServiceInstance("TestIsolation", new Version(1, 0));
            var second = FeatureFlagServiceFactory.Instance.CreateFeatureFlagServiceInstance("TestIsolation", new Version(1, 0));
            try
            {
                Assert.True(first.Initialize(context));
                Assert.True(second.Initialize(context));
                // At least one load context other than the default must hold a FeatureFlagService
                // assembly.
                Assert.Contains(AssemblyLoadContext.All, alc => alc != AssemblyLoadContext.Default &&
                    alc.Assemblies.Any(a => a.GetName().Name == "FeatureFlagService"));
                foreach (var service in new[] { first, second })
                {
                    // Flag A true gives On, B false gives Off, and C, absent from the file, gives
                    // NotDefined.
                    Assert.Equal(FeatureFlagStates.On, service.GetFeatureFlagState("A"));
                    Assert.Equal(FeatureFlagStates.Off, service.GetFeatureFlagState("B"));
                    Assert.Equal(FeatureFlagStates.NotDefined, service.GetFeatureFlagState("C"));
                }
                var changes = new List<string>();
                second.FeatureStateChanged += (s, e) => { lock (changes) changes.Add($"{e.FeatureId}={e.IsEnabled}"); };
                // Turning B on in the file must raise FeatureStateChanged on the second instance
                // with B=True.
                files.WriteFlags("{\"A\":true,\"B\":true}");
                Assert.True(GateTestFiles.WaitFor(() => { lock (changes) return changes.Contains("B=True"); }));
            }
            finally
            {
                // Destroy runs even when an assertion fails, and afterwards the instance no longer
                // reports itself initialized.
                first.Destroy();
                second.Destroy();
            }
            Assert.False(second.IsInitialized);
        }

        [Fact]
        public void JawsHelperAsksTheJawsGateManager()
        {
            using var files = new GateTestFiles("{\"JAWS.PictureSmartAI\":true,\"JAWS.PictureSmartChat\":false}", "JAWS");
            files.Config("JAWS", true); // the helper's settings files (version 1.0 where the host has no version) go at the end
            // Deleting the 1.0 settings file makes the helper start with no saved JAWS user
            // settings.
            File.Delete(FeatureGateSettingsFactory.GetSettingsFilePath("JAWS", new Version(1, 0), true));
            using (var helper = new JAWSFeatureGatesHelper())
            {
                // Expected: on for the flag set true, off for the flag set false, and off for a
                // feature with no flag.
                Assert.True(helper.IsFeatureEnabled("JAWS.PictureSmartAI"));
                Assert.False(helper.IsFeatureEnabled("JAWS.PictureSmartChat"));
                Assert.False(helper.IsFeatureEnabled("JAWS.PictureSmartGeminiChat"));
            }
        }

        [Fact]
        public void GateManagerProductDecidesWhetherFeedbackMayBeSent()
        {
            using var files = new GateTestFiles("{\"GateManager.AllowSendFeedback\":false}", "GateManager");
            // Config registers the GateManager 1.0 files for cleanup, and the saved settings file
            // is deleted so the flag alone decides.
            files.Config("GateManager", true);
            File.Delete(FeatureGateSettingsFactory.GetSettingsFilePath("GateManager", new Version(1, 0), true));
            // Online, the flag set false forbids feedback.
            using (var gates = new GateManagerFeatureGates(isOnline: true, isInteractiveUser: true))
                Assert.False(gates.AllowSendFeedback);
            using (var gates = new GateManagerFeatureGates(isOnline: false, isInteractiveUser: true))
                Assert.True(gates.AllowSendFeedback); // offline: the default
        }
    }
}
