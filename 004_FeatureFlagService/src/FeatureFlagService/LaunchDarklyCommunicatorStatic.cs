/*
 * Connects the application to the LaunchDarkly SDK's shared client (LdClient.Instance) and turns
 * its flag evaluations into FeatureFlagStates values. Initialize parses a JSON context, requires a
 * product name and a parseable version, looks up a mobile key through the service definitions
 * client, then creates the client with a context keyed by a hashed user and machine string and
 * subscribes to flag changes. Those changes are raised again as FeatureStateChanged events.
 * IsInitialized, set under a lock in Initialize and Destroy, gates GetFeatureFlagState and
 * GetAllFeatureGates, which report a "cannot tell" result before a successful Initialize or after
 * Destroy.
 */
using LaunchDarkly.Sdk;
using LaunchDarkly.Sdk.Client;
using LaunchDarkly.Sdk.Client.Interfaces;
using FeatureFlagService;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using ServiceDefinitionsClient;
using System.Linq;
using SyraRex;
using GateManagerManaged;
using System.Text.Json;
using System.Reflection;
namespace FeatureFlagService
{
    /// <summary>
    /// A static class to communicate with LaunchDarkly server.
    /// </summary>
    public class LaunchDarklyCommunicatorStatic : IFeatureFlagService
    {
        /// <summary>
        /// Created eagerly by the static initializer; with the private constructor, Instance is the
        /// only way to reach it.
        /// </summary>
        private static LaunchDarklyCommunicatorStatic _instance = new LaunchDarklyCommunicatorStatic();

        // This can be used as a synchronization object.
        private static readonly object _syncLdClientInit = new object();
        /// <summary>
        /// Raised for each change reported by the SDK's FlagTracker after Initialize has
        /// subscribed; IsEnabled is null when the new value is a JSON null.
        /// </summary>
        public event EventHandler<FeatureStateChangedEventArgs> FeatureStateChanged;

        private LaunchDarklyCommunicatorStatic() { }

        public static LaunchDarklyCommunicatorStatic Instance { get { return _instance; }  }
        /// <summary>
        /// Maps the LaunchDarkly client assembly's simple name to its file path, with
        /// case-insensitive keys; the dictionary is empty if the name is blank.
        /// </summary>
        public static Dictionary<string, string> GetStaticAssemblies()
        {
            Dictionary<string, string> staticAssemblies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Assembly ldAssembly = typeof(LaunchDarkly.Sdk.Client.LdClient).Assembly;
            string assemblyName = ldAssembly.GetName().Name;
            if (!string.IsNullOrWhiteSpace(assemblyName))
                staticAssemblies.Add(assemblyName, ldAssembly.Location);
            return staticAssemblies;
        }

        /// <summary>
        /// Set to true only inside the lock in Initialize and back to false in Destroy; other
        /// readers check it without locking.
        /// </summary>
        public bool IsInitialized { get; private set; } = false;

        public bool Initialize(string jsonContext)
        {
            Dictionary<string, string> validClientAttributesDictionary = null;
            try
            {
                // The context JSON must be a flat object of string values, e.g.
                // {"Product":"X","Version":"1.2","Locale":"en-US"} gives three attributes; a
                // number or nested object makes this throw and Initialize return false.
                validClientAttributesDictionary = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonContext);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(LogGateManager.General, ex);
                return false;
            }
            if (validClientAttributesDictionary == null)
            {
                Logging.FSLogError(LogGateManager.General, "Failed to parse client attributes from JSON.");
                return false;
            }
            // The same JSON is parsed again into the typed context to read Product and Version,
            // while the dictionary keeps every key, extra ones included, for the LaunchDarkly
            // context.
            FeatureFlagServiceContext context = FeatureFlagServiceContext.FromJSON(jsonContext);
            if (context == null)
            {
                Logging.FSLogError(LogGateManager.General, "Failed to parse FeatureFlagServiceContext from JSON.");
                return false;
            }
            string product = context.Product;
            if (string.IsNullOrWhiteSpace(product))
            {
                Logging.FSLogError(LogGateManager.General, "Product name is not set.");
                return false;
            }
            // Version.TryParse needs two to four numeric parts: "1.2" passes, "1" or "abc" fails.
            if (!Version.TryParse(context.Version, out Version version) || version == null)
            {
                Logging.FSLogError(LogGateManager.General, "Version is not set.");
                return false;
            }

