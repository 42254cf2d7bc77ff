using System.Globalization;
using System.IO;

namespace MathServer
{
    /// <summary>
    /// What the host set through IMathServer, and the one event source the navigators raise to the host.
    /// </summary>
    internal static class Global
    {
        public static readonly MathContentEvents events = new MathContentEvents();

        public static string UserSettingsBaseDirectory;
        public static string DefaultSettingsBaseDirectory;
        public static string UserSettingsDirectory;
        public static string DefaultSettingsDirectory;
        public static string SpeechLanguageTLA;
        public static string BrailleLanguageTLA;
        public static bool IsMathCatEnabled = true;

        // The expression the host handed over last; a MathContent the host creates shows it.
        public static string CurrentMathML;

        private static Speech s_speech;

        public static Speech Speech
        {
            get { return s_speech ??= new Speech(); }
        }

        public static void ResetCache()
        {
            s_speech = null;
        }

        // Three-letter Windows language name of a LANGID (1033 -> "enu").
        public static string LanguageTLA(ushort langId)
        {
            return new CultureInfo(langId).ThreeLetterWindowsLanguageName.ToLowerInvariant();
        }

        public static string GetSettingsFilePath(string file)
        {
            return GetSettingsFilePath(file, SpeechLanguageTLA);
        }

        /// <summary>
        /// The first of: the language folders under the user and default settings bases, the user and default
        /// settings folders, the folder of this assembly (the English files shipped with it); null if none has it.
        /// </summary>
        public static string GetSettingsFilePath(string file, string languageTLA)
        {
            bool hasLanguage = !string.IsNullOrEmpty(languageTLA);
            string[] folders =
            {
                hasLanguage && UserSettingsBaseDirectory != null ? Path.Combine(UserSettingsBaseDirectory, languageTLA) : null,
                hasLanguage && DefaultSettingsBaseDirectory != null ? Path.Combine(DefaultSettingsBaseDirectory, languageTLA) : null,
                UserSettingsDirectory,
                DefaultSettingsDirectory,
                Path.GetDirectoryName(typeof(Global).Assembly.Location),
            };
            foreach (string folder in folders)
            {
                if (string.IsNullOrEmpty(folder))
                    continue;
                string path = Path.Combine(folder, file);
                if (File.Exists(path))
                    return path;
            }
            return null;
        }
    }
}
