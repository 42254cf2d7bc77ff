/*
 * Wraps the feature flag communicator so that several instances can run side by side with separate
 * static state. The first instance constructed uses the shared
 * LaunchDarklyCommunicatorStatic.Instance directly. Each later instance loads a fresh copy of that
 * type's assembly, plus the assemblies named in the static map, into its own collectible load
 * context, and drives the copy's Instance through dynamic calls and reflection. Initialize must
 * run before flag queries or change events work, and Destroy unloads the private context once the
 * copy is destroyed. Flag states and change events from the copy are converted back to this
 * context's types before they reach callers.
 */
using SyraRex;
using GateManagerManaged;
using System.Reflection;
using System.Runtime.Loader;

namespace FeatureFlagService;

class LaunchDarklyCommunicatorIsolated : IFeatureFlagService
{
    public event EventHandler<FeatureStateChangedEventArgs> FeatureStateChanged;

    private StaticAssembliesLoaderContext? _launchDarklyCommunicatorStaticAssembliesLoaderContext;
    private Assembly? _launchDarklyCommunicatorStaticAssembly;

    private static readonly object _featureFlagServiceInitLock = new();
    /// <summary>
    /// Shared by every instance and set by the first construction. Because it is static, an
    /// instance whose isolated load failed also falls back to it. Destroy on an instance without an
    /// isolated copy clears it, so the next construction takes the shared path again.
    /// </summary>
    private static IFeatureFlagService? _featureFlagServiceStatic = null;
    /// <summary>
    /// Typed as dynamic because the object's types live in another load context and cannot be cast
    /// to this context's IFeatureFlagService.
    /// </summary>
    private dynamic? _featureFlagServiceIsolated = null;

    /// <summary>
    /// Maps simple assembly names to file paths; each listed assembly gets its own fresh copy
    /// inside every isolated context.
    /// </summary>
    private static Dictionary<string, string> _staticAssemblies = LaunchDarklyCommunicatorStatic.GetStaticAssemblies();

    private class StaticAssembliesLoaderContext : AssemblyLoadContext
    {
        private Dictionary<string, string> _staticAssemblies;

        /// <summary>
        /// Passing true makes the context collectible, which the Unload calls in the constructor
        /// and in Destroy require.
        /// </summary>
        public StaticAssembliesLoaderContext(Dictionary<string, string> staticAssemblies) : base(true)
        {
            _staticAssemblies = staticAssemblies;
        }

        /// <summary>
        /// Resolution order: a name found in the map is always loaded fresh from its path, even
        /// when the process already has it. Otherwise an assembly already in the AppDomain is
        /// reused, so its types are shared with the caller. Anything else falls through to
        /// base.Load.
        /// </summary>
        protected override Assembly? Load(AssemblyName assemblyName)
        {
            var assemblyFileName = assemblyName.Name;
            if (!string.IsNullOrWhiteSpace(assemblyFileName))
            {
                // Check if the assembly is already loaded in the current AppDomain
                Assembly? inDomain = null;
                var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var asm in loadedAssemblies)
                {
                    // Only simple names are compared, so the first loaded assembly with that name
                    // wins whatever its version.
                    if (asm.GetName().Name == assemblyFileName)
                    {
                        inDomain = asm;
                        break;
                    }
                }

                if (_staticAssemblies.ContainsKey(assemblyFileName))
                    return LoadFromAssemblyPath(_staticAssemblies[assemblyFileName]);
                else if (inDomain != null)
                    return inDomain;
            }

