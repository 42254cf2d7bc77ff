/*
 * Routes a recognized voice command to an intent handler, and keeps the registries of connected
 * client event sinks. FireIntentEventAsync checks the top intent's score, looks its handler up in
 * a static table by name, and falls back to the "None" handler when the intent is rejected or not
 * handled. The singleton holds one generic registry per client kind; each maps an event sink to
 * its owning assistant and process. A registration ends on explicit removal or when that process
 * exits. CallClientsAsync runs an action on the selected sinks through the command's ActionHelper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using VoiceAssistant.Shared;
using VoiceAssistant.Clients;
using VoiceAssistant.Clients.JAWS;
using VoiceAssistant.Clients.ZoomText;
using VoiceAssistantTypeLib;
using Recognition.Interfaces;
using SyraRex;

namespace VoiceAssistant
{
	public class VoiceAssistantClients
	{
		/// <summary>
		/// The lookup is an exact, case-sensitive match on the recognizer's intent name. Combined
		/// entries try their handlers in the order listed: ChangeNumber asks ZoomText first, and
		/// the other combined entries ask JAWS first. Only the None entry prioritizes the target
		/// client.
		/// </summary>
		private static readonly Dictionary<string, IIntentHandler> _intentHandlers = new Dictionary<string, IIntentHandler>()
		{
			{ "None", new CombinedIntentHandlers("Combined.None", true, [ new VoiceAssistant.Clients.JAWS.NoneIntent(), new VoiceAssistant.Clients.ZoomText.NoneIntent()]) },
			{ "CaptureScreen", new VoiceAssistant.Clients.ZoomText.CaptureScreenIntent() },
			{ "ChangeConfiguration", new VoiceAssistant.Clients.ZoomText.ChangeConfigurationIntent() },
			{ "ChangeNumber", new CombinedIntentHandlers("Combined.ChangeNumber", false, [ new VoiceAssistant.Clients.ZoomText.ChangeNumberIntent(), new VoiceAssistant.Clients.JAWS.ChangeNumberIntent()]) },
			{ "ChangeScheme", new VoiceAssistant.Clients.ZoomText.ChangeSchemeIntent() },
			{ "ChangeSetting", new CombinedIntentHandlers("Combined.ChangeSetting", false, [ new VoiceAssistant.Clients.JAWS.ChangeSettingIntent(), new VoiceAssistant.Clients.ZoomText.ChangeSettingIntent()]) },
			{ "ChangeVoiceRate", new CombinedIntentHandlers("Combined.ChangeVoiceRate", false, [ new VoiceAssistant.Clients.JAWS.ChangeVoiceRateIntent(), new VoiceAssistant.Clients.ZoomText.ChangeVoiceRateIntent()]) },
			{ "ChangeZoomLevel", new VoiceAssistant.Clients.ZoomText.ChangeZoomLevelIntent() },
			{ "CreatePrompt", new VoiceAssistant.Clients.JAWS.CreatePromptIntent() },
			{ "Help", new CombinedIntentHandlers("Combined.Help", false, [ new VoiceAssistant.Clients.JAWS.HelpIntent(), new VoiceAssistant.Clients.ZoomText.HelpIntent()]) },
			{ "InsertComment", new VoiceAssistant.Clients.JAWS.InsertCommentIntent() },
			{ "MoveMagnifierWindow", new VoiceAssistant.Clients.ZoomText.MoveMagnifierWindowIntent() },
			{ "Navigation", new VoiceAssistant.Clients.JAWS.NavigationIntent() },
			{ "ProcessTarget", new VoiceAssistant.Clients.JAWS.ProcessTargetIntent() },
			{ "ProcessText", new VoiceAssistant.Clients.JAWS.ProcessTextIntent() },
			{ "SayAddress", new VoiceAssistant.Clients.JAWS.SayAddressIntent() },
			{ "SayInformation", new CombinedIntentHandlers("Combined.SayInformation", false, [ new VoiceAssistant.Clients.JAWS.SayInformationIntent(), new VoiceAssistant.Clients.ZoomText.SayInformationIntent()]) },
			{ "Selection", new VoiceAssistant.Clients.JAWS.SelectionIntent() },
			{ "StartStopFeature", new CombinedIntentHandlers("Combined.StartStopFeature", false, [ new VoiceAssistant.Clients.JAWS.StartStopFeatureIntent(), new VoiceAssistant.Clients.ZoomText.StartStopFeatureIntent()]) },
			{ "SwitchApplication", new VoiceAssistant.Clients.ZoomText.SwitchApplicationIntent() },
			{ "SwitchScreen", new VoiceAssistant.Clients.ZoomText.SwitchScreenIntent() },
			{ "TellAJoke", new VoiceAssistant.Clients.JAWS.TellAJokeIntent() }
		};

		/// <summary>
		/// A score that is present and below 0.25 rejects the intent, so 0.2 falls back to None; a
		/// null score is accepted.
		/// </summary>
		public const double INTENT_SCORE_THRESHOLD = 0.25;
		private const string NoneIntent = "None";


		#region Constructor

		private VoiceAssistantClients()
		{
		}

		/// <summary>
		/// The constructor is private, so every caller shares this one instance and its two
		/// registries.
		/// </summary>
		public static VoiceAssistantClients Instance { get; } = new VoiceAssistantClients();

		#endregion


		internal VoiceAssistantClients<IZoomTextEvents> ZoomTextClients { get; } = new VoiceAssistantClients<IZoomTextEvents>();
		internal VoiceAssistantClients<IJAWSEvents> JAWSClients { get; } = new VoiceAssistantClients<IJAWSEvents>();

		public void AddClient(IVoiceAssistant voiceAssistant, IZoomTextEvents ztEvents, uint procId)
		{
			ZoomTextClients.AddClient(voiceAssistant, ztEvents, procId);
		}

		public void AddClient(IVoiceAssistant voiceAssistant, IJAWSEvents jawsEvents, uint procId)
		{
			JAWSClients.AddClient(voiceAssistant, jawsEvents, procId);
		}

		public void RemoveClient(IZoomTextEvents ztEvents)
		{
			ZoomTextClients.RemoveClient(ztEvents);
		}

		public void RemoveClient(IJAWSEvents jawsEvents)
		{
			JAWSClients.RemoveClient(jawsEvents);
		}

		/// <summary>
		/// Removes every sink this assistant registered, from both registries.
		/// </summary>
		public void RemoveClients(IVoiceAssistant voiceAssistant)
		{
			ZoomTextClients.RemoveClients(voiceAssistant);
			JAWSClients.RemoveClients(voiceAssistant);
		}

		/// <summary>
		/// Returns null when there is no recognition response. Otherwise it returns the top intent
		/// if that intent was accepted and handled, else "None"; the result of the None handler
		/// itself is ignored.
		/// </summary>
		public async Task<string?> FireIntentEventAsync(VoiceCommandInfo voiceCommandInfo, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			string? intent = null;

			if (voiceCommandInfo.LanguageRecognitionResponse != null)
			{
				var voiceCommand = voiceCommandInfo.VoiceCommand;
				var response = voiceCommandInfo.LanguageRecognitionResponse;

				if (voiceCommand != null)
				{
					Logging.FSLog(LogSpeechControl.General, "Message: " + voiceCommand);
				}

				intent = response.GetTopIntent();
				bool handled = false;

				if (IsValidIntent(response, intent))
				{
					handled = await this.InvokeEventHandlerAsync(voiceCommandInfo, intent ?? string.Empty, intentHandlerCallbacks);
				}

				// Reached both when the intent fails IsValidIntent and when its handler returns
				// false.
				if (!handled)
				{
					intent = NoneIntent;
					await this.InvokeEventHandlerAsync(voiceCommandInfo, intent, intentHandlerCallbacks);
				}
			}

			return intent;
		}

		private bool IsValidIntent(ILanguageRecognitionResponse response, string? intent)
		{
			if (response == null || string.IsNullOrWhiteSpace(intent))
			{
				return false;
			}

			var intents = response.GetIntents();

			if (intents == null)
			{
				return false;
			}

			// The top intent must also appear in the score map to be accepted.
			if (!intents.ContainsKey(intent))
			{
				return false;
			}

			var score = intents[intent];
			if (score.HasValue && score < INTENT_SCORE_THRESHOLD)
			{
				return false;
			}

			return true;
		}

		private async Task<bool> InvokeEventHandlerAsync(VoiceCommandInfo voiceCommandInfo, string intent, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			// A missing handler logs a warning and returns false, which makes FireIntentEventAsync
			// fall back to None.
			if (voiceCommandInfo == null || intent == null)
			{
				return false;
			}

			IIntentHandler? intentHandler = null;
			VoiceAssistantClients._intentHandlers.TryGetValue(intent, out intentHandler);
			if (intentHandler == null)
			{
				Logging.FSLogWarning(LogSpeechControl.General, string.Format("Failed to find handler for intent: {0}", intent));
				return false;
			}

			// With priority, the handler is first tried with targetClientOnly true, and then again
			// for all clients if that fails, so it can run twice for one command.
			if (intentHandler.PrioritizeTargetClient)
			{
				if (await intentHandler.OnIntent(voiceCommandInfo, true, intentHandlerCallbacks).ConfigureAwait(false))
				{
					return true;
				}
			}

			if (await intentHandler.OnIntent(voiceCommandInfo, false, intentHandlerCallbacks).ConfigureAwait(false))
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Registry of client event sinks of one kind, keyed by sink reference. Every access locks the
	/// dictionary itself.
	/// </summary>
	internal class VoiceAssistantClients<TYPE_CLIENT> where TYPE_CLIENT: class
	{
		private readonly Dictionary<TYPE_CLIENT, ClientInfo> _clients = new Dictionary<TYPE_CLIENT, ClientInfo>();
		#region Add/Remove

		/// <summary>
		/// A procId of 0 means the process is not tracked. If the process cannot be opened, the
		/// error is logged and the sink is still added without a process. A sink that is already
		/// registered is ignored, and that early return also skips a second Exited subscription.
		/// </summary>
		public void AddClient(IVoiceAssistant voiceAssistant, TYPE_CLIENT clientEventsHandler, uint procId)
		{
			if (clientEventsHandler == null)
			{
				return;
			}

			Process? process = null;

			try
			{
				if (procId != 0)
				{
					process = Process.GetProcessById((int)procId);
				}
			}
			catch (Exception ex)
			{
				Logging.FSLogError(LogSpeechControl.General, ex);
			}

			lock (_clients)
			{
				if (_clients.ContainsKey(clientEventsHandler))
				{
					return;
				}
				_clients.Add(clientEventsHandler, new ClientInfo(voiceAssistant, process));
			}

			// Runs outside the lock. Once the process exits, OnClientProcessExited removes every
			// sink recorded with its id.
			this.SubscribeProcessExitedEvent(process);
		}

		public void RemoveClient(TYPE_CLIENT? clientEventsHandler)
		{
			if (clientEventsHandler == null)
			{
				return;
			}

			lock (_clients)
			{
				foreach (var key in _clients.Keys)
				{
					// The class constraint makes == a reference comparison, not a call to Equals.
					if (key == clientEventsHandler)
					{
						this.UnsubscribeProcessExitedEvent(_clients[key]?.Process);
						_clients.Remove(key);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Called from the Exited handler; it can remove several sinks that share one process id.
		/// </summary>
		public void RemoveClients(int processId)
		{
			lock (_clients)
			{
				foreach (var key in _clients.Keys)
				{
					var process = _clients[key]?.Process;
					if (process?.Id == processId)
					{
						UnsubscribeProcessExitedEvent(process);
						_clients.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// A null argument matches sinks that were stored with a null assistant.
		/// </summary>
		public void RemoveClients(IVoiceAssistant? voiceAssistant)
		{
			lock (_clients)
			{
				foreach (var key in _clients.Keys)
				{
					if (voiceAssistant == _clients[key]?.VoiceAssistant)
					{
						this.UnsubscribeProcessExitedEvent(_clients[key]?.Process);
						_clients.Remove(key);
					}
				}
			}
		}

		public void RemoveAllClients()
		{
			lock (_clients)
			{
				foreach (var item in _clients)
				{
					this.UnsubscribeProcessExitedEvent(item.Value?.Process);
				}
				_clients.Clear();
			}
		}

		public bool ContainsClient(IVoiceAssistant? voiceAssistant)
		{
			if (voiceAssistant == null)
			{
				return false;
			}

			lock (_clients)
			{
				foreach (var key in _clients.Keys)
				{
					if (voiceAssistant == _clients[key]?.VoiceAssistant)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns a copy of the keys, so callers can iterate them without holding the lock.
		/// </summary>
		private TYPE_CLIENT[] GetAllClients()
		{
			lock (_clients)
			{
				try
				{
					return _clients.Keys.ToArray();
				}
				catch (ArrayTypeMismatchException)
				{
				}
				return new TYPE_CLIENT[] { };
			}
		}

		private TYPE_CLIENT[] GetAllClientsIfContains(IVoiceAssistant? voiceAssistant)
		{
			lock (_clients)
			{
				// ContainsClient takes the same lock again, which is allowed because Monitor locks
				// are reentrant. Note that a match returns every sink in the registry, not only
				// that assistant's sinks.
				if (this.ContainsClient(voiceAssistant))
				{
					return this.GetAllClients();
				}
			}

			return new TYPE_CLIENT[] { };
		}

		#endregion

		#region Exited Event

		private void SubscribeProcessExitedEvent(Process? process)
		{
			if (process != null)
			{
				// Process.Exited fires only while EnableRaisingEvents is true.
				process.EnableRaisingEvents = true;
				process.Exited += OnClientProcessExited;
			}
		}

		private void UnsubscribeProcessExitedEvent(Process? process)
		{
			if (process != null)
			{
				process.EnableRaisingEvents = false;
				process.Exited -= OnClientProcessExited;
			}
		}

		/// <summary>
		/// Process raises Exited on its own, apart from any caller, and RemoveClients takes the
		/// lock itself.
		/// </summary>
		private void OnClientProcessExited(object? sender, EventArgs e)
		{
			var process = sender as Process;
			if  (process != null)
			{
				RemoveClients(process.Id);
			}
		}

		#endregion

		/// <summary>
		/// Returns false when no sinks are selected, and true otherwise. It returns true even when
		/// actionHelper or action is null, so that nothing runs. It also returns true when an
		/// action throws, because the base ActionHelper catches the exception and the HRESULT is
		/// discarded here.
		/// </summary>
		internal async Task<bool> CallClientsAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, string actionName, Action<TYPE_CLIENT> action)
		{
			if (voiceCommandInfo == null)
			{
				return false;
			}

			TYPE_CLIENT[]? clients = null;
			if (targetClientOnly)
			{
				clients = GetAllClientsIfContains(voiceCommandInfo.VoiceAssistant);
			}
			else
			{
				clients = GetAllClients();
			}

			if (clients == null || clients.Length <= 0)
			{
				return false;
			}

			var actionHelper = voiceCommandInfo.ActionHelper;

			if (actionHelper == null || action == null)
			{
				return true;
			}

			// Sinks are called one at a time; each call runs on the thread pool and is awaited
			// before the next one starts.
			foreach (var client in clients)
			{
				await actionHelper.InvokeAsync(actionName, () =>
				{
					action(client);
				}).ConfigureAwait(false);
			}

			return true;
		}
	}

	/// <summary>
	/// Pairs a sink's owning assistant with its client process; either one may be null.
	/// </summary>
	internal class ClientInfo
	{
		public ClientInfo(IVoiceAssistant? voiceAssistant, Process? process)
		{
			this.VoiceAssistant = voiceAssistant;
			this.Process = process;
		}

		public IVoiceAssistant? VoiceAssistant { get; private set; }
		public Process? Process { get; private set; }
	}

	/// <summary>
	/// Unchanged after construction. FireIntentEventAsync reads the response; CallClientsAsync uses
	/// VoiceAssistant to select target clients and ActionHelper to run the actions.
	/// </summary>
	public class VoiceCommandInfo
	{
		public VoiceCommandInfo(string voiceCommand,
			ILanguageRecognitionResponse? languageRecognitionResponse,
			IVoiceAssistant voiceAssistant,
			string product,
			bool isFusion,
			ActionHelper actionHelper)
		{
			this.VoiceCommand = voiceCommand;
			this.LanguageRecognitionResponse = languageRecognitionResponse;
			this.VoiceAssistant = voiceAssistant;
			this.Product = product;
			this.IsFusion = isFusion;
			this.ActionHelper = actionHelper;
		}

		public string VoiceCommand { get; private set; }
		public ILanguageRecognitionResponse? LanguageRecognitionResponse { get; private set; }
		public IVoiceAssistant? VoiceAssistant { get; private set; }
		public string Product { get; private set; }
		public bool IsFusion { get; private set; }
		public ActionHelper ActionHelper { get; private set; }
	}
}
