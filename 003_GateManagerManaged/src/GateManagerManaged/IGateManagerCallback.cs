/*
 * Host callback contract: restart requests, the initialization result, feature state changes, and
 * visibility of each UI window type.
 */
namespace GateManagerManaged
{
    public interface IGateManagerCallback
    {
        void Restart();
        void OnInitializationFinished(bool success);
        void OnFeatureStateChanged(string featureId, bool isEnabled);
        void OnUIStateChanged(UIType uiType, nint hWnd, bool visible);
    }

    public enum UIType : int
    {
        None = 0,
        EarlyAdopterProgram = 1,
        Diagnostics = 2,
        Warning = 3,
    }
}
