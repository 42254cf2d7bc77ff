/*
 * Handles the JAWS.TellAJoke intent by issuing one fixed JAWS command and returning the result of
 * ExecuteCommandAsync unchanged.
 */
namespace VoiceAssistant.Clients.JAWS
{
	using System.Collections.Generic;
	using System.Threading.Tasks;

	internal class TellAJokeIntent : IntentHandlerBase
	{
		public TellAJokeIntent() : base("JAWS.TellAJoke"){
		}

		/// <summary>
		/// Passes null rather than an enum type; OnIntentInternal never reads the recognition
		/// response.
		/// </summary>
		public override IReadOnlyList<string> Entities => EnumToStrings(null);

		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_TellAJoke).ConfigureAwait(false);
		}
	}
}
