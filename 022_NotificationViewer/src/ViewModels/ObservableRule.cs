/*
 * Wraps a stored rule for editing in the list. Name, Enabled and the action parameters are live,
 * notifying copies, while the other fields are read from the original RuleData. ToRuleData
 * rebuilds a full RuleData from both, and equality compares those rebuilt rules field by field
 * through their string form.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NotificationViewer.Services;

namespace NotificationViewer.ViewModels
{
    // A rule as the Manage Rules list shows it; two are equal when they hold the same data.
    public class ObservableRule(RuleData rule) : ObservableObject
    {
        private readonly RuleData m_rule = rule;
        private string? m_name = rule.Name;
        private bool m_enabled = rule.Enabled;

        public string Id => m_rule.Id;

        public string? Name
        {
            get => m_name;
            set => SetProperty(ref m_name, value);
        }

        public bool Enabled
        {
            get => m_enabled;
            set => SetProperty(ref m_enabled, value);
        }

        public string AppName => m_rule.AppName;

        /// <summary>
        /// The action is copied, so edits to its parameter change only this wrapper until
        /// ToRuleData is called.
        /// </summary>
        public ObservableSpeechAction SpeechAction { get; } = new() { ActionType = rule.SpeechAction.ActionType, ActionParameter = rule.SpeechAction.ActionParameter };

        public ObservableBrailleAction BrailleAction { get; } = new() { ActionType = rule.BrailleAction.ActionType, ActionParameter = rule.BrailleAction.ActionParameter };

        public RuleData ToRuleData() => new()
        {
            Id = m_rule.Id,
            Name = Name,
            Type = m_rule.Type,
            AppName = m_rule.AppName,
            MatchText = m_rule.MatchText,
            ExcludeFromHistory = m_rule.ExcludeFromHistory,
            Enabled = Enabled,
            SpeechAction = new SpeechActionData { ActionType = SpeechAction.ActionType, ActionParameter = SpeechAction.ActionParameter },
            BrailleAction = new BrailleActionData { ActionType = BrailleAction.ActionType, ActionParameter = BrailleAction.ActionParameter },
        };

        /// <summary>
        /// Example: two wrappers of the same rule are equal until one is renamed; after that they
        /// differ but keep the same hash.
        /// </summary>
        public override bool Equals(object? obj) => obj is ObservableRule other && ToRuleData().ToString() == other.ToRuleData().ToString();

        /// <summary>
        /// Hashing only Id stays consistent with Equals, since equal rules have equal Ids, and the
        /// hash does not change when the name or state is edited.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();

        public static bool operator ==(ObservableRule? left, ObservableRule? right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ObservableRule? left, ObservableRule? right) => !(left == right);
    }
}
