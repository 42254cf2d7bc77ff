/*
 * Callbacks a handler may use to report its invocation and diagnostic messages.
 */
namespace VoiceAssistant.Clients;

public interface IIntentHandlerCallbacks
{
	void IntentHandlerCalled(IIntentHandlerBase intentHandler);
	bool EnableDiagnosticOutput { get; }
	void DiagnosticOutput(string message);
}
