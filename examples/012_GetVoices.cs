using System;
using System.IO;
using GetVoices.Models;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- voices &lt;GetVoices.xml&gt;: installs the settings file beside GetVoices, as its setup does, and lists the downloadable voices.</summary>
        private static int Voices(string[] input)
        {
            File.Copy(input[0], Path.Combine(AppContext.BaseDirectory, "GetVoices.xml"), true);
            var server = new VoiceServer();
            if (!server.Connect())
            {
                Console.WriteLine(server.ErrorString);
                return 1;
            }
            foreach (Voice voice in server.Voices)
                Console.WriteLine($"{voice.VoiceName} ({voice.VoiceType}, {voice.Language}) {voice.MajorVersion}.{voice.MinorVersion}.{voice.BuildVersion} {voice.DownloadURL}");
            return 0;
        }
    }
}
