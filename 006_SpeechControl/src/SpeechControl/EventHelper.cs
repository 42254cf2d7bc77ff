using System.Runtime.InteropServices;
using VoiceAssistant.Shared;

namespace SpeechControl;

/// <summary>
/// Invokes the method on a separate task and catches or logs exceptions from the client's handler method.
/// </summary>
public class EventHelper
{
    /// <summary>
    /// Invokes the method asychronously and doesn't wait for its execution to complete.
    /// </summary>
    /// <remarks>
    /// The backing task should be set to indicate a long running operation where the VA wants to fire and forget in order to immediately return control to the client application.
    /// </remarks>
    public void InvokeAsync(System.Action eventMethod)
    {
        // Note: no await here, and no try/catch around the task. Fire and forget; we want VA context to unwind immediately.
        _ = System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
            // Every exception is caught inside the task body, so a failing handler is only logged
            // and never faults the discarded task. The caller gets no result code from this path.
            try
            {
                eventMethod();
            }
            catch (COMException ex) when (ex.ErrorCode == unchecked((int)VoiceAssistantAPI.eALREADY_DISABLED))
            {
                // Only eALREADY_DISABLED is logged as a warning here. Other COM codes, including
                // eALREADY_ENABLED and eALREADY_INITIALIZED, fall through to the error branch
                // below.
                SyraRex.Logging.FSLogWarning(LogSpeechControl.General, $"Callback method:{eventMethod.Method.GetType()} because action was cancelled ");
                    
            }
            catch (System.Exception ex)
            {
                SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Invoke Callback method:{eventMethod.Method.GetType()}, Error:{ex}");
            }
        });
    }

    /// <summary>
    /// Invokes the method synchronously and wait on it for a few seconds to allow the client's callback method to respond.
    /// </summary>
    /// <remarks>
    /// Where an event should NOT hold up the return of the method from the VA, this wrapper method will be used to fire the event code on a separate thread and return immediately.
    /// Where an event where hold up the return of the method from the VA, this wrapper method will be used to fire the event code synchronously on the calling thread.
    /// Any exceptions fired in the event handler on the product side should be caught and handled by the product.
    /// Where the exception may involve session state, the VA should consider stopping the session and VA to prevent a crash.
    /// Where no event args are passed use myEventHandler(null, EventArgs.Empty) to fire event.
    /// Modified 4.19.18:
    /// Testing shows the current client code works without this wrapper (the event will block until finished on client). We need to facilitate the cancellation and stuff sent by the client, so this style of wrapper seems likely to be needed now.
    /// Otherwise, the client doesn't receive events in a thread safe way.
    /// </remarks>
    /// <returns>Represents the first non-zero unprocessed hResult from a handler.</returns>
    public int Invoke(System.Action eventMethod)
    {
        // Stays 0 when the handler returns normally, so 0 tells the caller the handler succeeded.
        var retCode = 0;
        try
        {
            eventMethod();
        }
        catch (COMException ex) when (ex.ErrorCode == unchecked((int)VoiceAssistantAPI.eALREADY_ENABLED))
        {
            SyraRex.Logging.FSLogWarning(LogSpeechControl.General, $"Callback method:{eventMethod.Method.GetType()} because cancel was not on a valid session.");
            // The HRESULT is returned unchanged so the caller can tell this case apart from the
            // eALREADY_DISABLED one.
            retCode = ex.ErrorCode;
        }
        catch (COMException ex) when (ex.ErrorCode == unchecked((int)VoiceAssistantAPI.eALREADY_DISABLED))
        {
            SyraRex.Logging.FSLogWarning(LogSpeechControl.General, $"Callback method:{eventMethod.Method.GetType()} because action was cancelled ");
            retCode = ex.ErrorCode;
        }
        catch (COMException ex) when (ex.ErrorCode == unchecked((int)VoiceAssistantAPI.eALREADY_INITIALIZED))
        {
            SyraRex.Logging.FSLogWarning(LogSpeechControl.General, $"Callback method:{eventMethod.Method.GetType()} because action was processed successfully.");
            // This code counts as success: the caller sees 0, the same as a normal return.
            retCode = 0;
        }
        catch (COMException ex) 
        {
            // Exception filters are tried in order, so this branch only sees COM errors other than
            // the three codes above.
            SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Callback method:{eventMethod.Method.GetType()} because of (HRESULT) 0x{ex.HResult:X}-{ex.Message}");
            retCode = ex.ErrorCode;
        }
        catch (System.Exception ex)
        {
            SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Callback method:{eventMethod.Method.GetType()}, Error:{ex}");
            // A non-COM exception has no VA HRESULT to pass back, so every such failure is
            // reported as eFAIL.
            retCode = unchecked((int)VoiceAssistantAPI.eFAIL);
        }
        return retCode;
    }
}