            return base.Load(assemblyName);
        }
    }

    public LaunchDarklyCommunicatorIsolated()
    {
        // The lock ensures that only one constructor claims the shared singleton.
        lock (_featureFlagServiceInitLock)
        {
            if (_featureFlagServiceStatic == null)
            {
                _featureFlagServiceStatic = LaunchDarklyCommunicatorStatic.Instance;
                return;
            }
        }

        // Loading the file that holds LaunchDarklyCommunicatorStatic into a new context yields
        // distinct types, so their static fields start empty.
        var launchDarklyCommunicatorStaticAssembliesLoaderContext = new StaticAssembliesLoaderContext(_staticAssemblies);
        var launchDarklyCommunicatorStaticAssembly = launchDarklyCommunicatorStaticAssembliesLoaderContext.LoadFromAssemblyPath(typeof(LaunchDarklyCommunicatorStatic).Assembly.Location);
        if (launchDarklyCommunicatorStaticAssembly == null)
        {
            Logging.FSLogError(LogGateManager.General, "Failed to load LaunchDarklyCommunicatorStatic assembly.");
            return;
        }

        _featureFlagServiceIsolated = CreateFeatureFlagServiceIsolatedInstance(launchDarklyCommunicatorStaticAssembly);
        if (_featureFlagServiceIsolated == null)
        {
            // No reference to the context is kept on this path, so it is unloaded here. This
            // instance then answers through the shared static field.
            launchDarklyCommunicatorStaticAssembliesLoaderContext.Unload();
            return;
        }

        _launchDarklyCommunicatorStaticAssembliesLoaderContext = launchDarklyCommunicatorStaticAssembliesLoaderContext;
        _launchDarklyCommunicatorStaticAssembly = launchDarklyCommunicatorStaticAssembly;
    }

    /// <summary>
    /// Looks the type up by full name inside the isolated assembly, because typeof refers to the
    /// default-context copy. Returns that copy's own Instance singleton, or logs an error and
    /// returns null.
    /// </summary>
    private static object? CreateFeatureFlagServiceIsolatedInstance(Assembly launchDarklyCommunicatorStaticAssembly)
    {
        var launchDarklyCommunicatorStaticTypeName = typeof(LaunchDarklyCommunicatorStatic).FullName;
        if (string.IsNullOrWhiteSpace(launchDarklyCommunicatorStaticTypeName))
        {
            Logging.FSLogError(LogGateManager.General, "LaunchDarklyCommunicatorStatic type name is not set.");
            return null;
        }

        var launchDarklyCommunicatorStaticType = launchDarklyCommunicatorStaticAssembly.GetType(launchDarklyCommunicatorStaticTypeName);
        if (launchDarklyCommunicatorStaticType == null)
        {
            Logging.FSLogError(LogGateManager.General, "Failed to find LaunchDarklyCommunicatorStatic type.");
            return null;
        }

        var instanceProperty = launchDarklyCommunicatorStaticType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
        if (instanceProperty == null)
        {
            Logging.FSLogError(LogGateManager.General, "Failed to find Instance property on LaunchDarklyCommunicatorStatic type.");
            return null;
        }

        var featureFlagServiceIsolated = instanceProperty.GetValue(null);
        if (featureFlagServiceIsolated == null)
        {
            Logging.FSLogError(LogGateManager.General, "Failed to get LaunchDarklyCommunicatorStatic instance.");
            return null;
        }

        return featureFlagServiceIsolated;
    }

    public bool Initialize(string jsonContext)
    {
        if (IsInitialized)
            return true;

        if (_featureFlagServiceIsolated == null)
        {
            if (_featureFlagServiceStatic != null)
            {
                if (_featureFlagServiceStatic.Initialize(jsonContext) == false)
                    return false;

                // The shared service uses this context's args type, so the handler can be closed
                // over it directly.
                _featureFlagServiceStatic.FeatureStateChanged += OnLaunchDarklyFeatureStateChanged<FeatureStateChangedEventArgs>;
            }

            return true;
        }

        if (!_featureFlagServiceIsolated.Initialize(jsonContext))
            return false;

        // Subscribing to FeatureStateChanged event of the isolated communicator
        var eventInfo = _featureFlagServiceIsolated.GetType().GetEvent(nameof(IFeatureFlagService.FeatureStateChanged));
        if (eventInfo == null)
            return false;
        var genericMethodDefinition = new EventHandler<FeatureStateChangedEventArgs>(OnLaunchDarklyFeatureStateChanged<FeatureStateChangedEventArgs>).GetMethodInfo()?.GetGenericMethodDefinition();
        if (genericMethodDefinition == null)
            return false;
        var toInvokeFeatureStateChangedEventArgsTypeName = typeof(FeatureStateChangedEventArgs).FullName;
        if (string.IsNullOrEmpty(toInvokeFeatureStateChangedEventArgsTypeName))
            return false;
        var featureStateChangedEventArgsType = _launchDarklyCommunicatorStaticAssembly?.GetType(toInvokeFeatureStateChangedEventArgsTypeName);
        if (featureStateChangedEventArgsType == null)
            return false;

        var genericMethodInfo = genericMethodDefinition.MakeGenericMethod(featureStateChangedEventArgsType);
        Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, genericMethodInfo);
        eventInfo.AddEventHandler(_featureFlagServiceIsolated, handler);

        return true;
    }

    public void Destroy()
    {
        if (_featureFlagServiceIsolated == null)
        {
            _featureFlagServiceStatic?.Destroy();
            _featureFlagServiceStatic = null;
            return;
        }

        // The copy is destroyed while its code is still loaded; only afterwards can its context be
        // unloaded.
        _featureFlagServiceIsolated.Destroy();
        _featureFlagServiceIsolated = null;

        // We need to clean this up last
        _launchDarklyCommunicatorStaticAssembliesLoaderContext?.Unload();
        _launchDarklyCommunicatorStaticAssembliesLoaderContext = null;
    }

    public bool IsInitialized
    {
        get
        {
            if (_featureFlagServiceIsolated == null)
                return _featureFlagServiceStatic?.IsInitialized ?? false;

            return _featureFlagServiceIsolated.IsInitialized;
        }
    }

    public FeatureFlagStates GetFeatureFlagState(string featureId)
    {
        if (IsInitialized == false)
        {
            Logging.FSLog(LogGateManager.General, "LaunchDarklyCommunicator is not initialized.");
            return FeatureFlagStates.NotAbleToDetermine;
        }

        if (_featureFlagServiceIsolated == null)
            return _featureFlagServiceStatic?.GetFeatureFlagState(featureId) ?? FeatureFlagStates.NotAbleToDetermine;

        var featureFlagState = _featureFlagServiceIsolated.GetFeatureFlagState(featureId);
        // The returned enum belongs to the other context, so it is converted through its integer
        // value, which requires both enums to keep the same numbering.
        return (FeatureFlagStates)(int)featureFlagState;
    }

    private void OnLaunchDarklyFeatureStateChanged<EVENT_ARG_T>(object? o, EVENT_ARG_T e)
    {
        if (e is FeatureStateChangedEventArgs featureStateChangedEventArgs)
        {
            FeatureStateChanged?.Invoke(this, featureStateChangedEventArgs);
            return;
        }

        // Events from the isolated copy arrive with foreign args. FeatureId and IsEnabled are read
        // by name and rebuilt into a local args object.
        var eventArgs = e as dynamic;
        FeatureStateChanged?.Invoke(this, new FeatureStateChangedEventArgs(eventArgs?.FeatureId, eventArgs?.IsEnabled));
    }
}
