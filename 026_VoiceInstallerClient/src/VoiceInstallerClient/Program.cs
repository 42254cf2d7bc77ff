/*
 * Entry point that builds a voice installer and starts its server exchange.
 */
namespace VoiceInstallerClient
{
    class Program
    {
        static void Main(string[] args)
        {
            VoiceInstaller voiceInstaller = new VoiceInstaller();
            voiceInstaller.CommunicateWithTheServer();
        }
    }
}
