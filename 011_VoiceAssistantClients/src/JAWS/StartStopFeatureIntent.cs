/*
 * Routes a recognized JAWS.StartStopFeature voice command to a JAWS execute command.
 * OnIntentInternal reads the entity values, keyed by the LaunchWindowEntities enum, from the
 * language recognition response. It checks the categories in a fixed order and hands the first
 * non-blank value to the matching Launch method. Each Launch method builds a phrase-to-command
 * table and passes it, with the phrase, to the base class's ExecuteCommandAsync, whose result
 * becomes the handler's result. A product request also needs suitable action values. When nothing
 * qualifies, the handler returns false and may write a diagnostic message.
 */
namespace VoiceAssistant.Clients.JAWS
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Threading.Tasks;

	internal class StartStopFeatureIntent : IntentHandlerBase
	{
		public StartStopFeatureIntent() : base("JAWS.StartStopFeature"){
		}

		#pragma warning disable CA1034 // Do not nest enumerations

		/// <summary>
		/// A describer that ensures that windows etc are properly recognized
		/// </summary>
		[Obfuscation(Feature="-rename", Exclude=false)]
		private enum LaunchWindowEntities
		{
			/// <summary>
			/// The diagnostic messages below print these member names, and both Entities and
			/// GetEntitiesValues are driven by this enum type, so renaming a member changes what is
			/// reported and looked up.
			/// </summary>
			HTMLObject,
			Manager,
			OutlookObject,
			WordObject,
			/// <summary>
			/// Not a category of its own: its values are only read when a Products value is
			/// present, and are passed along as the actions.
			/// </summary>
			action,
			Products
		}
		#pragma warning restore CA1034 // Do not nest enumerations

		/// <summary>
		/// Gets the set of items to be handled.
		/// </summary>
		public override IReadOnlyList<string> Entities => EnumToStrings(typeof(LaunchWindowEntities));

		protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			// May be null, which the ?. on the action lookup further down guards against.
			IReadOnlyDictionary<LaunchWindowEntities,
				IReadOnlyList<string>>? entities =
				EntityHelper.GetEntitiesValues<LaunchWindowEntities>(
					voiceCommandInfo.LanguageRecognitionResponse);

			// Categories are tried in the order Manager, OutlookObject, WordObject, HTMLObject,
			// Products, and the first non-blank value wins. With a Manager value "Settings" and a
			// WordObject value "comment", only the manager table is consulted.
			string? firstIntent = EntityHelper.GetFirstEntity(entities, LaunchWindowEntities.Manager);
			if (!string.IsNullOrWhiteSpace(firstIntent))
			{
				return await LaunchManagerCommand(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, firstIntent).ConfigureAwait(false);
			}

			firstIntent = EntityHelper.GetFirstEntity(entities, LaunchWindowEntities.OutlookObject);
			if (!string.IsNullOrWhiteSpace(firstIntent))
			{
				return await LaunchOutlookCommand(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, firstIntent).ConfigureAwait(false);
			}

			firstIntent = EntityHelper.GetFirstEntity(entities, LaunchWindowEntities.WordObject);
			if (!string.IsNullOrWhiteSpace(firstIntent))
			{
				return await LaunchWordCommand(voiceCommandInfo,
				targetClientOnly, intentHandlerCallbacks, firstIntent).ConfigureAwait(false);
			}

			firstIntent = EntityHelper.GetFirstEntity(entities, LaunchWindowEntities.HTMLObject);
			if (!string.IsNullOrWhiteSpace(firstIntent))
			{
				return await LaunchHTMLCommand(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, firstIntent).ConfigureAwait(false);
			}

			firstIntent = EntityHelper.GetFirstEntity(entities, LaunchWindowEntities.Products);
			if (!string.IsNullOrWhiteSpace(firstIntent))
			{
				// If entities is null, null is passed as the actions, and LaunchProductCommand
				// then rejects the request.
				return await LaunchProductCommand(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks,
					entities?[LaunchWindowEntities.action], firstIntent).ConfigureAwait(false);
			}

			// Reached only when every category is blank or missing. The message is only formatted
			// when diagnostics are enabled, and the method returns false either way.
			if(intentHandlerCallbacks?.EnableDiagnosticOutput == true)
			{
				string msg = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Cannot find one: {0}, {1}, {2}, {3}, {4}", LaunchWindowEntities.Manager,
					LaunchWindowEntities.OutlookObject,
					LaunchWindowEntities.WordObject,
					LaunchWindowEntities.HTMLObject, LaunchWindowEntities.Products);

				intentHandlerCallbacks?.DiagnosticOutput(msg);
			}

			return false;
		}

		/// <summary>
		/// The table is rebuilt on every call. It uses the default Dictionary comparer, which is
		/// case-sensitive, and its keys are in mixed case ("Settings", "messageCenter").
		/// </summary>
		private async Task<bool> LaunchManagerCommand(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks, string firstIntent)
		{
			var intent = new Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds>()
			{
				{ "window list", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewWindowList },
				{ "Command Search", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchCommandSearch },
				{ "Dictionary manager", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchDictionaryManager },
				{ "keyboard manager", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchKeyboardManager },
				{ "messageCenter", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchMessageCenter },
				{ "quick settings", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchQuickSettings },
				{ "Settings", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchSettingsCenter },
				{ "system tray", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchSystemTray },
				{ "voice profile", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_SelectVoiceProfile },
				{ "mathEditor", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ShowMathEditor },
				{ "mathViewer", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ShowMathViewer },
				{ "notification history", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ShowNotificationHistory },
				{ "FSCompanion", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_LaunchFSCompanion },
			};

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, intent, firstIntent).ConfigureAwait(false);
		}

		private async Task<bool> LaunchOutlookCommand(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks, string firstIntent)
		{
			var intent = new Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds>()
			{
				{ "calendarview", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_GoToCalendarView },
				{ "messagesview", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_GoToMessagesView },
				{ "contactsview", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_GoToContactsView },
				{ "taskview", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_GoToTasksView },
				{ "notesview", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_GoToNotesView },
				{ "AttachmentsList", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewAttachmentsList },
			};

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, intent, firstIntent).ConfigureAwait(false);
		}

		/// <summary>
		/// The phrases heading, table and graphic also appear in the Word table, mapped to the same
		/// commands, so the entity category, not the phrase, decides which table is used.
		/// </summary>
		private async Task<bool> LaunchHTMLCommand(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks, string firstIntent)
		{
			var intent = new Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds>()
			{
				{ "formField", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewFormFields },
				{ "graphic", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewGraphics },
				{ "heading", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewHeadings },
				{ "link", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewLinks },
				{ "table", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewTables },
				{ "glanceHighlight", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_SelectAGlanceHighlight },
			};

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, intent, firstIntent).ConfigureAwait(false);
		}

		/// <summary>
		/// Word's "field" maps to the same command as HTML's "formField".
		/// </summary>
		private async Task<bool> LaunchWordCommand(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks, string firstIntent)
		{
			var intent = new Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds>()
			{
				{ "comment", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewComments },
				{ "field", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewFormFields },
				{ "heading", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewHeadings },

				{ "grammatical error", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewGrammaticalErrors },
				{ "spelling error", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewSpellingErrors },
				{ "table", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewTables },
				{ "graphic", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_ViewGraphics },
			};

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, intent, firstIntent).ConfigureAwait(false);
		}


		/// <summary>
		/// Accepts only when actions contains "restart", or both "open" and "create". Otherwise it
		/// reports a diagnostic and returns false.
		/// </summary>
		private async Task<bool> LaunchProductCommand(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks,
			IReadOnlyList<string>? actions, string product)
		{
			// Bottom line: open or create or restart - otherwise we can't process it
			if(actions is not null)
			{
				// Tracks which of the three accepted actions appeared. Any other action value is
				// ignored, and a repeated value just sets its flag again.
				Dictionary<string, bool> actionFound = [];
				actionFound.Add("restart", false);
				actionFound.Add("open", false);
				actionFound.Add("create", false);

				foreach(string? entry in actions)
				{
					// The null check matters because Dictionary.ContainsKey throws on a null key.
					// Matching is exact and case-sensitive, so "Restart" does not count.
					if(entry is not null && actionFound.ContainsKey(entry))
					{
						actionFound[entry] = true;
					}
				}

				// Restart accepts on value
				// while Open/Create need to come together
				if(actionFound["restart"] || (actionFound["open"] && actionFound["create"]))
				{
					// Example: actions ["open"] fails, while ["open", "create"] or ["restart"]
					// passes. Every product key maps to RestartProduct, so open plus create also
					// issues a restart.
					Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds> intent = new()
					{
						{ "jaws", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_RestartProduct },
						{ "fusion", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_RestartProduct },
						{ "program", VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_RestartProduct },
					};

					return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, intent, product).ConfigureAwait(false);
				}
			}

			// Reached when actions is null or lacks the required values.
			if(intentHandlerCallbacks?.EnableDiagnosticOutput == true)
			{
				string msg = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} requires {1} to be \"{2}\", or both \"{3}\" and \"{4}\" for German",
					LaunchWindowEntities.Products,
					LaunchWindowEntities.action,
					"restart",
					"open",
					"create");

				intentHandlerCallbacks?.DiagnosticOutput(msg);
			}


			return false;
		}
	}


}
