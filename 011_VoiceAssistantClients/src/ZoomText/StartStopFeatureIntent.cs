/*
 * Turns a recognised ZT.StartStopFeature voice command into one ZoomText action. The first value
 * of each entity is read, and an app reader mode entity can stand in for the feature. The action
 * entity then picks a command map or a dedicated launch call. Close and create go only through
 * their own maps, and any other action, including none, is treated as start. Each path ends in one
 * awaited base class call whose boolean becomes the result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistant.Shared;

namespace VoiceAssistant.Clients.ZoomText
{
	/// <summary>
	/// Intent Handler for ZT.StartStopFeature
	/// </summary>
	class StartStopFeatureIntent : IntentHandlerBase
	{
		#region public -- constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public StartStopFeatureIntent() : base("ZT.StartStopFeature")
		{
		}
		#endregion // public -- constructor

		#region IntentHandlerBase overrides
		/// <summary>
		/// Entities - Filter out invalid entites that have CheckHandler attribute with return non-zero
		/// </summary>
		/// <remarks>This triggers recompiling intern so grammar file is updated</remarks>
		public override IReadOnlyList<string> Entities => EnumToStrings(typeof(StartCloseFeatureEntities));

		/// <summary>
		/// Start or Stop a feature
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <returns></returns>
		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
		{
			// Values are indexed by the enum members below, one string per entity, so each read
			// that follows uses those members as keys.
			var entities = EntityHelper.GetEntitiesFirstValue<StartCloseFeatureEntities>(voiceCommandInfo.LanguageRecognitionResponse);
			var action = entities?[StartCloseFeatureEntities.action];
			var feature = entities?[StartCloseFeatureEntities.zoomtextFeature];
			// Stays None unless an app reader mode entity matches; the start path passes it on
			// unchanged.
			var appReaderFeature = VoiceAssistantTypeLib.AppReaderViews.AppReaderViews_None;

			// App Reader Modes are in their own entity
			if (feature == null || feature == "appReader")
			{
				// This is read only when no feature was heard or the feature is already appReader.
				// A matched mode forces the feature to appReader: for example, no feature plus
				// mode "textView" gives appReader with the text view. An unmatched mode leaves the
				// feature as it was, so it may still be null.
				var appReaderMode = entities?[StartCloseFeatureEntities.appReaderMode];
				switch (appReaderMode)
				{
					case "appView":
						feature = "appReader";
						appReaderFeature = VoiceAssistantTypeLib.AppReaderViews.AppReaderViews_AppView;
						break;

					case "textView":
						feature = "appReader";
						appReaderFeature = VoiceAssistantTypeLib.AppReaderViews.AppReaderViews_TextView;
						break;

					case "speakIt":
						feature = "appReader";
						appReaderFeature = VoiceAssistantTypeLib.AppReaderViews.AppReaderViews_SpeakIt;
						break;
				}

			}

			// Actions are compared exactly and case-sensitively; for example, "close" with feature
			// "finder" maps to the CloseFinder command.
			if (action == "close")
			{
				Dictionary<string, VoiceAssistantTypeLib.ExecuteCmds> commandMap = new()
				{
					{"overviewMode", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CloseViewMode},
					{"appReader", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CloseAppReader},
					{"finder", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CloseFinder},
					{"camera", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CloseCamera},
					{"backgroundReader", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CloseBackgroundReader},
					{"recorder", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CloseRecorder},
				};

				return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, commandMap, feature).ConfigureAwait(false);
			}
			else if (action == "create")
			{
				// Only freezeView can be created; any other feature reaches the lookup as a name
				// missing from this map.
				Dictionary<string, VoiceAssistantTypeLib.ExecuteCmds> commandMap = new()
				{
					{"freezeView", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_CreateFreezeView},
				};

				return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, commandMap, feature).ConfigureAwait(false);
			}

			// start
			switch (feature)
			{
				// A feature of appReader without a matched mode launches with the None view.
				case "appReader":
					return await LaunchAppReader(voiceCommandInfo, targetClientOnly, appReaderFeature).ConfigureAwait(false);

				case "camera":
					// Camera start passes the current camera mode instead of going through a map
					// lookup.
					return await LaunchCamera(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.CameraModes.CameraModes_Current).ConfigureAwait(false);

				case "help":
					return await HelpAsync(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.HelpTopics.HelpTopics_VoiceAssistant).ConfigureAwait(false);

				default:
					{
						// Lookups that reach this map can carry a null feature, for example when
						// neither a feature nor a known mode was heard.
						Dictionary<string, VoiceAssistantTypeLib.ExecuteCmds> commandMap = new()
						{
							{"userInterface", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_ShowUserInterface},
							{"quickAccessBar", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_ShowQuickAccessBar},
							{"aboutDialog", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_OpenAboutDialog},
							{"overviewMode", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_ViewMode},
							{"finder", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_OpenFinder},
							{"backgroundReader", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_OpenBackgroundReader},
							{"recorder", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_StartRecorder},
							{"messageCenter", VoiceAssistantTypeLib.ExecuteCmds.ExecuteCmds_LaunchMessageCenter},
						};

						return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, commandMap, feature).ConfigureAwait(false);
					}
			}
		}
		#endregion // IntentHandlerBase overrides

		#region private enum
		/// <summary>
		/// ZoomText feature entities
		/// </summary>
		[Obfuscation(Feature = "-rename", Exclude = false)]
		enum StartCloseFeatureEntities
		{
			/// <summary>
			/// These members are the keys for the entity values read in OnIntentInternal and are
			/// listed through Entities.
			/// </summary>
			action,
			zoomtextFeature,
			appReaderMode,
		};
		#endregion // private enum
	}
}
