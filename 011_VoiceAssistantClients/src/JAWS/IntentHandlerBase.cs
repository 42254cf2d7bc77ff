using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VoiceAssistant.Shared;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
	/// <summary>
	/// JAWS specific base class for intent handler
	/// </summary>
	abstract class IntentHandlerBase : VoiceAssistant.Clients.IntentHandlerBase
	{
		#region protected method
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Intent Name</param>
		public IntentHandlerBase(string name) : base(name)
		{
		}

		/// <summary>
		/// Registered JAWS clients, or an empty collection when none are available
		/// </summary>
		private VoiceAssistantClients<VoiceAssistantTypeLib.IJAWSEvents> JAWSClients => VoiceAssistantClients.Instance?.JAWSClients ?? new VoiceAssistantClients<VoiceAssistantTypeLib.IJAWSEvents>();

		/// <summary>
		/// Determine if voiceAssistant is JAWS JAWS voice assistant
		/// </summary>
		/// <param name="voiceAssistant"></param>
		/// <returns></returns>
		protected bool IsJAWSVoiceAssistant(VoiceAssistantTypeLib.IVoiceAssistant voiceAssistant)
		{
			return JAWSClients.ContainsClient(voiceAssistant);
		}

		/// <summary>
		/// None - no defined JAWS entities/grammar
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <returns></returns>
		protected async Task<bool> NoneAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly)
		{
			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "None", (jawsEvents) =>
			{
				jawsEvents?.None();
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Handle JAWS.Help voice commands
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="helpTopics"></param>
		/// <returns></returns>
		protected async Task<bool> HelpAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.HelpTopics helpTopics)
		{
			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "Help", (jawsEvents) =>
			{
				jawsEvents?.Help(helpTopics);
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Handle Set Voice Rate
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="rate"></param>
		/// <returns></returns>
		protected async Task<bool> SetVoiceRateAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, uint rate)
		{
			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "SetVoiceRate", (jawsEvents) =>
			{
				jawsEvents?.SetVoiceRate(rate);
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Call JAWS execute command on registered JAWS voice assistance
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="cmd"></param>
		/// <returns>return true if handled</returns>
		/// <remarks>Execute Command API doesn't have frequency and thus no hint on which voice assistant.</remarks>
		protected async Task<bool> ExecuteCommandAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.JAWSExecuteCmds cmd)
		{
			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, cmd.ToString(), (jawsEvents) =>
			{
				jawsEvents?.ExecuteCommand(cmd);
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Execute Command with suppled commands map
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="intentHandlerCallbacks"></param>
		/// <param name="cmds"></param>
		/// <param name="cmdName"></param>
		/// <returns></returns>
		protected async Task<bool> ExecuteCommandAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks, Dictionary<string, VoiceAssistantTypeLib.JAWSExecuteCmds> cmds, string cmdName)
		{
			VoiceAssistantTypeLib.JAWSExecuteCmds cmd = VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_None;
			if (cmds != null && cmdName != null)
			{
				if (cmds.ContainsKey(cmdName))
				{
					cmd = cmds[cmdName];
				}
				else if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
				{
					string msg = $"{cmdName} is not one of the supported commands: ";
					foreach (var item in cmds)
					{
						msg = $"{msg}, {item}";
					}

					intentHandlerCallbacks?.DiagnosticOutput(msg);
				}

			}

			if (cmd == VoiceAssistantTypeLib.JAWSExecuteCmds.JAWSExecuteCmds_None)
			{
				return false;
			}

			return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, cmd);
		}

		/// <summary>
		/// Handle Enable Feature
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="enable"></param>
		/// <param name="feature"></param>
		/// <returns></returns>
		protected async Task<bool> EnableFeatureAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.JAWSEnable enable, VoiceAssistantTypeLib.JAWSFeature feature)
		{
			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableFeature", (jawsEvents) =>
			{
				jawsEvents?.EnableFeature(enable, feature);
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Handle Navigate
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="direction"></param>
		/// <param name="element"></param>
		/// <returns></returns>
		protected async Task<bool> NavigateAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.JAWSNavigateDirection direction, VoiceAssistantTypeLib.JAWSNavigateElement element)
		{

			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "Navigate", (jawsEvents) =>
			{
				jawsEvents?.Navigate(direction, element);
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Process the target in JAWS
		/// </summary>
		/// <param name="voiceCommandInfo"></param>
		/// <param name="targetClientOnly"></param>
		/// <param name="action"></param>
		/// <param name="target"></param>
		/// <returns></returns>
		protected async Task<bool> ProcessTargetAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.JAWSProcessTargetAction action, VoiceAssistantTypeLib.JAWSFeatureTarget target)
		{
			return await JAWSClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "ProcessTarget", (jawsEvents) =>
			{
				var jawsEvents2 = jawsEvents as VoiceAssistantTypeLib.IJAWSEvents2;
				if (jawsEvents2 != null)
				{
					jawsEvents2?.ProcessTarget2(action, target);
				}
				else
				{
					// Provide backward compatibility
					switch (action)
					{
						case VoiceAssistantTypeLib.JAWSProcessTargetAction.JAWSProcessTargetAction_StopOCR:
							jawsEvents.ProcessTarget(JAWSFeature.JAWSFeature_OCR, target, 0);
							break;

						case VoiceAssistantTypeLib.JAWSProcessTargetAction.JAWSProcessTargetAction_StartOCR:
							jawsEvents.ProcessTarget(JAWSFeature.JAWSFeature_OCR, target, 1);
							break;
					}
				}
			}).ConfigureAwait(false);
		}
		#endregion // protected method
	}
}
