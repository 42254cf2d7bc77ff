using CommunityToolkit.Mvvm.ComponentModel;
using NotificationViewer.Localization;
using NotificationViewer.Services;

namespace NotificationViewer.ViewModels
{
    // A rule type as the user picks it; its text is what the list shows.
    public class ObservableRuleType(RuleType type)
    {
        public RuleType Type { get; } = type;

        public override string ToString() => Type switch
        {
            RuleType.Contains => LocalizedStrings.RuleTypeContains,
            RuleType.BeginsWith => LocalizedStrings.RuleTypeBeginsWith,
            RuleType.EndsWith => LocalizedStrings.RuleTypeEndsWith,
            _ => LocalizedStrings.RuleTypeMatchesPattern,
        };
    }

    // A speech action and its parameter (shortened text or sound file) as the user edits them.
    public class ObservableSpeechAction : ObservableObject
    {
        private string m_actionParameter = string.Empty;

        public SpeechActionType ActionType { get; init; }

        public string ActionParameter
        {
            get => m_actionParameter;
            set => SetProperty(ref m_actionParameter, value);
        }

        public override string ToString() => ActionType switch
        {
            SpeechActionType.Mute => LocalizedStrings.MuteSpeechActionType,
            SpeechActionType.Shorten => LocalizedStrings.ShortenSpeechActionType,
            SpeechActionType.PlaySound => LocalizedStrings.PlaySoundSpeechActionType,
            _ => LocalizedStrings.SpeakFullSpeechActionType,
        };
    }

    // A braille action and its parameter (shortened flash message) as the user edits them.
    public class ObservableBrailleAction : ObservableObject
    {
        private string m_actionParameter = string.Empty;

        public BrailleActionType ActionType { get; init; }

        public string ActionParameter
        {
            get => m_actionParameter;
            set => SetProperty(ref m_actionParameter, value);
        }

        public override string ToString() => ActionType switch
        {
            BrailleActionType.ShowNothing => LocalizedStrings.ShowNothingBrailleActionType,
            BrailleActionType.FlashMessage => LocalizedStrings.FlashMessageBrailleActionType,
            _ => LocalizedStrings.ShortenFlashMessageBrailleActionType,
        };
    }
}