            // The lookup runs before the lock and calls the service definitions client, so it is
            // repeated on every Initialize call, even one that then finds the client already
            // initialized.
            string mobileKey = GetMobileKey(product, version);
            if (string.IsNullOrWhiteSpace(mobileKey))
            {
                return false;
            }
            // Makes the check-then-create sequence atomic with respect to other Initialize and
            // Destroy calls.
            lock (_syncLdClientInit)
            {
                if (IsInitialized)
                {
                    Logging.FSLog(LogGateManager.General, "LaunchDarklyCommunicatorStatic already initialized, returning.");
                    return true;
                }
                // When the SDK already holds a shared client, no new client is made and no handler
                // is added; the state is just marked initialized.
                if (LaunchDarkly.Sdk.Client.LdClient.Instance == null)
                {
                    Context launchDarklyContext = CreateContext(GetUserKey(), validClientAttributesDictionary);
                    try {
                        // AutoEnvAttributes.Disabled keeps the SDK from adding its own environment
                        // attributes; Init waits up to 10 seconds for the first connection, and
                        // Initialized tells whether it succeeded in time.
                        LdClient ldClient = LdClient.Init(
                            mobileKey, ConfigurationBuilder.AutoEnvAttributes.Disabled,
                            launchDarklyContext, TimeSpan.FromSeconds(10)
                            );
                        if (!ldClient.Initialized)
                        {
                            Logging.FSLogError(LogGateManager.General, "LaunchDarkly client failed to initialize.");
                            // The failed client is disposed and IsInitialized stays false, so a
                            // later Initialize call can try again.
                            ldClient.Dispose();
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.FSLogError(LogGateManager.General, ex);
                        return false;
                    }

                    Logging.FSLogInformation(LogGateManager.General, $"LaunchDarkly client is initialized for {product} {version.ToString()}");
                    // The handler is attached through the shared Instance and only on this
                    // creation path.
                    if (LaunchDarkly.Sdk.Client.LdClient.Instance?.FlagTracker != null)
                    {
                        LaunchDarkly.Sdk.Client.LdClient.Instance.FlagTracker.FlagValueChanged += OnServiceFeatureFlagChanged;
                    }
                }
                // Reached both after creating a client and when a shared client already existed.
                IsInitialized = true;
            }
            return true;
        }

        public void Destroy()
        {
            try
            {
                lock (_syncLdClientInit)
                {
                    if (!IsInitialized)
                    {
                        Logging.FSLog(LogGateManager.General, "Not initialized so there is nothing to clean up.");
                        return;
                    }
                    // Disposes the shared SDK client; the local client from Initialize is not kept
                    // anywhere else.
                    LaunchDarkly.Sdk.Client.LdClient.Instance?.Dispose();
                    IsInitialized = false;
                }
            }
            catch (Exception ex) {
                // Shouldn't get here but log just in case
                Logging.FSLogError(LogGateManager.General, ex);
            }
            
        }

        /// <summary>
        /// Returns null when not initialized or when the SDK gives no flag map, so callers must
        /// tell null apart from an empty result; each value is read through LdValue.AsBool.
        /// </summary>
        internal Dictionary<string, bool> GetAllFeatureGates()
        {
            if (!IsInitialized)
            {
                Logging.FSLog(LogGateManager.General, "LaunchDarklyCommunicatorStatic is not initialized.");
                return null;
            }

            IDictionary<string, LaunchDarkly.Sdk.LdValue> dictionary = LaunchDarkly.Sdk.Client.LdClient.Instance?.AllFlags();
            if (dictionary == null)
            {
                Logging.FSLogError(LogGateManager.General, "Flag dictionary was not set.");
                return null;
            }
            Dictionary<string, bool> results = new Dictionary<string, bool>();
            foreach (KeyValuePair<string, LaunchDarkly.Sdk.LdValue> kvp in dictionary)
            {
                results.Add(kvp.Key, kvp.Value.AsBool);
            }
            return results;
        }

        public FeatureFlagStates GetFeatureFlagState(string featureId)
        {
            if (!IsInitialized)
            {
                Logging.FSLog(LogGateManager.General, "LaunchDarklyCommunicatorStatic is not initialized.");
                return FeatureFlagStates.NotAbleToDetermine;
            }
            if (LaunchDarkly.Sdk.Client.LdClient.Instance != null)
            {
                // Passing false as the default and checking IsDefaultValue separates a failed
                // evaluation from a flag that is genuinely false.
                EvaluationDetail<bool> flagRetValue = LaunchDarkly.Sdk.Client.LdClient.Instance.BoolVariationDetail(featureId, false);
                if (flagRetValue.IsDefaultValue)
                {
                    // A missing key yields NotDefined; any other reason for falling back to the
                    // default, such as no connection, yields NotAbleToDetermine.
                    if (flagRetValue.Reason.Kind == EvaluationReasonKind.Error &&
                        flagRetValue.Reason.ErrorKind == EvaluationErrorKind.FlagNotFound)
                    {
                        Logging.FSLog(LogGateManager.General, "Feature flag in not defined in service.");
                        return FeatureFlagStates.NotDefined;
                    }
                    Logging.FSLogWarning(LogGateManager.General, "Unable to determine feature flag value. Internet communication failure?");
                    return FeatureFlagStates.NotAbleToDetermine;
                }
                bool flagState = flagRetValue.Value;
                // A real evaluation maps false to Off and true to On.
                if (flagState == false)
                {
                    return FeatureFlagStates.Off;
                }
                return FeatureFlagStates.On;
            }
            // Reached when IsInitialized is true but the SDK holds no shared client.
            Logging.FSLogError(LogGateManager.General, "LaunchDarkly client is not initialized");
            return FeatureFlagStates.NotAbleToDetermine;
        }

