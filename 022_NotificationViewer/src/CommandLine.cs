/*
 * Turns the process arguments into configuration values read through Services.IAppConfig: a
 * language code, two settings paths and two on/off switches. The constructor runs the parse once,
 * so each property holds its final value as soon as the object exists. Arguments that match no
 * switch are logged as warnings and skipped.
 */
using System;
using System.Text.RegularExpressions;
using SyraRex;

namespace NotificationViewer
{
    public class CommandLine : Services.IAppConfig
    {
        /// <summary>
        /// Defaults stay in place when no matching argument is given: language "enu" and empty
        /// paths.
        /// </summary>
        public string Language { get; private set; } = "enu";
        public string UserSettingsPath { get; private set; } = String.Empty;
        public string SharedSettingsPath { get; private set; } = String.Empty;

        public CommandLine(string[] args)
        {
            Parse(args);
        }
        /// <summary>
        /// Enable debug mode.
        /// </summary>
        public bool DebugMode { get; private set; }

        /// <summary>
        /// Enable rules.
        /// </summary>
        public bool EnableRules { get; private set; }

        private void Parse(string[] args)
        {
            Logging.FSLog(Logger.General, "Parsing command line");

            try
            {
                // Each switch may start with / or - and is matched case-insensitively. The
                // patterns are not anchored, so the switch text may appear anywhere inside an
                // argument.
                var debugRegex = new Regex("[/-]debug", RegexOptions.IgnoreCase);
                // The capture takes everything after the equals sign and needs at least one
                // character, so "/language=" alone matches none of the patterns and is logged as a
                // skipped argument.
                var langRegex = new Regex("[/-]language=(.+)", RegexOptions.IgnoreCase);
                var settingsPathRegex = new Regex("[/-]userSettings=(.+)", RegexOptions.IgnoreCase);
                var sharedPathRegex = new Regex("[/-]sharedSettings=(.+)", RegexOptions.IgnoreCase);
                var rulesRegex = new Regex("[/-]enableRules", RegexOptions.IgnoreCase);

                // The checks run in a fixed order, and only the first pattern that matches an
                // argument is applied. A repeated value switch overwrites the earlier one, so the
                // last occurrence wins.
                foreach(string arg in args)
                {
                    Match? m = null;
                    if((m = debugRegex.Match(arg)).Success)
                    {
                        DebugMode = true;
                        Logging.FSLog(Logger.General, "DebugMode enabled");
                    }
                    else if((m = langRegex.Match(arg)).Success)
                    {
                        string lang_token = m.Groups[1].Value;
                        // Only surrounding quote characters are stripped: for /language="fra"
                        // group 1 is "fra" with its quotes, and Language becomes fra.
                        Language = lang_token.Trim('"');
                        Logging.FSLog(Logger.General, "Language="+ Language);
                    }
                    else if((m= settingsPathRegex.Match(arg)).Success)
                    {
                        string settings_token = m.Groups[1].Value;
                        UserSettingsPath = settings_token.Trim('"');
                        Logging.FSLog(Logger.General, "UserSettingsPath=" + UserSettingsPath);
                    }
                    else if((m=sharedPathRegex.Match(arg)).Success)
                    {
                        string path_token = m.Groups[1].Value;
                        SharedSettingsPath = path_token.Trim('"');
                        Logging.FSLog(Logger.General, "SharedSettingsPath=" + SharedSettingsPath);
                    }
                    else if((m=rulesRegex.Match(arg)).Success)
                    {
                        EnableRules = true;
                        Logging.FSLog(Logger.General, "Rules enabled");
                    }
                    else
                    {
                        Logging.FSLogWarning(Logger.General, "Skipping invalid arg: {0}", arg );
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops the loop but is only logged. Properties set before the failure
                // keep their values, and the rest keep their defaults.
                Logging.FSLogError(Logger.General, "Error parsing command line arguments: {0}", e);
            }
        }
    }
}
