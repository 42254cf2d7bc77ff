/*
 * Groups several intent handlers under one name and tries them in array order, stopping at the
 * first one that reports the intent handled. The combined result is true only if some inner
 * handler returned true; a null command or handler array gives false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Recognition.Interfaces;

namespace VoiceAssistant.Clients
{
	internal class CombinedIntentHandlers : IIntentHandler, IIntentHandlerBase
	{
		private readonly IIntentHandler[] _intentHandlers;

		public CombinedIntentHandlers(string name, bool prioritizeTargetClient, IIntentHandler[] intentHandlers)
		{
			this.Name = name;
			this.PrioritizeTargetClient = prioritizeTargetClient;
			_intentHandlers = intentHandlers;
		}

		public string Name { get; private set; }

		public IReadOnlyList<string> Entities
		{
			get { return new List<string>(); }
		}

		public bool PrioritizeTargetClient { get; private set; }

		public async Task<bool> OnIntent(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			// The callback is told about this handler before the null checks, so callers see it
			// even when nothing is dispatched.
			intentHandlerCallbacks?.IntentHandlerCalled(this);

			if (voiceCommandInfo == null || _intentHandlers == null)
			{
				return false;
			}

			foreach (var intentHandler in _intentHandlers)
			{
				if (await intentHandler.OnIntent(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks).ConfigureAwait(false))
				{
					return true;
				}
			}

			return false;
		}
	}
}