        /// <summary>
        /// Create a LaunchDarkly context from the provided user key and client attributes.
        /// The client attributes are equivalent to clientAttributes dictionary that used to be passed in the flag sets matching
        /// primitive type attributes.
        /// </summary>
        /// <param name="userKey">User key.</param>
        /// <param name="clientAttributes">Client attributes.</param>
        /// <returns> The built context. </returns>
        private static Context CreateContext(string userKey, Dictionary<string, string> clientAttributes)
        {
            // The hashed user key becomes the context key, and each client attribute is set as a
            // string, e.g. Product, Version and Locale.
            var contextBuilder = Context.Builder(userKey);
            foreach (var clientAttribute in clientAttributes)
            {
                contextBuilder.Set(clientAttribute.Key, clientAttribute.Value);
            }
            Context context = contextBuilder.Build();
            return context;
        }

        /// <summary>
        /// Helper function fired when a feature flag is changed.
        /// This makes calls to fire the FeatureStateChanged event.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">event arguments containing flag key and value.</param>
        private void OnServiceFeatureFlagChanged(object sender, FlagValueChangeEvent e)
        {
            string featureId = e.Key;
            // A JSON null becomes a null IsEnabled instead of being read as a bool.
            bool? state = e.NewValue.IsNull ? (bool?)null : e.NewValue.AsBool;
            FeatureStateChanged?.Invoke(this, new FeatureStateChangedEventArgs (featureId, state));
        }

        /// <summary>
        /// Chooses the name and version to query: names starting with "Test" are used as given with
        /// version 0.0, listed names (matched case-insensitively) keep their own name and version,
        /// and any other name falls back to the default name with 0.0. E.g. "TestApp" 2.1 queries
        /// "TestApp" 0.0, and an unlisted "Other" 3.0 queries the default name at 0.0.
        /// </summary>
        private string GetMobileKey(string product, Version version)
        {
            string mobileKey = null;

            // product names for which there is no service definition will try to use Fusion's
            string defaultName = "Fusion";  
            List<string> productNamesUsingDefaultAppInfo = new List<string> { defaultName, "JAWS", "ZoomText", "GateManager"};
            // Start using Test if they other product names indicate that
            string useName = product.StartsWith("Test", StringComparison.CurrentCultureIgnoreCase) ? product : defaultName;
            // The parameterless Version constructor gives 0.0, used unless the product matches a
            // listed name.
            Version useVersion = new Version();
            // If this is one of the standard productions, use the product name and version rather than Fusion.
            foreach (string standardProductName in productNamesUsingDefaultAppInfo)
            {
                if (string.Compare(product, standardProductName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    useName = product;
                    useVersion = version;
                    break;
                }
            }
            Logging.FSLogInformation(LogGateManager.General, $"Query service definitions of {useName} {useVersion} for {product} {version}");
                        
            // Always queries the Production environment.
            var serviceDefinitionClient = ServiceDefinitionClient.CreateClient(ServiceDefinitionClient.Environment.Production);
            List<ServiceDefinitions.FeatureGatesService> featureGateServices;
            try
            {
                featureGateServices = serviceDefinitionClient.FeatureGatesServices(useName, useVersion);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(LogGateManager.General, ex);
                // Returns null on failure, which Initialize treats as a missing key and returns
                // false.
                return mobileKey;
            }
            if (featureGateServices == null || featureGateServices.Count <= 0)
            {
                Logging.FSLogWarning(LogGateManager.General, "Unable to find Mobile Key.");
                return mobileKey;
            }
            // Only the first returned service's key is used.
            mobileKey = featureGateServices[0].MobileKey;
            if (string.IsNullOrWhiteSpace(mobileKey))
            {
                Logging.FSLogWarning(LogGateManager.General, "mobile key is null or empty");
            }
            else
            {
                Logging.FSLogInformation(LogGateManager.General, $"Mobile key for {product} {version} found ({featureGateServices[0].ServiceName})");
            }

            return mobileKey;
        }

        /// <summary>
        /// Hashes a user's Windows login name along with the machine name using MD5 
        /// to form a hashed key that will be passed to Launch Darkly.
        /// </summary>
        /// <returns>Hashed string.</returns>
        private static string GetUserKey()
        {
            StringBuilder sb = new StringBuilder();
            // Used in place of the machine name if reading Environment.MachineName throws.
            string machineName = "{0DF77C54-36E2-4DA4-984B-68FBE27019DA}";
            try
            {
                machineName = Environment.MachineName;
            }
            catch
            {
            }
            // MD5 of the user name followed by the machine name, written as 32 lowercase hex
            // characters through "x2", so the same user on the same machine gets the same key on
            // every run.
            byte[] hash = MD5.Create().ComputeHash(new UTF8Encoding().GetBytes(Environment.UserName + machineName));
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            string userKey = sb.ToString();
            Logging.FSLogInformation(LogGateManager.General, "LaunchDarkly user key", userKey);
            return userKey;
        }
    }
}
