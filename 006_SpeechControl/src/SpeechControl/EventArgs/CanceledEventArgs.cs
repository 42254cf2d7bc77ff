using Recognition.Interfaces;
using VoiceAssistantTypeLib;

namespace SpeechControl.EventArgs;

/// <summary>
/// Provides the reason a recognition was canceled.
/// </summary>
public class CanceledEventArgs : ICanceledEventArgs
{
    public CanceledEventArgs(CancellationErrors error)
    {
        Error = error;
    }

    public CancellationErrors Error { get; }

    /// <summary>The error as the type library names it (same values in the same order).</summary>
    public void GetErrorCode(out CancellationErrorCodes errorCode)
    {
        errorCode = (CancellationErrorCodes)Error;
    }
}
