/*
 * Holds the viewer's user-facing text as static read-only strings, each built by passing a context
 * string and English text to Localizer.Localize. All of them are computed once, when the class is
 * first touched, and never again. Anything the localizer is told after that first use, such as a
 * new domain or locale, does not reach these values. So localizer setup, as
 * PoLocalizer.InitializeAssembly does it, has to run before any code reads a member here.
 */
using System.Linq;

using SyraRex;

using LocalizerDotNetAPI;

using System.Windows;

/// <summary>
/// Localized strings class definition. All labels, putty text, button, etc. strings will be kept here.
/// </summary>

namespace NotificationViewer.Localization
{    
    /// <summary>
    /// Every field uses the two-argument call, with the context first and the English text second.
    /// This lets one context serve several entries that differ only in their text, as the action
    /// and rule-type groups below do. What goes to the localizer is the context and the text, never
    /// the field name. Renaming a field leaves lookups alone, while editing either literal changes
    /// what is looked up.
    /// </summary>
    public class LocalizedStrings
    {        
        // Global rule entries
        public static readonly string GenericErrorTitle                          = Localizer.Localize("NotificationViewer.GenericErrorTitle",                "Error"                              );
        /// <summary>
        /// The context passed here is NotificationViewer.RuleExistsErrorTitle, not a copy of the
        /// field name. The message body it pairs with is further down and uses its own context.
        /// </summary>
        public static readonly string RuleAlreadyExistsErrorTitle                = Localizer.Localize("NotificationViewer.RuleExistsErrorTitle",             "Rule Already Exists"                );
        /// <summary>
        /// This title pairs with RuleWithDuplicateNameAlreadyExistsMessage below, which is passed a
        /// different context string, so the two are looked up independently.
        /// </summary>
        public static readonly string RuleWithDuplicateNameAlreadyExistsErrorTitle = Localizer.Localize("NotificationViewer.RuleWithDuplicateNameExists",         "Duplicate name for this rule"       );
        public static readonly string RuleNameIsEmptyErrorTitle                  = Localizer.Localize("NotificationViewer.RuleNameIsEmpty",                  "Empty rule name"                    );
        /// <summary>
        /// A plain label with its own context. Any translation replaces the word everywhere this
        /// field is shown.
        /// </summary>
        public static readonly string GlobalRuleAppName                          = Localizer.Localize("NotificationViewer.GlobalRuleAppName",                "Global"                             );

        /// <summary>
        /// A composite format with two slots. For example, string.Format(FriendlyTimeFormat, "A",
        /// "B") yields "A, B". A translated pattern may reorder or drop {0} and {1}, but an index
        /// with no argument, such as {2}, makes string.Format throw FormatException.
        /// </summary>
        public static readonly string FriendlyTimeFormat                         = Localizer.Localize("NotificationViewer.FriendlyTimeFormat",               "{0}, {1}"                           );
        /// <summary>
        /// A single word meant to fill one slot of FriendlyTimeFormat rather than to stand alone as
        /// a sentence.
        /// </summary>
        public static readonly string YesterdayTimeSuffix                        = Localizer.Localize("NotificationViewer.YesterdayTimeSuffix",              "Yesterday"                          );

        /// <summary>
        /// These four labels share the context NotificationViewer.SpeechActionType and differ only
        /// in their English text. They are listed in the same order as the SpeechActionType enum:
        /// Mute, Shorten, PlaySound, SpeakFull.
        /// </summary>
        public static readonly string MuteSpeechActionType                       = Localizer.Localize("NotificationViewer.SpeechActionType",                 "Mute"                               );
        public static readonly string ShortenSpeechActionType                    = Localizer.Localize("NotificationViewer.SpeechActionType",                 "Shorten"                            );
        public static readonly string PlaySoundSpeechActionType                  = Localizer.Localize("NotificationViewer.SpeechActionType",                 "Play sound"                         );
        public static readonly string SpeakFullSpeechActionType                  = Localizer.Localize("NotificationViewer.SpeechActionType",                 "Speak the full message"             );

