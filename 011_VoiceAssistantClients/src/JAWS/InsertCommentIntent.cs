using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace VoiceAssistant.Clients.JAWS
{
	/// <summary>
	/// Intent Handler for JAWS.InsertComment
	/// </summary>
	class InsertCommentIntent : IntentHandlerBase
	{
		/// <summary>
		/// Intent Handler Entities
		/// </summary>
		[Obfuscation(Feature = "-rename", Exclude = false)]
		enum InsertCommentEntities
		{
			WordObject,
		};
		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InsertCommentIntent() : base("JAWS.InsertComment")
		{
		}
		#endregion // public -- constructor

		#region IntentHandlerBase overrides
		/// <summary>
		/// Entities - Filter out invalid entites that have CheckHandler attribute with return non-zero
		/// </summary>
		/// <remarks>This triggers recompiling intern so grammar file is updated</remarks>
		public override IReadOnlyList<string> Entities => EnumToStrings(typeof(InsertCommentEntities));

		/// <summary>
		/// Insert a comment in JAWS
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			var entities = EntityHelper.GetEntitiesValues<InsertCommentEntities>(voiceCommandInfo.LanguageRecognitionResponse);
			var wordObject = EntityHelper.GetFirstEntity<InsertCommentEntities>(entities, InsertCommentEntities.WordObject);

			if (!string.IsNullOrWhiteSpace(wordObject) && wordObject != "comment")
			{
				// WordObject shouldn't exist and only used to buffer "comment"
				if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
				{
					string diagnosticMsg = $"{InsertCommentEntities.WordObject} doesn't exist or is \"comment\"";
					intentHandlerCallbacks?.DiagnosticOutput(diagnosticMsg);
				}

				return false;
			}

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_InsertComment).ConfigureAwait(false);
		}
		#endregion // IntentHandlerBase overrides
	}
}
