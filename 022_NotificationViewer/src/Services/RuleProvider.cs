/*
 * Stores the user's rules: every operation reads the whole rules file into a list, changes it in
 * memory and writes the whole list back, so list position is the rule's order and the last writer
 * wins. Rules are matched by Id for replacement and deletion, by app, type and text for
 * duplicates, and by name for naming clashes. ValidateRulePattern tries a pattern on sample text
 * without touching the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace NotificationViewer.Services
{
    // Keeps the rules, in the order they apply, in <UserSettingsPath>\NotificationRules.json (a JSON array of RuleData),
    // where the screen reader reads them.
    public class RuleProvider(IAppConfig appConfig) : IRuleProvider
    {
        // How long a rule's pattern may take on an example text before it counts as timed out.
        private static readonly TimeSpan PatternTimeout = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Enums are written by name, not number, and the file is indented.
        /// </summary>
        internal static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

        private readonly string m_path = Path.Combine(appConfig.UserSettingsPath, "NotificationRules.json");

        public List<RuleData> GetAllRules()
        {
            // A missing file, or one holding JSON null, reads as no rules.
            return File.Exists(m_path) ? JsonSerializer.Deserialize<List<RuleData>>(File.ReadAllText(m_path), JsonOptions) ?? [] : [];
        }

        public void SaveRule(RuleData ruleData)
        {
            List<RuleData> rules = GetAllRules();
            if (string.IsNullOrEmpty(ruleData.Id))
            {
                // The new Id is written into the caller's object, so the caller knows the Id after
                // saving.
                ruleData.Id = Guid.NewGuid().ToString();
            }

            int index = rules.FindIndex(r => r.Id == ruleData.Id);
            if (index < 0)
            {
                rules.Add(ruleData);
            }
            else
            {
                // Replacing in place keeps the rule's position in the order.
                rules[index] = ruleData;
            }

            Write(rules);
        }

        public void SwapRules(int firstRulePosition, int secondRulePosition)
        {
            List<RuleData> rules = GetAllRules();
            (rules[firstRulePosition], rules[secondRulePosition]) = (rules[secondRulePosition], rules[firstRulePosition]);
            Write(rules);
        }

        public void DeleteRule(string ruleId)
        {
            List<RuleData> rules = GetAllRules();
            rules.RemoveAll(r => r.Id == ruleId);
            Write(rules);
        }

        // A rule exists when another one for the same app matches the same text the same way.
        public bool RuleExists(RuleData ruleData)
        {
            // App names compare ignoring case, but MatchText compares ordinally, so 'Mail' and
            // 'mail' count as different texts.
            return GetAllRules().Any(r => string.Equals(r.AppName, ruleData.AppName, StringComparison.OrdinalIgnoreCase) &&
                                          r.Type == ruleData.Type && r.MatchText == ruleData.MatchText);
        }

        public bool RuleWithDuplicateNameExists(string ruleName)
        {
            return GetAllRules().Any(r => string.Equals(r.Name, ruleName, StringComparison.OrdinalIgnoreCase));
        }

        public RegexValidationResult ValidateRulePattern(string notificationContent, string pattern)
        {
            try
            {
                // With the one-second limit, a runaway pattern ends in RegexMatchTimeoutException.
                // For example, pattern "^New" on "New message" gives NoError, while "[" gives
                // InvalidPattern through the ArgumentException branch.
                return Regex.IsMatch(notificationContent, pattern, RegexOptions.None, PatternTimeout) ? RegexValidationResult.NoError : RegexValidationResult.NoMatch;
            }
            catch (RegexMatchTimeoutException)
            {
                return RegexValidationResult.PatternTimedOut;
            }
            catch (ArgumentException)
            {
                return RegexValidationResult.InvalidPattern;
            }
        }

        private void Write(List<RuleData> rules)
        {
            File.WriteAllText(m_path, JsonSerializer.Serialize(rules, JsonOptions));
        }
    }
}
