using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VoiceAssistant.Clients.ZoomText
{
	/// <summary>
	/// Intent Handler for ZT.SwitchApplication
	/// </summary>
	class SwitchApplicationIntent : IntentHandlerBase
	{
		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SwitchApplicationIntent() : base("ZT.SwitchApplication")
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
		/// Switch ZoomText applications
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_SwitchApplication).ConfigureAwait(false);
		}
		#endregion // IntentHandlerBase overrides
	}
}
