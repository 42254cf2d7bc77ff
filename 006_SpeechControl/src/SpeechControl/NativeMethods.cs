using System;
using System.Runtime.InteropServices;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    internal static class NativeMethods
    {
        /// <summary>The ProgID the Voice Assistant class of this major version is registered under.</summary>
        internal static readonly string VoiceAssistantProgId = "SpeechControl.VoiceAssistant." + VoiceAssistantVersion.Major;

        [DllImport("kernel32.dll")]
        internal static extern uint GetCurrentProcessId();

        /// <summary>The CLSID registered for the Voice Assistant class (Windows registry, through its ProgID).</summary>
        internal static void GetVoiceAssistantClsid(ref Guid clsid)
        {
            Marshal.ThrowExceptionForHR(CLSIDFromProgID(VoiceAssistantProgId, out clsid));
        }

        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        private static extern int CLSIDFromProgID(string progId, out Guid clsid);
    }
}
