/*
 * Drives a dialog that creates a new notification rule or edits an existing one. On construction
 * it asks the messenger for seed rule data and fills the rule type, speech action and braille
 * action lists from their enum values, preselecting the seeded ones. The commands validate the
 * current input. Preview commands hand a throwaway rule plus example text to m_jawsCommunicator,
 * and CreateRule saves through m_ruleProvider. Validation failures, confirmations, the sound file
 * choice and the rule name all go through messenger requests, so a handler that replies must be
 * registered for each request type before the view model is built or its commands run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using NotificationViewer.Localization;
using NotificationViewer.Services;
using NotificationViewer.ViewModels.Messages;

using System.Windows.Input;
using Messages = CommunityToolkit.Mvvm.Messaging.Messages;

using SyraRex;
using static SyraRex.Logging;
using System.Diagnostics.CodeAnalysis;

namespace NotificationViewer.ViewModels;

/// <summary>
/// Also replies to RetrieveInitialRuleNameRequestMessage, but ObservableRecipient registers that
/// handler only once IsActive is set to true.
/// </summary>
public class CreateRuleViewModel : ObservableRecipient, IRecipient<RetrieveInitialRuleNameRequestMessage>
{
    /// <summary>
    /// The messenger goes to the base class before Initialize runs, because Initialize sends the
    /// seed request through this.Messenger.
    /// </summary>
    public CreateRuleViewModel(
        IRuleProvider ruleProvider,
        ITelemetry telemetry,
        IJawsCommunicator jawsCommunicator,
        IMessenger messenger)
        : base(messenger)
    {
        ArgumentNullException.ThrowIfNull(ruleProvider, nameof(ruleProvider));
        ArgumentNullException.ThrowIfNull(telemetry, nameof(telemetry));
        ArgumentNullException.ThrowIfNull(messenger, nameof(messenger));
        ArgumentNullException.ThrowIfNull(jawsCommunicator, nameof(jawsCommunicator));

        this.m_ruleProvider = ruleProvider;
        this.m_telemetry = telemetry;
        this.m_jawsCommunicator = jawsCommunicator;

        // Initialize must run before anything reads ShouldAllowRulePreview or the commands fire,
        // since it is what sets the three selection fields and the lists.
        this.Initialize();

        this.SelectSoundCommand = new RelayCommand(this.SelectSound);
        this.PlaySoundCommand = new RelayCommand(this.PlaySound);
        this.PreviewSpeechOfRuleCommand = new RelayCommand(this.PreviewSpeechOfRule);
        this.PreviewBrailleOfRuleCommand = new RelayCommand(this.PreviewBrailleOfRule);
        this.CreateRuleCommand = new RelayCommand(this.CreateRule);
    }

    public string Title
    {
        get => this.m_title;
        set => this.SetProperty(ref this.m_title, value);
    }

    /// <summary>
    /// Filled once by Initialize with one entry per RuleType value.
    /// </summary>
    public ObservableCollection<ObservableRuleType> RuleTypes { get; private set; }

    /// <summary>
    /// ShouldAllowRulePreview is computed from this selection, so the setter also announces that it
    /// changed.
    /// </summary>
    public ObservableRuleType SelectedRuleType
    {
        get => this.m_selectedRuleType;
        set
        {
            this.SetProperty(ref this.m_selectedRuleType, value);
            this.OnPropertyChanged(nameof(ShouldAllowRulePreview));
        }
    }

    public string MatchText
    {
        get => this.m_matchText;
        set => this.SetProperty(ref this.m_matchText, value);
    }

    public string AppName
    {
        get => this.m_appName;
        set => this.SetProperty(ref this.m_appName, value);
    }

    /// <summary>
    /// Turned on only by Initialize, and only when the seed names an app other than "Global";
    /// nothing in this class turns it off again.
    /// </summary>
    public bool IsAppSpecificAllowed
    {
        get => this.m_isAppSpecificAllowed;
        set => this.SetProperty(ref this.m_isAppSpecificAllowed, value);
    }

    public bool IsAppSpecific
    {
        get => this.m_isAppSpecific;
        set => this.SetProperty(ref this.m_isAppSpecific, value);
    }

    public bool ShouldExcludeFromHistory
    {
        get => this.m_shouldExcludeFromHistory;
        set => this.SetProperty(ref this.m_shouldExcludeFromHistory, value);
    }

    /// <summary>
    /// True only when the rule type is MatchesPattern and at least one of the speech or braille
    /// actions is a shorten action. For example, MatchesPattern with speech Shorten and any braille
    /// action gives true, while any other rule type gives false whatever actions are selected.
    /// </summary>
    public bool ShouldAllowRulePreview =>
        this.m_selectedRuleType.Type == RuleType.MatchesPattern &&
        (
            this.SelectedSpeechAction.ActionType == SpeechActionType.Shorten ||
            this.SelectedBrailleAction.ActionType == BrailleActionType.ShortenFlashMessage
        );

    public string ExampleNotificationText
    {
        get => this.m_exampleNotificationText;
        set => this.SetProperty(ref this.m_exampleNotificationText, value);
    }

    /// <summary>
    /// Initialize selects an entry of SpeechActions itself, so editing ActionParameter through this
    /// property edits that list entry.
    /// </summary>
    public ObservableSpeechAction SelectedSpeechAction
    {
        get => this.m_selectedSpeechAction;
        set
        {
            this.SetProperty(ref this.m_selectedSpeechAction, value);
            this.OnPropertyChanged(nameof(ShouldAllowRulePreview));
        }
    }

    public ObservableCollection<ObservableSpeechAction> SpeechActions { get; private set; }

    public ObservableBrailleAction SelectedBrailleAction
    {
        get => this.m_selectedBrailleAction;
        set
        {
            this.SetProperty(ref this.m_selectedBrailleAction, value);
            this.OnPropertyChanged(nameof(ShouldAllowRulePreview));
        }
    }

    public ObservableCollection<ObservableBrailleAction> BrailleActions { get; private set; }

    public ICommand SelectSoundCommand { get; }
    public ICommand PlaySoundCommand { get; }
    public ICommand PreviewSpeechOfRuleCommand { get; }
    public ICommand PreviewBrailleOfRuleCommand { get; }
    public ICommand CreateRuleCommand { get; }

    /// <summary>
    /// Replies with the raw match text, without the TrimEnd applied when a rule is built.
    /// </summary>
    public void Receive(RetrieveInitialRuleNameRequestMessage request)
    {
        request.Reply(this.m_matchText);
    }

    /// <summary>
    /// A null reply to the file request means the user cancelled, and nothing changes. The path is
    /// written to the PlaySound entry found by action type, not through the selection, so it is
    /// kept even while another speech action is selected.
    /// </summary>
    private void SelectSound()
    {
        string? selectedFilePath = this.Messenger.Send<UserSoundFileRequestMessage>();

        if (!(selectedFilePath is null))
        {
            FSLog(Logger.General, $"User selected sound {selectedFilePath}");
            this.SpeechActions.Single(static r => r.ActionType == SpeechActionType.PlaySound).ActionParameter = selectedFilePath;
        }
    }

    /// <summary>
    /// Does nothing unless PlaySound is selected and ValidateSpeechAction confirms the path is
    /// non-empty and exists. Any exception from creating or starting the player is logged and
    /// reported with an ErrorMessage instead of being rethrown.
    /// </summary>
    private void PlaySound()
    {
        if (this.SelectedSpeechAction.ActionType != SpeechActionType.PlaySound)
        {
            return;
        }

        if (!this.ValidateSpeechAction())
        {
            return;
        }

        try
        {
            string filePath = this.SelectedSpeechAction.ActionParameter;
            FSLog(Logger.General, $"Playing sound {filePath}");
            System.Media.SoundPlayer player = new System.Media.SoundPlayer(filePath);
            player.Play();
        }
        catch (Exception ex)
        {
            FSLogError(Logger.General, $"Sound playback exception: {ex}");
            this.Messenger.Send(new ErrorMessage(LocalizedStrings.SoundPlaybackError));
        }
    }

    /// <summary>
    /// Builds a rule with no Name or Enabled and sends it with the example notification text.
    /// AppName becomes "Global" unless the rule is app-specific. Trailing whitespace is dropped
    /// from the match text, so "Alert  " is sent as "Alert".
    /// </summary>
    private void PreviewSpeechOfRule()
    {
        if (this.SelectedSpeechAction.ActionType != SpeechActionType.Shorten ||
            this.SelectedRuleType.Type != RuleType.MatchesPattern)
        {
            // this method should not be called unless this condition is met
            return;
        }

        if (!this.ValidateRule(ValidationType.PreviewSpeech))
        {
            FSLog(Logger.General, "Preview failed validation.");
            return;
        }

        // create a dummy rule
        RulePreviewData data = new RulePreviewData
        {
            Rule = new RuleData
            {
                // we still need to send the ID and name, to avoid exceptions with the seed functionality
                Id = this.m_id ?? string.Empty,
                Type = this.SelectedRuleType.Type,
                AppName = (this.IsAppSpecific) ? this.AppName : "Global",
                MatchText = this.MatchText.TrimEnd(),
                ExcludeFromHistory = this.ShouldExcludeFromHistory,
                SpeechAction = new SpeechActionData
                {
                    ActionType = this.SelectedSpeechAction.ActionType,
                    ActionParameter = this.SelectedSpeechAction.ActionParameter
                },
                BrailleAction = new BrailleActionData
                {
                    ActionType = this.SelectedBrailleAction.ActionType,
                    ActionParameter = this.SelectedBrailleAction.ActionParameter,
                }
            },
            NotificationContent = this.m_exampleNotificationText
        };

        this.m_jawsCommunicator.PreviewSpeechOfRule(data);
    }

    /// <summary>
    /// Mirrors PreviewSpeechOfRule but is gated on the braille ShortenFlashMessage action and
    /// validates with PreviewBraille.
    /// </summary>
    private void PreviewBrailleOfRule()
    {
        if (this.SelectedBrailleAction.ActionType != BrailleActionType.ShortenFlashMessage ||
            this.SelectedRuleType.Type != RuleType.MatchesPattern)
        {
            // this method should not be called unless this condition is met
            return;
        }

        if (!this.ValidateRule(ValidationType.PreviewBraille))
        {
            FSLog(Logger.General, "Preview failed validation.");
            return;
        }

        // create a dummy rule
        RulePreviewData data = new RulePreviewData
        {
            Rule = new RuleData
            {
                // we still need to send the ID and name, to avoid exceptions with the seed functionality
                Id = this.m_id ?? string.Empty,
                Type = this.SelectedRuleType.Type,
                AppName = (this.IsAppSpecific) ? this.AppName : "Global",
                MatchText = this.MatchText.TrimEnd(),
                ExcludeFromHistory = this.ShouldExcludeFromHistory,
                SpeechAction = new SpeechActionData
                {
                    ActionType = this.SelectedSpeechAction.ActionType,
                    ActionParameter = this.SelectedSpeechAction.ActionParameter
                },
                BrailleAction = new BrailleActionData
                {
                    ActionType = this.SelectedBrailleAction.ActionType,
                    ActionParameter = this.SelectedBrailleAction.ActionParameter,
                }
            },
            NotificationContent = this.m_exampleNotificationText
        };

        this.m_jawsCommunicator.PreviewBrailleOfRule(data);
    }

    /// <summary>
    /// An empty or null m_id means a new rule. A new rule gets full validation, and then the user
    /// is asked for a name. An existing rule is checked with ModifyRule, which can skip the
    /// no-match prompt, and keeps the name taken from the seed.
    /// </summary>
    private void CreateRule()
    {
        if (string.IsNullOrEmpty(this.m_id))
        {
            // new rule - perform full validation
            if (!this.ValidateRule(ValidationType.CreateRule))
            {
                FSLog(Logger.General, "Rule failed validation.");
                return;
            }

            // request rule name from consumer
            this.m_name = this.Messenger.Send<UserRuleNameRequestMessage>();
        }
        else
        {
            // existing rule - perform partial validation
            if (!this.ValidateRule(ValidationType.ModifyRule))
            {
                FSLog(Logger.General, "Rule failed validation.");
                return;
            }
        }

        // request canceled
        if (this.m_name is null) { return; }

        // Enabled comes from the seed (true by default) and is never edited here, so modifying a
        // rule keeps its enabled state.
        RuleData rule = new RuleData
        {
            Id = this.m_id ?? string.Empty,
            Name = this.m_name,
            Type = this.SelectedRuleType.Type,
            AppName = (this.IsAppSpecific) ? this.AppName : "Global",
            MatchText = this.MatchText.TrimEnd(),
            ExcludeFromHistory = this.ShouldExcludeFromHistory,
            Enabled = this.m_enabled,
            SpeechAction = new SpeechActionData
            {
                ActionType = this.SelectedSpeechAction.ActionType,
                ActionParameter = this.SelectedSpeechAction.ActionParameter
            },
            BrailleAction = new BrailleActionData
            {
                ActionType = this.SelectedBrailleAction.ActionType,
                ActionParameter = this.SelectedBrailleAction.ActionParameter
            }
        };

        // quit without creating rule if a rule with the same match pattern and action combination already exists
        if (this.m_ruleProvider.RuleExists(rule) && String.IsNullOrEmpty(rule.Id))
        {
            FSLog(Logger.General, "Functionally equivalent rule already exists");
            this.Messenger.Send(new RuleAlreadyExistsMessage(LocalizedStrings.RuleAlreadyExistsMessage));
            return;
        }

        // Saving, telemetry and the completion message happen in this order only after every check
        // has passed.
        this.m_ruleProvider.SaveRule(rule);
        this.SendTelemetryForNewRule(rule);
        this.Messenger.Send(new CreateRuleCompleteMessage());
    }

    /// <summary>
    /// The MemberNotNull attributes tell the compiler that the constructor leaves these members
    /// non-null. Initialize sets the selection fields directly rather than through their setters,
    /// so no change notifications are raised during setup.
    /// </summary>
    [MemberNotNull(nameof(RuleTypes))]
    [MemberNotNull(nameof(SpeechActions))]
    [MemberNotNull(nameof(BrailleActions))]
    [MemberNotNull(nameof(m_selectedRuleType))]
    [MemberNotNull(nameof(m_selectedSpeechAction))]
    [MemberNotNull(nameof(m_selectedBrailleAction))]
    private void Initialize()
    {
        FSLog(Logger.General, "Requesting seed data...");
        // The implicit conversion takes the reply to the request, so a handler must answer with a
        // RuleData.
        RuleData seedData = this.Messenger.Send<CreateRuleSeedRequestMessage>();
        FSLog(Logger.General, $"Seed = {seedData}");

        this.m_id = seedData.Id;
        this.m_enabled = seedData.Enabled;
        this.m_name = seedData.Name;

        // The same empty-or-null m_id test that CreateRule uses decides between the create and
        // modify titles.
        this.Title = string.IsNullOrEmpty(this.m_id) ? LocalizedStrings.CreateRuleWindowTitle : LocalizedStrings.ModifyRuleWindowTitle;

        // When creating, the seed's MatchText also serves as the example notification text. When
        // modifying, the example starts empty, and that is what lets ValidateRegex skip the
        // no-match prompt for ModifyRule.
        this.ExampleNotificationText = string.IsNullOrEmpty(this.m_id) ? seedData.MatchText : string.Empty;

        // "Global" and an empty name both mean the rule applies to every app, matching how rules
        // are built with "Global" when IsAppSpecific is false.
        if (!String.IsNullOrEmpty(seedData.AppName) && seedData.AppName != "Global")
        {
            this.AppName = seedData.AppName;
            this.IsAppSpecificAllowed = true;
            this.IsAppSpecific = true;
        }

        this.MatchText = seedData.MatchText ?? "";


        IEnumerable<ObservableRuleType> ruleTypes = Enum.GetValues<RuleType>().Select((ruleType) => new ObservableRuleType(ruleType));
        this.RuleTypes = new ObservableCollection<ObservableRuleType>(ruleTypes);
        // Single throws unless exactly one entry has the seed's type.
        this.m_selectedRuleType = this.RuleTypes.Single((ruleType) => ruleType.Type == seedData.Type);

        // Every speech action starts with an empty parameter; only the seeded one gets a value
        // copied onto it below.
        IEnumerable<ObservableSpeechAction> speechActions = Enum.GetValues<SpeechActionType>().Select((actionType) => new ObservableSpeechAction
        {
            ActionType = actionType,
            ActionParameter = string.Empty,
        });
        this.SpeechActions = new ObservableCollection<ObservableSpeechAction>(speechActions);

        // set selected speech action
        SpeechActionData selectedSpeechAction = seedData.SpeechAction ?? new SpeechActionData();
        this.m_selectedSpeechAction = this.SpeechActions.Single((a) => a.ActionType == selectedSpeechAction.ActionType);
        this.m_selectedSpeechAction.ActionParameter = selectedSpeechAction.ActionParameter;

        IEnumerable<ObservableBrailleAction> brailleActions = Enum.GetValues<BrailleActionType>().Select((actionType) => new ObservableBrailleAction
        {
            ActionType = actionType,
            ActionParameter = string.Empty,
        });
        this.BrailleActions = new ObservableCollection<ObservableBrailleAction>(brailleActions);

        // set selected braille action
        BrailleActionData selectedBrailleAction = seedData.BrailleAction ?? new BrailleActionData();
        // Like the speech selection, this keeps the same instance as the list entry, so parameter
        // edits made through the selection land in BrailleActions.
        this.m_selectedBrailleAction = this.BrailleActions.Single((a) => a.ActionType == selectedBrailleAction.ActionType);
        this.m_selectedBrailleAction.ActionParameter = selectedBrailleAction.ActionParameter;

        this.ShouldExcludeFromHistory = seedData.ExcludeFromHistory;
    }

    /// <summary>
    /// Sends one RulesChanged data point with Change set to "add" and the app, rule type and action
    /// types written as their enum names.
    /// </summary>
    private void SendTelemetryForNewRule(RuleData rule)
    {
        this.m_telemetry.Submit(
            TelemetryDataPointName.RulesChanged,
            ("Change", "add"),
            ("App", rule.AppName),
            ("RuleType", rule.Type.ToString()),
            ("SpeechAction", rule.SpeechAction.ActionType.ToString()),
            ("BrailleAction", rule.BrailleAction.ActionType.ToString())
        );
    }

    /// <summary>
    /// Chooses which checks ValidateRule runs and changes how ValidateRegex handles a pattern that
    /// does not match.
    /// </summary>
    private enum ValidationType
    {
        CreateRule,
        ModifyRule,
        PreviewSpeech,
        PreviewBraille,
    }

    /// <summary>
    /// The match text is always checked first. Each case then chains its checks with &amp;&amp;, so
    /// the first failure sends its single error message and the rest are skipped. For example, a
    /// PreviewSpeech request with empty example text reports only ExampleTextNotSpecifiedError and
    /// never reaches the regex test. ValidateRegex comes last so that its confirmation prompt
    /// appears only after every other check has passed.
    /// </summary>
    private bool ValidateRule(ValidationType validation)
    {
        // always validate match text
        if (!this.ValidateMatchText())
        {
            return false;
        }

        // perform validations based on the type of validation requested
        switch (validation)
        {
            case ValidationType.PreviewSpeech:
            {
                return
                    this.ValidateSpeechAction() &&
                    this.ValidateExampleText() &&
                    this.ValidateRegex(validation);
            }
            case ValidationType.PreviewBraille:
            {
                return
                    this.ValidateBrailleAction() &&
                    this.ValidateExampleText() &&
                    this.ValidateRegex(validation);
            }
            // CreateRule and ModifyRule need no example text because the pattern test below
            // tolerates an empty example.
            case ValidationType.CreateRule:
            case ValidationType.ModifyRule:
            default:
            {
                return
                    this.ValidateSpeechAction() &&
                    this.ValidateBrailleAction() &&
                    this.ValidateRegex(validation);
            }
        }
    }

    /// <summary>
    /// Only null or empty text fails here; text made only of whitespace passes this check.
    /// </summary>
    private bool ValidateMatchText()
    {
        if (String.IsNullOrEmpty(this.MatchText))
        {
            this.Messenger.Send(new RuleValidationErrorMessage(nameof(this.MatchText), LocalizedStrings.MatchTextNotSpecifiedError));
            return false;
        }

        return true;
    }

    private bool ValidateExampleText()
    {
        if (String.IsNullOrEmpty(this.ExampleNotificationText))
        {
            this.Messenger.Send(new RuleValidationErrorMessage(nameof(this.ExampleNotificationText), LocalizedStrings.ExampleTextNotSpecifiedError));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only MatchesPattern rules are tested. The rule provider runs the match text as a pattern
    /// against the example text. An invalid pattern or a timeout always blocks the action. A
    /// non-matching pattern asks the user to confirm, except when modifying a rule with no example
    /// text. For example, ModifyRule with an empty example proceeds silently, while CreateRule
    /// always prompts on no match. Any other result falls through to success.
    /// </summary>
    private bool ValidateRegex(ValidationType validationType)
    {
        if (this.SelectedRuleType.Type == RuleType.MatchesPattern)
        {
            RegexValidationResult errorType = this.m_ruleProvider.ValidateRulePattern(this.m_exampleNotificationText, this.MatchText);
            switch (errorType)
            {
                case RegexValidationResult.NoError:
                {
                    break;
                }
                case RegexValidationResult.InvalidPattern:
                case RegexValidationResult.PatternTimedOut:
                {
                    // always display error and prevent preview or submission of rule
                    this.Messenger.Send(new RuleValidationErrorMessage(nameof(this.MatchText), LocalizedStrings.MatchesPatternError));
                    return false;
                }
                case RegexValidationResult.NoMatch:
                {
                    // we allow the user to override this warning when their intent is to modify the rule behavior for any notification that does not match the pattern
                    bool shouldProceed = true;
                    // The condition is false only for ModifyRule with empty example text; every
                    // other case asks the user.
                    if (validationType != ValidationType.ModifyRule ||
                        !String.IsNullOrEmpty(this.ExampleNotificationText))
                    {
                        // The reply converts directly to a bool; false stops the preview or save.
                        shouldProceed = this.Messenger.Send<UserConfirmRegexDoesNotMatchRequestMessage>();
                    }

                    if (!shouldProceed)
                    {
                        return false;
                    }

                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Shorten needs non-empty replacement text. PlaySound needs a non-empty path that File.Exists
    /// accepts, and File.Exists returns false for invalid or inaccessible paths too. Any other
    /// action type passes.
    /// </summary>
    private bool ValidateSpeechAction()
    {
        SpeechActionType actionType = this.SelectedSpeechAction.ActionType;
        switch (actionType)
        {
            case SpeechActionType.Shorten:
            {
                if (string.IsNullOrEmpty(this.SelectedSpeechAction.ActionParameter))
                {
                    this.Messenger.Send(new RuleValidationErrorMessage(nameof(this.SelectedSpeechAction), LocalizedStrings.ShortSpeechTextNotSpecifiedError));
                    return false;
                }
                break;
            }
            case SpeechActionType.PlaySound:
            {
                string soundFilePath = this.SelectedSpeechAction.ActionParameter;
                if (String.IsNullOrEmpty(soundFilePath))
                {
                    this.Messenger.Send(new RuleValidationErrorMessage(nameof(this.SelectedSpeechAction), LocalizedStrings.SoundNotSpecifiedError));
                    return false;
                }
                if (!File.Exists(soundFilePath))
                {
                    this.Messenger.Send(new RuleValidationErrorMessage(nameof(this.SelectedSpeechAction), LocalizedStrings.SoundNotFoundError));
                    return false;
                }
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Only ShortenFlashMessage needs a parameter; every other braille action passes.
    /// </summary>
    private bool ValidateBrailleAction()
    {
        BrailleActionType brailleType = this.SelectedBrailleAction.ActionType;
        if (brailleType == BrailleActionType.ShortenFlashMessage &&
            String.IsNullOrEmpty(this.SelectedBrailleAction.ActionParameter))
        {
            this.Messenger.Send(new RuleValidationErrorMessage(
                nameof(this.SelectedBrailleAction), LocalizedStrings.ShortBrailleTextNotSpecifiedError));
            return false;
        }

        return true;
    }

    private readonly IRuleProvider m_ruleProvider;
    private readonly ITelemetry m_telemetry;
    private readonly IJawsCommunicator m_jawsCommunicator;

    /// <summary>
    /// Null or empty marks create mode. It comes from the seed and is sent as an empty string when
    /// null.
    /// </summary>
    private string? m_id;
    private string m_exampleNotificationText = string.Empty;
    /// <summary>
    /// Seeded from existing rule data, replaced by the user's reply when creating, and null once
    /// that reply is a cancellation.
    /// </summary>
    private string m_name = string.Empty;
    private string m_title = string.Empty;
    private string m_matchText = string.Empty;
    private bool m_isAppSpecificAllowed = false;
    private bool m_isAppSpecific = false;
    private string m_appName = string.Empty;
    /// <summary>
    /// Copied from the seed and written back unchanged into every saved rule.
    /// </summary>
    private bool m_enabled = true;
    private bool m_shouldExcludeFromHistory;

    /// <summary>
    /// After Initialize, these three fields refer to entries of RuleTypes, SpeechActions and
    /// BrailleActions respectively.
    /// </summary>
    private ObservableSpeechAction m_selectedSpeechAction;
    private ObservableBrailleAction m_selectedBrailleAction;
    private ObservableRuleType m_selectedRuleType;
}
