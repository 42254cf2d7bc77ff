using System.Net.NetworkInformation;

namespace SpeechControl
{
    internal static class NetworkHelper
    {
        /// <summary>Whether a network connection is up; returns an HRESULT (negative on failure).</summary>
        public static int GetIsConnectedToInternet(out bool isConnected)
        {
            try
            {
                isConnected = NetworkInterface.GetIsNetworkAvailable();
                return 0;
            }
            catch (NetworkInformationException ex)
            {
                isConnected = false;
                return ex.HResult;
            }
        }
    }
}
