using System.Collections.Generic;

namespace NotificationViewer.Services
{
    // This interface lets the main application access the user-defined rules.
    public interface IRuleProvider
    {
        // Returns a new List of all the existing rules.
        List<RuleData> GetAllRules();

        // Inserts or updates a rule.
        void SaveRule(RuleData ruleData);

        // Swaps two rules (by their position numbers)
        void SwapRules(int firstRulePosition, int secondRulePosition);

        // Deletes the specified rule.
        void DeleteRule(string ruleId);

        // Determines whether a rule already exists.
        bool RuleExists(RuleData ruleData);

        // Determines whether a rule with the specified name already exists.
        bool RuleWithDuplicateNameExists(string ruleName);

        // Validates whether a regular expression applies to a string.
        RegexValidationResult ValidateRulePattern(string notificationContent, string pattern);
    }
}
