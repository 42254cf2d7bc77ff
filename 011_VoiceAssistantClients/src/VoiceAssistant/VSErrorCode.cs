namespace VoiceAssistant
{
	/// <summary>
	/// HRESULT values returned by ActionHelper
	/// </summary>
	public static class VSErrorCode
	{
		public const int S_OK = 0;
	}
}
