using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace VoiceAssistant.Clients.JAWS
{
	/// <summary>
	/// Intent Handler for JAWS.ChangeNumber
	/// </summary>
	class ChangeNumberIntent : ChangeVoiceRateIntent
	{
		/// <summary>
		/// Intent Handler Entities
		/// </summary>
		[Obfuscation(Feature = "-rename", Exclude = false)]
		enum ChangeNumberEntities
		{
			number,
		};

		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ChangeNumberIntent() : base("JAWS.ChangeNumber")
		{
		}
		#endregion // public -- constructor

		#region IntentHandlerBase overrides
		/// <summary>
		/// Entities - Filter out invalid entites that have CheckHandler attribute with return non-zero
		/// </summary>
		/// <remarks>This triggers recompiling intern so grammar file is updated</remarks>
		public override IReadOnlyList<string> Entities => EnumToStrings(typeof(ChangeNumberEntities));

		/// <summary>
		/// Change feature per entities
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			var entities = EntityHelper.GetEntitiesValues<ChangeNumberEntities>(voiceCommandInfo.LanguageRecognitionResponse);
			if(entities[ChangeNumberEntities.number].Count <= 0)
			{
				if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
				{
					string diagnosticMsg = $"Cannot find entity: {ChangeNumberEntities.number}";
					intentHandlerCallbacks?.DiagnosticOutput(diagnosticMsg);
				}

				return false;
			}

			return await base.OnIntentInternal(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks).ConfigureAwait(false);
		}
		#endregion // IntentHandlerBase overrides
	}
}
