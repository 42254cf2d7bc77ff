/*
 * Handles the ZoomText screen-capture intent: it takes no entities, and for every command it
 * returns the result of ExecuteCommandAsync with the CaptureScreen command as the handled flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyraRex;
using Recognition.Interfaces;
using VoiceAssistant.Shared;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.ZoomText
{
	internal partial class CaptureScreenIntent : IntentHandlerBase
	{
		public CaptureScreenIntent() : base("ZT.CaptureScreen")
		{
		}

		/// <summary>
		/// EnumToStrings(null) returns a new empty list on each read.
		/// </summary>
		public override IReadOnlyList<string> Entities => EnumToStrings(null);

		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, ExecuteCmds.ExecuteCmds_CaptureScreen).ConfigureAwait(false);
		}
	}
}
