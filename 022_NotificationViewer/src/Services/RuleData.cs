/*
 * Data shapes of the rules file: RuleData with its speech and braille actions, serialized as they
 * stand by RuleProvider, plus RulePreviewData pairing a rule with sample text.
 */
namespace NotificationViewer.Services
{
    // A user-defined rule: how the screen reader speaks and brailles the notifications it matches.
    public class RuleData
    {
        public string Id { get; set; } = string.Empty;
        public string? Name { get; set; }
        public RuleType Type { get; set; }
        public string AppName { get; set; } = string.Empty;
        public string MatchText { get; set; } = string.Empty;
        public bool ExcludeFromHistory { get; set; }
        /// <summary>
        /// New rules start enabled, and an entry in the rules file without this property
        /// deserializes as enabled too.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public SpeechActionData SpeechAction { get; set; } = new();
        public BrailleActionData BrailleAction { get; set; } = new();

        /// <summary>
        /// Lists every field, both action types and parameters included. ObservableRule compares
        /// rules by this string, so a field left out here would be ignored by that equality.
        /// </summary>
        public override string ToString()
        {
            return $"Id={Id}, Name={Name}, Type={Type}, AppName={AppName}, MatchText={MatchText}, ExcludeFromHistory={ExcludeFromHistory}, " +
                   $"Enabled={Enabled}, SpeechAction={SpeechAction.ActionType}({SpeechAction.ActionParameter}), BrailleAction={BrailleAction.ActionType}({BrailleAction.ActionParameter})";
        }
    }

    public class SpeechActionData
    {
        public SpeechActionType ActionType { get; set; }
        public string ActionParameter { get; set; } = string.Empty;
    }

    public class BrailleActionData
    {
        public BrailleActionType ActionType { get; set; }
        public string ActionParameter { get; set; } = string.Empty;
    }

    // A rule and the notification text to show its effect on.
    public class RulePreviewData
    {
        public RuleData Rule { get; set; } = new();
        public string NotificationContent { get; set; } = string.Empty;
    }
}
