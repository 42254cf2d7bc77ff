using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VoiceAssistant.Clients.JAWS
{
	/// <summary>
	/// Intent Handler for JAWS.ChangeSetting
	/// </summary>
	class ChangeSettingIntent : IntentHandlerBase
	{
		/// <summary>
		/// Intent Handler Entities
		/// </summary>
		enum ChangeSettingEntities
		{
			EnableDisable,	// Enable or Disable
			Feature,
			SoundChannel,	// When Feature is sound, change sound channel, left, right, or balance
		};

		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ChangeSettingIntent() : base("JAWS.ChangeSetting")
		{
		}
		#endregion // public -- constructor

		#region IntentHandlerBase overrides
		/// <summary>
		/// Entities - Filter out invalid entites that have CheckHandler attribute with return non-zero
		/// </summary>
		/// <remarks>This triggers recompiling intern so grammar file is updated</remarks>
		public override IReadOnlyList<string> Entities => EnumToStrings(typeof(ChangeSettingEntities));

		/// <summary>
		/// Change feature per entities
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			var entities = EntityHelper.GetEntitiesValues<ChangeSettingEntities>(voiceCommandInfo.LanguageRecognitionResponse);
			var feature = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.Feature);
			if (string.IsNullOrWhiteSpace(feature))
			{
				if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
				{
					string diagnosticMsg = $"Cannot find entity: {ChangeSettingEntities.Feature}";
					intentHandlerCallbacks?.DiagnosticOutput(diagnosticMsg);
				}

				return false;
			}

			if (feature == "sound")
			{
				return await ChangeSoundAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, entities).ConfigureAwait(false);
			}

			return await ChangeFeatureAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, entities).ConfigureAwait(false);
		}

		/// <summary>
		/// Change feature
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <param name="entities"></param>
		/// <returns></returns>
		private async Task<bool> ChangeFeatureAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
		{
			var f = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.Feature);
			var enable = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.EnableDisable);

			var feature = EntityHelper.GetJAWSFeature(f);
			var _enable = EntityHelper.GetEnable(enable);

			if (feature == VoiceAssistantTypeLib.JAWSFeature.JAWSFeature_None)
			{
				if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
				{
					string diagnosticMsg = $"The value of {ChangeSettingEntities.Feature} is {f}";
					intentHandlerCallbacks?.DiagnosticOutput(diagnosticMsg);
				}

				return false;
			}

			return await EnableFeatureAsync(voiceCommandInfo, targetClientOnly, _enable, feature).ConfigureAwait(false);
		}

		/// <summary>
		/// Change sound entities
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <param name="entities"></param>
		/// <returns></returns>
		private async Task<bool> ChangeSoundAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
		{
			var soundChannel = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.SoundChannel);

			var commandMap = new Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds>()
			{
				{"left", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_RouteJAWSSoundLeft},
				{"right", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_RouteJAWSSoundRight},
				{"center", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_RestoreJAWSSoundBalance},
			};

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, commandMap, soundChannel).ConfigureAwait(false);
		}
		#endregion // IntentHandlerBase overrides
	}
}
