/*
 * Identity shared by intent handlers: a name and its entity names.
 */
namespace VoiceAssistant.Clients
{
	using System.Collections.Generic;

	public interface IIntentHandlerBase
	{
		string Name { get; }

		IReadOnlyList<string> Entities { get; }
	}
}
