/*
 * Logs GateManager callback events through Logging: the initialization result and feature-state
 * changes are written out, while Restart and UI-state changes do nothing. Every callback is
 * virtual so subclasses can override it. Dummy is one shared instance built with a default
 * GateManagerConfig.
 */
using System;
using SyraRex;
using GateManagerManaged;
using GateManagerTypes;

internal class GateManagerCallbackBase : IGateManagerCallback
{
    public static readonly GateManagerCallbackBase Dummy = new GateManagerCallbackBase(new GateManagerConfig());

    public GateManagerCallbackBase(GateManagerConfig gateManagerConfig)
    {
        GateManagerConfig = gateManagerConfig;
    }
    /// <summary>
    /// The setter is private, so only the constructor assigns the config; subclasses can read it.
    /// </summary>
    protected GateManagerConfig GateManagerConfig { get; private set; }
   
    public virtual void Restart()
    {
    }

    public virtual void OnInitializationFinished(bool success)
    {
        Logging.FSLogInformation((LogComponent)LogGateManager.General, "GateManager initialization has {0}", 
            success ? "succeeded" : "failed");
    }

    public virtual void OnFeatureStateChanged(string featureId, bool enabled)
    {
        Logging.FSLog((LogComponent)LogGateManager.General, "Feature state of \"{0}\" has changed to {1}",
            featureId, enabled ? "on" : "off");
    }

    public virtual void OnUIStateChanged(UIType uiType, nint hWnd, bool visible)
    {
    }
}
