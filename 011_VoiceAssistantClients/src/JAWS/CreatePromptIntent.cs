using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VoiceAssistant.Clients.JAWS
{
	/// <summary>
	/// Intent Handler for JAWS.CreatePrompt
	/// </summary>
	class CreatePromptIntent : IntentHandlerBase
	{
		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public CreatePromptIntent() : base("JAWS.CreatePrompt")
		{
		}
		#endregion // public -- constructor

		#region IntentHandlerBase overrides
		/// <summary>
		/// Entities - Filter out invalid entites that have CheckHandler attribute with return non-zero
		/// </summary>
		/// <remarks>This triggers recompiling intern so grammar file is updated</remarks>
		public override IReadOnlyList<string> Entities => EnumToStrings();

		/// <summary>
		/// Create Prompt
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_CreatePrompt).ConfigureAwait(false);
		}
		#endregion // IntentHandlerBase overrides
	}
}
