/*
 * Contract for intent handlers: a target-client priority flag and an async command entry point.
 */
namespace VoiceAssistant.Clients;

using System.Threading.Tasks;

internal interface IIntentHandler : IIntentHandlerBase
{
	bool PrioritizeTargetClient { get; }
	Task<bool> OnIntent(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks);
}
