/*
 * Names the rule match kinds, speech and Braille actions, regex check outcomes and telemetry data
 * points. Members have no explicit values, so they number from zero and reordering them changes
 * those numbers.
 */
namespace NotificationViewer.Services
{
    public enum RuleType
    {
        Contains,
        BeginsWith,
        EndsWith,
        MatchesPattern,
    }

    public enum SpeechActionType
    {
        Mute,
        Shorten,
        PlaySound,
        SpeakFull,
    }

    public enum BrailleActionType
    {
        ShowNothing,
        FlashMessage,
        ShortenFlashMessage,
    }

    public enum RegexValidationResult
    {
        NoError,
        NoMatch,
        InvalidPattern,
        InvalidInput,
        PatternTimedOut,
    }

    public enum TelemetryDataPointName
    {
        Session,
        Navigation,
        History,
        ManageRules,
        RulesChanged,
        Crash
    }
}
