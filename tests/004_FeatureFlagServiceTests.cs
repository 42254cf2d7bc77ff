/*
 * Tests the feature flag service's shared instance against flag files, covering four things:
 * mapping flag values to states, raising change events when the flag file is rewritten, choosing
 * the mobile key from a definitions file, and rejecting malformed contexts. Each test calls
 * Initialize with a JSON context and ends with Destroy, so the next test can initialize the same
 * instance again. The xUnit collection keeps these tests from running in parallel with others in
 * "FeatureGates", since they share that instance and its files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FeatureFlagService;
using Xunit;

namespace Tests
{
    [Collection("FeatureGates")]
    public class P004FeatureFlagServiceTests
    {
        /// <summary>
        /// Builds the JSON string that Initialize takes, with the locale fixed so that only product
        /// and version vary between cases.
        /// </summary>
        private static string Context(string product, string version)
            => new FeatureFlagServiceContext() { Product = product, Version = version, Locale = "en-US" }.ToJSON();

        [Fact]
        public void AnswersFlagStatesFromTheFlagFile()
        {
            // The flag file holds a boolean true, a boolean false and a string, so that every
            // state except NotDefined can come from a present flag.
            using var files = new GateTestFiles("{\"On\":true,\"Off\":false,\"Text\":\"yes\"}", "TestFlags");
            var service = LaunchDarklyCommunicatorStatic.Instance;
            try
            {
                Assert.True(service.Initialize(Context("TestFlags", "3.2")));
                Assert.True(service.IsInitialized);
                Assert.Equal(FeatureFlagStates.On, service.GetFeatureFlagState("On"));
                Assert.Equal(FeatureFlagStates.Off, service.GetFeatureFlagState("Off"));
                Assert.Equal(FeatureFlagStates.NotDefined, service.GetFeatureFlagState("Missing"));
                // A flag whose value is not a boolean yields NotAbleToDetermine rather than On or
                // Off, while a name absent from the file yields NotDefined.
                Assert.Equal(FeatureFlagStates.NotAbleToDetermine, service.GetFeatureFlagState("Text"));
            }
            finally
            {
                // Destroy runs in finally so that a failed assertion does not leave the shared
                // instance initialized for the next test.
                service.Destroy();
            }
            // Once destroyed, even a flag that read On answers NotAbleToDetermine.
            Assert.Equal(FeatureFlagStates.NotAbleToDetermine, service.GetFeatureFlagState("On"));
        }

        [Fact]
        public void RaisesFeatureStateChangedForChangedAndRemovedFlags()
        {
            using var files = new GateTestFiles("{\"Stay\":true,\"Flip\":true,\"Gone\":false}", "TestLive");
            var service = LaunchDarklyCommunicatorStatic.Instance;
            var changes = new List<string>();
            // The handler is locked because the events can arrive on another thread. A removed
            // flag has a null IsEnabled, recorded as "null".
            EventHandler<FeatureStateChangedEventArgs> handler = (s, e) => { lock (changes) changes.Add($"{e.FeatureId}={e.IsEnabled?.ToString() ?? "null"}"); };
            service.FeatureStateChanged += handler;
            try
            {
                Assert.True(service.Initialize(Context("TestLive", "1.0")));
                // Against the first file, Stay is unchanged, Flip goes from true to false, Gone is
                // removed and New is added, so exactly three events are expected and none for
                // Stay.
                files.WriteFlags("{\"Stay\":true,\"Flip\":false,\"New\":true}");
                Assert.True(GateTestFiles.WaitFor(() => { lock (changes) return changes.Count >= 3; }));
                lock (changes)
                    Assert.Equal(new[] { "Flip=False", "Gone=null", "New=True" }, changes.ToArray().OrderBy(c => c));
                Assert.Equal(FeatureFlagStates.Off, service.GetFeatureFlagState("Flip"));
                Assert.Equal(FeatureFlagStates.NotDefined, service.GetFeatureFlagState("Gone"));
            }
            finally
            {
                // The handler is unsubscribed before Destroy so it does not outlive this test on
                // the shared instance.
                service.FeatureStateChanged -= handler;
                service.Destroy();
            }
        }

        [Fact]
        public void MobileKeyIsLookedUpUnderTheRightProductAndVersion()
        {
            using var files = new GateTestFiles("{}");
            string definitions = Path.Combine(files.Directory, "definitions.json");
            File.WriteAllText(definitions, "{\"Production\":{\"FeatureGatesServices\":[" +
                "{\"Product\":\"JAWS\",\"ProductMajorVersion\":\"2026\",\"ServiceName\":\"J\",\"MobileKey\":\"mob-j\"}," +
                "{\"Product\":\"Fusion\",\"ProductMajorVersion\":\"0\",\"ServiceName\":\"F\",\"MobileKey\":\"mob-f\"}," +
                "{\"Product\":\"TestOther\",\"ServiceName\":\"T\",\"MobileKey\":\"mob-t\"}]}}");
            var service = LaunchDarklyCommunicatorStatic.Instance;
            // JAWS uses its own name and version; "Test" products their own name; any other product Fusion's at version 0.
            foreach (var (product, version, found) in new[] { ("JAWS", "2026.1", true), ("JAWS", "2025.1", false), ("Magnifier", "5.0", true), ("TestOther", "1.0", true), ("TestMissing", "1.0", false) })
            {
                // For example, version "2026.1" is looked up under major version "2026" and
                // matches the first entry, while "2025.1" has no entry. Destroy between cases
                // makes each Initialize start fresh.
                Assert.Equal(found, service.Initialize(Context(product, version)));
                service.Destroy();
            }
            File.Delete(definitions);
            // With the definitions file gone, even the case that succeeded above fails.
            Assert.False(service.Initialize(Context("JAWS", "2026.1")));
        }

        [Fact]
        public void InitializeRejectsAContextWithoutProductOrVersion()
        {
            using var files = new GateTestFiles("{}", "TestBad");
            var service = LaunchDarklyCommunicatorStatic.Instance;
            // Input that is not JSON, a blank product and a non-numeric version are each refused,
            // and none of them leaves the service initialized.
            Assert.False(service.Initialize("not json"));
            Assert.False(service.Initialize(Context(" ", "1.0")));
            Assert.False(service.Initialize(Context("TestBad", "one")));
            Assert.False(service.IsInitialized);
            // A JSON array is not an object, so FromJSON returns null instead of a context.
            Assert.Null(FeatureFlagServiceContext.FromJSON("[]"));
        }
    }
}