        /// <summary>
        /// The three Braille labels share the context NotificationViewer.BrailleActionType. They
        /// follow the BrailleActionType enum order: ShowNothing, FlashMessage, ShortenFlashMessage.
        /// </summary>
        public static readonly string ShowNothingBrailleActionType               = Localizer.Localize("NotificationViewer.BrailleActionType",                "Show nothing"                       );
        public static readonly string FlashMessageBrailleActionType              = Localizer.Localize("NotificationViewer.BrailleActionType",                "Show flash message"                 );
        public static readonly string ShortenFlashMessageBrailleActionType       = Localizer.Localize("NotificationViewer.BrailleActionType",                "Show shortened flash message"       );

        /// <summary>
        /// Enabled and Disabled get separate contexts, so each can be translated without depending
        /// on the other.
        /// </summary>
        public static readonly string EnabledStateString                         = Localizer.Localize("NotificationViewer.EnabledStateString",               "Enabled"                            );
        public static readonly string DisabledStateString                        = Localizer.Localize("NotificationViewer.DisabledStateString",              "Disabled"                           );

        // Field validation
        public static readonly string MatchTextNotSpecifiedError                 = Localizer.Localize("NotificationViewer.MatchTextNotSpecifiedError",       "Please specify the text that a matching notification must contain."         );
        /// <summary>
        /// The context here is ShortTextNotSpecifiedError, which is shorter than the field name.
        /// The Braille counterpart further down uses a context that does spell out Braille.
        /// </summary>
        public static readonly string ShortSpeechTextNotSpecifiedError           = Localizer.Localize("NotificationViewer.ShortTextNotSpecifiedError",       "Please specify the shortened text to speak for a matching notification."    );
        public static readonly string SoundNotSpecifiedError                     = Localizer.Localize("NotificationViewer.SoundNotSpecifiedError",           "Please specify a sound file to play for a matching notification."           );
        /// <summary>
        /// Two distinct messages for sound problems: a missing file at the given path, versus a
        /// file that exists but could not be played.
        /// </summary>
        public static readonly string SoundNotFoundError                         = Localizer.Localize("NotificationViewer.SoundNotFoundError",               "Sound file not found at the specified path."                                );
        public static readonly string SoundPlaybackError                         = Localizer.Localize("NotificationViewer.SoundPlaybackError",               "Failed to playback sound file."                                             );
        public static readonly string ShortBrailleTextNotSpecifiedError          = Localizer.Localize("NotificationViewer.ShortBrailleTextNotSpecifiedError","Please specify the shortened Flash message for Braille."                    );
 
        // Messages for create/modify a rule window
        public static readonly string RuleAlreadyExistsMessage                   = Localizer.Localize("NotificationViewer.RuleAlreadyExistsMessage",         "A rule for this app with the same matching text already exists.  You can edit that rule from the Manage Rules dialog, or you can create a new rule by changing the matching text here.");
        /// <summary>
        /// The body text for the duplicate-name title above.
        /// </summary>
        public static readonly string RuleWithDuplicateNameAlreadyExistsMessage  = Localizer.Localize("NotificationViewer.RuleWithDuplicateNameAlreadyExists",     "A rule with the same name already exists. You can modify that rule in the Manage Rules dialog or change the name here."                                                                                                                 );
        /// <summary>
        /// Its context begins with NotificationManager rather than the NotificationViewer prefix
        /// the other entries use, so it is looked up under that prefix.
        /// </summary>
        public static readonly string RuleNameIsEmptyErrorMessage                = Localizer.Localize("NotificationManager.RuleNameIsEmptyMessage",          "The rule name cannot be empty. Please enter a rule name."                   );
        /// <summary>
        /// The create and modify titles are two separate strings. Choosing which one to show is
        /// left to the code that opens the window.
        /// </summary>
        public static readonly string CreateRuleWindowTitle                      = Localizer.Localize("NotificationViewer.CreateRuleWindowTitle",            "Create Rule"                                                                );
        public static readonly string ModifyRuleWindowTitle                      = Localizer.Localize("NotificationViewer.ModifyRuleWindowTitle",            "Modify Rule"                                                                );

