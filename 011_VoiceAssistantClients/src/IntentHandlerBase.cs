/*
 * Base class for single intent handlers. OnIntent reports the handler to the optional callbacks,
 * returns false for a null command, and otherwise hands the command to the subclass's
 * OnIntentInternal. Subclasses supply Entities and never ask for target-client priority.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Recognition.Interfaces;
using VoiceAssistantTypeLib;
using SyraRex;
using VoiceAssistant.Shared;

namespace VoiceAssistant.Clients
{
	internal abstract class IntentHandlerBase : IIntentHandler, IIntentHandlerBase
	{
		public IntentHandlerBase(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }
		public abstract IReadOnlyList<string> Entities { get; }
		public bool PrioritizeTargetClient { get => false; }

		/// <summary>
		/// A null type gives an empty list. For a non-enum type Enum.GetValues throws, the
		/// exception is swallowed, and the list again comes back empty.
		/// </summary>
		protected static List<string> EnumToStrings(Type? enumType = null)
		{
			List<string> values = new List<string>();
			if (enumType != null)
			{
				try
				{
					foreach (var value in Enum.GetValues(enumType))
					{
						values.Add(value.ToString() ?? string.Empty);
					}
				}
				catch { }
			}
			return values;
		}

		public async Task<bool> OnIntent(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
		{
			intentHandlerCallbacks?.IntentHandlerCalled(this);

			if (voiceCommandInfo == null)
			{
				return false;
			}

			return await this.OnIntentInternal(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks);
		}

		protected abstract Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks);
	}
	
}
