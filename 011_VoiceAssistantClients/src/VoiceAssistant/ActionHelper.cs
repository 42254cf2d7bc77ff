/*
 * Runs named actions and turns failures into HRESULT codes: S_OK on success or for a null action,
 * otherwise the exception's HResult, after passing the exception to the OnCatchException hook.
 */
using System;
using System.Threading.Tasks;
using VoiceAssistant.Shared;
using SyraRex;
using VoiceAssistant.Clients.ZoomText;
using VoiceAssistant.Clients.JAWS;
using Recognition.Interfaces;

namespace VoiceAssistant
{
	public class ActionHelper
	{
		public virtual int Invoke(string actionName, Action? action)
		{
			int hr = VSErrorCode.S_OK;

			if (action != null)
			{
				try
				{
					action.Invoke();
				}
				catch (Exception ex)
				{
					OnCatchException(actionName, ex);
					hr = ex.HResult;
				}
			}

			return hr;
		}

		public virtual async Task<int> InvokeAsync(string actionName, Action? action)
		{
			// Runs Invoke on the thread pool rather than on the caller's thread.
			return await Task<int>.Run(() =>
			{
				return Invoke(actionName, action);
			}).ConfigureAwait(false);
		}

		protected virtual void OnCatchException(string actionName, Exception ex)
		{
		}
	}
}