        // Manage Rules Window
        public static readonly string NoRuleSelectedError                        = Localizer.Localize("NotificationViewer.NoRuleSelectedError",              "You must select a rule first."                                              );
        /// <summary>
        /// Title and body for the delete-rule confirmation, each looked up under its own context.
        /// </summary>
        public static readonly string ConfirmRuleDeleteTitle                     = Localizer.Localize("NotificationViewer.ConfirmRuleDeleteTitle",           "Confirm Delete"                                                             );
        public static readonly string ConfirmRuleDeleteMessage                   = Localizer.Localize("NotificationViewer.ConfirmRuleDeleteMessage",         "Are you sure you want to delete this rule?"                                 );

        /// <summary>
        /// The leading underscore is WPF's access-key marker when the text is used as control
        /// content: the letter after it becomes the mnemonic. {0} takes one argument, and a
        /// translation must not add a second index.
        /// </summary>
        public static readonly string LimitToAppFormat                           = Localizer.Localize("NotificationViewer.LimitToAppFormat",                 "_Limit to notifications from {0}"                                           );
        /// <summary>
        /// The four rule-type labels share the context NotificationViewer.RuleType. They are listed
        /// as Begins, Ends, Contains, Pattern, which differs from the RuleType enum order (Contains
        /// first). So these fields can't be paired with the enum by position.
        /// </summary>
        public static readonly string RuleTypeBeginsWith                         = Localizer.Localize("NotificationViewer.RuleType",                         "Begins with"                                                                );
        public static readonly string RuleTypeEndsWith                           = Localizer.Localize("NotificationViewer.RuleType",                         "Ends with"                                                                  );
        public static readonly string RuleTypeContains                           = Localizer.Localize("NotificationViewer.RuleType",                         "Contains"                                                                   );
        public static readonly string RuleTypeMatchesPattern                     = Localizer.Localize("NotificationViewer.RuleType",                         "Matches pattern"                                                            );

        // History Window
        public static readonly string ConfirmDeleteAllNotificationsTitle         = Localizer.Localize("NotificationViewer.ConfirmDeleteAllNotificationsTitle","Confirm Clear History"                                                      );
        /// <summary>
        /// Title and body for clearing the whole history, each with its own context.
        /// </summary>
        public static readonly string ConfirmDeleteAllNotificationsMessage       = Localizer.Localize("NotificationViewer.ConfirmDeleteAllNotificationsMessage", "Are you sure you want to delete all notifications in the history?"         );
        /// <summary>
        /// Only a warning text. Whether such a rule is saved is not decided here.
        /// </summary>
        public static readonly string MatchesPatternError                        = Localizer.Localize("NotificationViewer.MatchesPatternError",              "This regular expression contains syntax errors. A rule with this regular expression will not work." );
        public static readonly string ConfirmPatternDoesNotMatchTitle            = Localizer.Localize("NotificationViewer.ConfirmPatternDoesNotMatchTitle",  "Pattern does not match notification"                                        );
        /// <summary>
        /// The English text contains a typographic apostrophe. The source encoding must keep that
        /// exact character, because it is part of the text handed to the localizer.
        /// </summary>
        public static readonly string ConfirmPatternDoesNotMatchMessage          = Localizer.Localize("NotificationViewer.ConfirmPatternDoesNotMatchMessage","The regular expression to match against does not match with the currently selected notification. If you create this rule, it won’t apply to this notification. Are you sure you want to proceed?" );
        /// <summary>
        /// Names the example text that the matching text is tested against, as distinct from the
        /// match text covered by MatchTextNotSpecifiedError.
        /// </summary>
        public static readonly string ExampleTextNotSpecifiedError               = Localizer.Localize("NotificationViewer.ExampleTextNotSpecifiedError",     "Please specify the example text that the matching text will be tested against."          );
    }    
}
