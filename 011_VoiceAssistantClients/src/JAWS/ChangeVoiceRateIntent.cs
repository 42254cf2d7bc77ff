using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace VoiceAssistant.Clients.JAWS
{
	/// <summary>
	/// Intent Handler for JAWS.ChangeVoiceRate
	/// </summary>
	class ChangeVoiceRateIntent : IntentHandlerBase
	{
		/// <summary>
		/// Intent Handler Entities
		/// </summary>
		[Obfuscation(Feature = "-rename", Exclude = false)]
		enum ChangeVoiceRateEntities
		{
			number,
			SlowerFaster,
		};

		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ChangeVoiceRateIntent() : base("JAWS.ChangeVoiceRate")
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Intent Name</param>
		protected ChangeVoiceRateIntent(string name) : base(name)
		{
		}
		#endregion // public -- constructor

		#region IntentHandlerBase overrides
		/// <summary>
		/// Entities - Filter out invalid entites that have CheckHandler attribute with return non-zero
		/// </summary>
		/// <remarks>This triggers recompiling intern so grammar file is updated</remarks>
		public override IReadOnlyList<string> Entities => EnumToStrings(typeof(ChangeVoiceRateEntities));

		/// <summary>
		/// Change feature per entities
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			var entities = EntityHelper.GetEntitiesValues<ChangeVoiceRateEntities>(voiceCommandInfo.LanguageRecognitionResponse);
			var number = EntityHelper.GetFirstEntity(entities, ChangeVoiceRateEntities.number);
			if (uint.TryParse(number, out UInt32 voiceRate))
			{
				return await SetVoiceRateAsync(voiceCommandInfo, targetClientOnly, voiceRate).ConfigureAwait(false);
			}

			var slowerFaster = EntityHelper.GetFirstEntity(entities, ChangeVoiceRateEntities.SlowerFaster);
			if (!string.IsNullOrWhiteSpace(slowerFaster))
			{
				return await ChangeVoiceRateMapping(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, slowerFaster).ConfigureAwait(false);
			}

			if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
			{
				string diagnosticMsg = $"Cannot find {ChangeVoiceRateEntities.number} or {ChangeVoiceRateEntities.SlowerFaster}";
				intentHandlerCallbacks?.DiagnosticOutput(diagnosticMsg);
			}

			return false;
		}

		/// <summary>
		/// Change voice rate slower or faster
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <param name="slowerFaster"></param>
		/// <returns></returns>
		private async Task<bool> ChangeVoiceRateMapping(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks, string slowerFaster)
		{
			var commandMap = new Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds>()
			{
				{"faster", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_IncreaseVoiceRate},
				{"slower", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_DecreaseVoiceRate},
			};

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, commandMap, slowerFaster).ConfigureAwait(false);
		}
		#endregion // IntentHandlerBase overrides
	}
}
