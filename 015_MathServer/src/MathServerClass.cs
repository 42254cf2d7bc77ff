/*
 * Holds the host's settings calls and the per-expression entry points. Most setters either write
 * Global state and then call Global.ResetCache so cached speech data is rebuilt, or pass a value
 * to the MathCAT engine as a named string preference. GetDescription and ShowMathViewer also store
 * the MathML in Global.CurrentMathML, which the default MathContent constructor reads, so a
 * MathContent that COM creates afterwards works on that last expression. Braille calls return an
 * empty string while Global.IsMathCatEnabled is false.
 */
using System.Runtime.InteropServices;
using MathCatDotNetAPI;
using MathCatDotNetAPI.Enums;

namespace MathServer
{
    /// <summary>
    /// The COM class the screen reader creates (MathServerCLSID): settings, description and braille of MathML,
    /// and the Math Viewer.
    /// </summary>
    [ComVisible(true)]
    [Guid(MathServerCOMGuids.MathServerCLSID)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("MathServer.MathServer")]
    public class MathServer : IMathServer
    {
        public void SetSettingsBaseDirectories(string userSettingsBaseDirectory, string defaultSettingsBaseDirectory)
        {
            Global.UserSettingsBaseDirectory = userSettingsBaseDirectory;
            Global.DefaultSettingsBaseDirectory = defaultSettingsBaseDirectory;
            // Both directories are set before the reset, so the rebuilt cache sees the pair
            // together.
            Global.ResetCache();
        }

        public void SetSettingsDirectories(string userSettingsDirectory, string defaultSettingsDirectory)
        {
            Global.UserSettingsDirectory = userSettingsDirectory;
            Global.DefaultSettingsDirectory = defaultSettingsDirectory;
            Global.ResetCache();
        }

        public void SetBrailleCode(string brailleCode)
        {
            MathCat.SetPreference("BrailleCode", brailleCode);
        }

        public string GetDescription(string mathML)
        {
            // This is stored before parsing, so even MathML that fails to parse becomes the
            // expression a later default-constructed MathContent is built from.
            Global.CurrentMathML = mathML;
            try
            {
                // Parse throws when the XML doesn't load or doesn't match the MathML grammar as
                // exactly one element; the catch turns that into the error text.
                return Global.Speech.GetDescriptionForElement(MathContent.Parse(mathML, out _));
            }
            catch (System.Exception e)
            {
                System.Console.Write(e.ToString());
                return StringResource.DescriptionError;
            }
        }

        public string GetBraille(string mathML)
        {
            if (!Global.IsMathCatEnabled)
                return string.Empty;
            // The engine keeps this MathML, so the braille call that follows works on it.
            MathCat.SetMathML(mathML);
            return MathCat.GetBraille(string.Empty);
        }

        public void ShowMathViewer(string mathML)
        {
            Global.CurrentMathML = mathML;
            // Open returns once the viewer thread has started, without waiting for the window.
            MathViewerWindow.Open(new MathContent(mathML));
        }

        public void SetSpeechLanguage(ushort langId)
        {
            Global.SpeechLanguageTLA = Global.LanguageTLA(langId);
            Global.ResetCache();
        }

        public void SetBrailleLanguage(ushort langId, string languageTLA)
        {
            // An explicit three-letter code wins; null or empty falls back to the code mapped from
            // langId. Unlike the speech language, no cache reset follows.
            Global.BrailleLanguageTLA = string.IsNullOrEmpty(languageTLA) ? Global.LanguageTLA(langId) : languageTLA;
        }

        // MathCAT preferences: the engine keeps them.
        public void SetNavigationMode(int navigationMode) { MathCat.SetPreference("NavMode", navigationMode.ToString()); }

        public void SetNavigationVerbosity(int navigationVerbosity) { MathCat.SetPreference("NavVerbosity", navigationVerbosity.ToString()); }

        public void SetNavigationAutoZoom(int navigationAutoZoom) { MathCat.SetPreference("AutoZoomOut", navigationAutoZoom.ToString()); }

        public void SetSpeechStyle(int speechStyle) { MathCat.SetPreference("SpeechStyle", speechStyle.ToString()); }

        public void SetSpeechVerbosity(int speechVerbosity) { MathCat.SetPreference("Verbosity", speechVerbosity.ToString()); }

        public void SetBrailleNavigation(int brailleNavigation) { MathCat.SetPreference("BrailleNavHighlight", brailleNavigation.ToString()); }

        public void SetMathCatBrailleCode(int brailleMathCode)
        {
            // The int is cast to the BrailleCode enum and its member name is sent; a value with no
            // member, say 999, is sent as "999".
            MathCat.SetPreference("BrailleCode", ((BrailleCode)brailleMathCode).ToString());
        }

        public void SetIsMathCatEnabled(bool isEnabled)
        {
            Global.IsMathCatEnabled = isEnabled;
        }

        public void ResetCache()
        {
            Global.ResetCache();
        }
    }
}
