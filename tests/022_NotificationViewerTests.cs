/*
 * Runs the notification viewer's real service graph and drives it through view-model commands. The
 * constructor writes a three-entry history into a fresh temp folder. It builds the services from a
 * command line that points user settings there and turns rules on. It then registers a recorder
 * for the screen-reader link. Dialogs are simulated by registering handlers for the request
 * messages on the shared messenger. Results are read back through providers over the same folder,
 * so each assertion checks what the services stored, not what a view model holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using NotificationViewer;
using NotificationViewer.Services;
using NotificationViewer.ViewModels;
using NotificationViewer.ViewModels.Messages;
using Xunit;

namespace Tests
{
    // The view models and services as App joins them (AppServices); the tests answer the windows' messages.
    // Only the screen reader's window (WM_COPYDATA) is replaced, by a recorder.
    // Its telemetry goes to the file that the feature-gate tests point the telemetry client at: not at the same time.
    [Collection("FeatureGates")]
    public class P022NotificationViewerTests : IDisposable
    {
        /// <summary>
        /// Records every call as one string, in call order, so a test can compare the whole
        /// sequence at once; preview entries join match text, action parameter and example content
        /// with single spaces.
        /// </summary>
        private sealed class JawsRecorder : IJawsCommunicator
        {
            public List<string> Sent { get; } = new List<string>();
            public void SetEnableRules(bool enabled) => Sent.Add("rules " + enabled);
            public void PreviewSpeechOfRule(RulePreviewData data) => Sent.Add($"speech {data.Rule.MatchText} {data.Rule.SpeechAction.ActionParameter} {data.NotificationContent}");
            public void PreviewBrailleOfRule(RulePreviewData data) => Sent.Add($"braille {data.Rule.MatchText} {data.Rule.BrailleAction.ActionParameter} {data.NotificationContent}");
        }

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder; the
        /// constructor creates it and Dispose deletes it recursively.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p022-" + Guid.NewGuid().ToString("N"));
        private readonly JawsRecorder m_jaws = new JawsRecorder();
        private readonly ServiceProvider m_services;
        private readonly IMessenger m_messenger;

        public P022NotificationViewerTests()
        {
            Directory.CreateDirectory(m_dir);
            // Written out of time order (minutes 10, 30, 20), so the newest-first assertion shows
            // the view model sorts rather than keeping file order.
            File.WriteAllText(Path.Combine(m_dir, "NotificationHistory.json"), JsonSerializer.Serialize(new[]
            {
                Notification("1", "Mail from Ann", "outlook", 10),
                Notification("3", "Build failed", "devenv", 30),
                Notification("2", "Meeting in 5 minutes", "outlook", 20),
            }));
            // /userSettings makes the history and rule storage live in m_dir; /enableRules sets
            // EnableRules, which stays false when the switch is absent.
            ServiceCollection services = AppServices.Create(new CommandLine(new[] { "/userSettings=" + m_dir, "/enableRules" }));
            // Added after AppServices.Create: with several registrations for one service type,
            // GetRequiredService resolves the last one, so the recorder replaces the real
            // communicator.
            services.AddSingleton<IJawsCommunicator>(m_jaws);
            m_services = services.BuildServiceProvider();
            m_messenger = m_services.GetRequiredService<IMessenger>();
        }

        public void Dispose()
        {
            // The provider is disposed first, so the disposable services it created let go before
            // their folder is deleted.
            m_services.Dispose();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Timestamps differ only in the minute, and that minute alone decides a notification's
        /// place in the newest-first order.
        /// </summary>
        private static NotificationData Notification(string id, string content, string app, int minute) =>
            new NotificationData { Id = id, Content = content, AppName = app, Timestamp = new DateTime(2026, 1, 1, 9, minute, 0) };

        private T Get<T>() where T : notnull => m_services.GetRequiredService<T>();

        /// <summary>
        /// Builds a separate RuleProvider over the app config, so saved rules are read back without
        /// going through the IRuleProvider instance the view models use.
        /// </summary>
        private List<RuleData> SavedRules() => new RuleProvider(Get<IAppConfig>()).GetAllRules();

        /// <summary>
        /// The test object is the recipient and the sender argument is dropped; the messenger
        /// refuses a second registration of one message type for one recipient, so each test
        /// answers each type only once.
        /// </summary>
        private void Answer<TMessage>(Action<TMessage> handler) where TMessage : class => m_messenger.Register<TMessage>(this, (_, m) => handler(m));

        // Stands in for the Create Rule window: opens the view model, lets the test fill it in, presses OK.
        private void AnswerCreateRule(Action<CreateRuleViewModel> fill, string ruleName)
        {
            // The view model is active only while its command runs, as an open window would make
            // it; the reply is true only if it sent CreateRuleCompleteMessage, so a refused rule
            // replies false.
            Answer<UserCreateRuleRequestMessage>(m =>
            {
                var created = Get<CreateRuleViewModel>();
                created.IsActive = true;
                bool completed = false;
                // Registered with the view model as recipient, so it cannot clash with the
                // handlers registered on the test object.
                m_messenger.Register<CreateRuleCompleteMessage>(created, (_, _) => completed = true);
                fill(created);
                created.CreateRuleCommand.Execute(null);
                created.IsActive = false;
                m.Reply(completed);
            });
            // Replies with the name only if SaveRuleNameCommand sent RuleNamedSucessfullyMessage,
            // and otherwise with null, which is how an empty or taken name is turned down.
            Answer<UserRuleNameRequestMessage>(m =>
            {
                // Stands in for the Name Your Rule window.
                var naming = Get<NameYourRuleViewModel>();
                bool named = false;
                m_messenger.Register<RuleNamedSucessfullyMessage>(naming, (_, _) => named = true);
                naming.Name = ruleName;
                naming.SaveRuleNameCommand.Execute(null);
                m.Reply(named ? naming.Name : null);
            });
        }

        [Fact]
        public void CommandLineTakesTheScreenReadersOptions()
        {
            // The arguments mix / and - prefixes, a quoted value, a path with a space, an
            // upper-case flag and an unknown switch. The asserts show quotes are stripped, the
            // flag matches whatever its case, and the unknown switch is ignored.
            var commandLine = new CommandLine(new[] { "/debug", "-Language=\"deu\"", "/userSettings=C:\\Users\\a b\\JAWS", "/sharedSettings=D:\\Shared", "/ENABLERULES", "/unknown" });

            Assert.True(commandLine.DebugMode);
            Assert.True(commandLine.EnableRules);
            Assert.Equal("deu", commandLine.Language);
            Assert.Equal("C:\\Users\\a b\\JAWS", commandLine.UserSettingsPath);
            Assert.Equal("D:\\Shared", commandLine.SharedSettingsPath);
            // No arguments leaves EnableRules false.
            Assert.False(new CommandLine(Array.Empty<string>()).EnableRules);
        }

        [Fact]
        public void HistoryIsNewestFirstAndRefreshedWhenTheScreenReaderWritesIt()
        {
            var history = Get<HistoryViewModel>();
            // Minutes 30, 20 and 10 give ids 3, 2 and 1, and the newest is selected on load.
            Assert.Equal(new[] { "3", "2", "1" }, history.NotificationHistory.Select(n => n.Id));
            Assert.Equal("3", history.SelectedNotification.Id);
            // Selection moves off the first item, so the final assertion shows a refresh does not
            // reset it to the newest notification (4).
            history.SelectedNotification = history.NotificationHistory[1];

            // RefreshNeeded is raised in response to the rewrite, not inside WriteAllText, so the
            // test waits on an event for up to ten seconds before asserting.
            using var refreshNeeded = new ManualResetEventSlim();
            history.RefreshNeeded += (_, _) => refreshNeeded.Set();
            File.WriteAllText(Path.Combine(m_dir, "NotificationHistory.json"), JsonSerializer.Serialize(new[]
            {
                Notification("2", "Meeting in 5 minutes", "outlook", 20),
                Notification("4", "Update ready", "jaws", 40),
            }));
            Assert.True(refreshNeeded.Wait(TimeSpan.FromSeconds(10)));
            // RefreshNeeded only signals a change; the list is reloaded when RefreshHistoryCommand
            // runs, as the window would run it.
            history.RefreshHistoryCommand.Execute(null);

            Assert.Equal(new[] { "4", "2" }, history.NotificationHistory.Select(n => n.Id));
            Assert.Equal("2", history.SelectedNotification.Id);
        }

        [Fact]
        public void DetailsShowTheSelectedNotification()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            bool detailsStateChanged = false;
            // Attached before the selection changes, because CanExecuteChanged is what lets a
            // bound button re-query whether details can be shown.
            history.ViewNotificationDetailsCommand.CanExecuteChanged += (_, _) => detailsStateChanged = true;
            history.SelectedNotification = history.NotificationHistory.Single(n => n.Id == "1");
            Assert.True(detailsStateChanged); // the details button follows the selection
            NotificationData shown = null;
            // Plays the details window: Send returns the request, which converts to its reply,
            // supplied here by the active HistoryViewModel; the toolkit throws on that conversion
            // if no recipient replied.
            Answer<ViewNotificationDetailMessage>(_ => shown = m_messenger.Send<NotificationDetailDataRequestMessage>());

            history.ViewNotificationDetailsCommand.Execute(null);

            Assert.Equal("Mail from Ann", shown.Content);
            Assert.Equal("outlook", shown.AppName);
        }

        [Fact]
        public void ClearingTheHistoryIsConfirmedFirst()
        {
            var history = Get<HistoryViewModel>();
            bool confirm = false;
            // The lambda reads confirm when each message arrives, so changing the variable changes
            // the answer for the next run.
            Answer<UserConfirmDeleteAllNotificationsRequestMessage>(m => m.Reply(confirm));

            history.DeleteAllNotificationsCommand.Execute(null);
            // Declined: all three notifications are still stored.
            Assert.Equal(3, Get<INotificationProvider>().GetAllNotifications().Count);

            confirm = true;
            history.DeleteAllNotificationsCommand.Execute(null);
            Assert.Empty(Get<INotificationProvider>().GetAllNotifications());
        }

        [Fact]
        public void RuleCreatedFromANotificationIsNamedAndSaved()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            // Id 2 is chosen so the example text and app name the dialog starts with come from
            // that notification.
            history.SelectedNotification = history.NotificationHistory.Single(n => n.Id == "2");
            CreateRuleViewModel seeded = null;
            // seeded keeps the view model the dialog received, so the test can check after the
            // command what the history had filled in before fill ran.
            AnswerCreateRule(rule =>
            {
                seeded = rule;
                rule.MatchText = "Meeting in";
                rule.SelectedRuleType = rule.RuleTypes.Single(t => t.Type == RuleType.BeginsWith);
                rule.SelectedSpeechAction = rule.SpeechActions.Single(a => a.ActionType == SpeechActionType.Shorten);
                rule.SelectedSpeechAction.ActionParameter = "Meeting";
            }, "Meetings");

            // ManageRules cannot run while no rule exists, and can once this rule is saved.
            Assert.False(history.ManageRulesCommand.CanExecute(null));
            history.CreateRuleCommand.Execute(null);

            // Example text and app-specific flag were filled from the selected notification, and
            // the saved AppName comes from it as well.
            Assert.Equal("Meeting in 5 minutes", seeded.ExampleNotificationText);
            Assert.True(seeded.IsAppSpecific);
            RuleData saved = Assert.Single(SavedRules());
            Assert.Equal("Meetings", saved.Name);
            Assert.Equal("outlook", saved.AppName);
            Assert.Equal(RuleType.BeginsWith, saved.Type);
            Assert.Equal("Meeting in", saved.MatchText);
            Assert.Equal(SpeechActionType.Shorten, saved.SpeechAction.ActionType);
            Assert.Equal("Meeting", saved.SpeechAction.ActionParameter);
            Assert.True(saved.Enabled);
            // Id is assigned on save; the test only requires that it is not empty.
            Assert.False(string.IsNullOrEmpty(saved.Id));
            Assert.True(history.ManageRulesCommand.CanExecute(null));
        }

        [Fact]
        public void SameRuleAgainAndEmptyOrTakenNamesAreRefused()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            var refused = new List<string>();
            Answer<RuleAlreadyExistsMessage>(m => refused.Add("exists"));
            Answer<RuleNameIsEmptyMessage>(m => refused.Add("empty"));
            Answer<RuleWithDuplicateNameAlreadyExistsMessage>(m => refused.Add("duplicate"));
            // name is read when each naming request arrives, so the four runs below answer Mail,
            // an empty name, MAIL and Other in turn.
            string name = "Mail";
            Answer<UserCreateRuleRequestMessage>(m =>
            {
                // Nothing is filled in, so every run proposes the same rule from the same selected
                // notification.
                var rule = Get<CreateRuleViewModel>();
                rule.IsActive = true;
                rule.CreateRuleCommand.Execute(null);
                rule.IsActive = false;
                m.Reply(true);
            });
            Answer<UserRuleNameRequestMessage>(m =>
            {
                var naming = Get<NameYourRuleViewModel>();
                bool named = false;
                m_messenger.Register<RuleNamedSucessfullyMessage>(naming, (_, _) => named = true);
                naming.Name = name;
                naming.SaveRuleNameCommand.Execute(null);
                m.Reply(named ? naming.Name : null);
            });

            // First run saves the rule named Mail.
            history.CreateRuleCommand.Execute(null);
            name = "";
            history.CreateRuleCommand.Execute(null);
            name = "MAIL";
            history.CreateRuleCommand.Execute(null);
            name = "Other";
            history.CreateRuleCommand.Execute(null);

            // Run two is refused as empty, and run three as a duplicate, so names compare without
            // regard to case. Only run four, with an acceptable name, reaches the check that the
            // rule itself already exists. The existence check therefore comes after a valid name.
            Assert.Equal(new[] { "empty", "duplicate", "exists" }, refused);
            Assert.Equal("Mail", Assert.Single(SavedRules()).Name);
        }

        [Fact]
        public void DontShowInHistorySeedsAnExcludingRule()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            CreateRuleViewModel seeded = null;
            // fill only captures the view model, so whatever is saved comes from the values
            // DontShowInHistoryCommand set up.
            AnswerCreateRule(rule => seeded = rule, "Hide builds");

            history.DontShowInHistoryCommand.Execute(null);

            // The newest notification is still selected, so its content becomes MatchText; the
            // command also sets exclusion and SpeakFull.
            Assert.True(seeded.ShouldExcludeFromHistory);
            Assert.Equal(SpeechActionType.SpeakFull, seeded.SelectedSpeechAction.ActionType);
            RuleData saved = Assert.Single(SavedRules());
            Assert.True(saved.ExcludeFromHistory);
            Assert.Equal("Build failed", saved.MatchText);
            Assert.Equal("Hide builds", saved.Name);
        }

        /// <summary>
        /// Saves directly through IRuleProvider, with no dialogs and the lower-cased name as match
        /// text; stored order follows call order, which the manage tests rely on when they index.
        /// </summary>
        private void SaveRules(params string[] names)
        {
            var rules = Get<IRuleProvider>();
            foreach (string name in names)
                rules.SaveRule(new RuleData { Name = name, AppName = "Global", MatchText = name.ToLowerInvariant() });
        }

        [Fact]
        public void ManagedRuleIsModifiedRenamedAndToggled()
        {
            // Rules[1] is Second; its Id is kept to show that modify, rename and toggle all change
            // that stored rule instead of adding one.
            SaveRules("First", "Second");
            var manage = Get<ManageRulesViewModel>();
            manage.IsActive = true;
            manage.SelectedRule = manage.Rules[1];
            string id = manage.SelectedRule.Id;
            // One helper answers both dialogs: fill checks the dialog opened on the stored rule,
            // and the naming answer supplies Renamed, which becomes the stored name.
            AnswerCreateRule(rule =>
            {
                Assert.Equal("second", rule.MatchText);
                // The rule was saved with AppName Global, and the dialog then does not offer
                // app-specific matching.
                Assert.False(rule.IsAppSpecificAllowed);
                rule.SelectedBrailleAction = rule.BrailleActions.Single(a => a.ActionType == BrailleActionType.ShortenFlashMessage);
                rule.SelectedBrailleAction.ActionParameter = "2nd";
            }, "Renamed");

            manage.ModifyRuleCommand.Execute(null);
            manage.RenameRuleCommand.Execute(null);
            // After the toggle, the stored rule reads Enabled false.
            manage.ToggleRuleStateCommand.Execute(null);

            RuleData saved = SavedRules()[1];
            Assert.Equal(id, saved.Id);
            Assert.Equal(BrailleActionType.ShortenFlashMessage, saved.BrailleAction.ActionType);
            Assert.Equal("2nd", saved.BrailleAction.ActionParameter);
            Assert.Equal("Renamed", saved.Name);
            Assert.False(saved.Enabled);
            // Still two rules, so modifying replaced the entry in place.
            Assert.Equal(2, SavedRules().Count);
        }

        [Fact]
        public void ManagedRulesMoveAndDeleteWithConfirmation()
        {
            SaveRules("A", "B", "C");
            var manage = Get<ManageRulesViewModel>();
            manage.SelectedRule = manage.Rules[0];
            // A is at the top, so MoveRuleUp is disabled.
            Assert.False(manage.MoveRuleUpCommand.CanExecute(null));

            manage.MoveRuleDownCommand.Execute(null);
            // Each move is stored at once. Down twice gives B,A,C and then B,C,A, with the
            // selection following A. Down is then disabled at the bottom, and one move up returns
            // to B,A,C.
            Assert.Equal(new[] { "B", "A", "C" }, SavedRules().Select(r => r.Name));
            Assert.Equal("A", manage.SelectedRule.Name);
            manage.MoveRuleDownCommand.Execute(null);
            Assert.Equal(new[] { "B", "C", "A" }, manage.Rules.Select(r => r.Name));
            Assert.False(manage.MoveRuleDownCommand.CanExecute(null));
            manage.MoveRuleUpCommand.Execute(null);
            Assert.Equal(new[] { "B", "A", "C" }, SavedRules().Select(r => r.Name));

            bool confirm = false;
            // A declined delete leaves three rules; an accepted one removes the selected A from
            // both storage and the list.
            Answer<UserConfirmDeleteRuleRequestMessage>(m => m.Reply(confirm));
            manage.DeleteRuleCommand.Execute(null);
            Assert.Equal(3, SavedRules().Count);
            confirm = true;
            manage.DeleteRuleCommand.Execute(null);
            Assert.Equal(new[] { "B", "C" }, SavedRules().Select(r => r.Name));
            Assert.Equal(new[] { "B", "C" }, manage.Rules.Select(r => r.Name));
            // After the delete, the selection rests on B, the rule that was just before A.
            Assert.Equal("B", manage.SelectedRule.Name);
        }

        [Fact]
        public void PatternIsValidatedWithATimeout()
        {
            var rules = Get<IRuleProvider>();

            // A valid pattern that matches the text gives NoError.
            Assert.Equal(RegexValidationResult.NoError, rules.ValidateRulePattern("Build 42 failed", @"Build \d+ failed"));
            Assert.Equal(RegexValidationResult.NoMatch, rules.ValidateRulePattern("Build passed", @"Build \d+ failed"));
            Assert.Equal(RegexValidationResult.InvalidPattern, rules.ValidateRulePattern("Build 42 failed", @"Build (\d+ failed"));
            // Forty a's followed by ! cannot match ^(a+)+$, and the nested quantifier makes the
            // engine try exponentially many splits before failing. Only a match timeout ends it,
            // which yields PatternTimedOut.
            Assert.Equal(RegexValidationResult.PatternTimedOut, rules.ValidateRulePattern(new string('a', 40) + "!", "^(a+)+$"));
        }

        [Fact]
        public void PatternRuleIsCheckedAgainstTheExampleBeforeSaving()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            var errors = new List<string>();
            Answer<RuleValidationErrorMessage>(m => errors.Add(m.PropertyName));
            bool proceed = false;
            int asked = 0;
            Answer<UserConfirmRegexDoesNotMatchRequestMessage>(m => { asked++; m.Reply(proceed); });
            // fill reads pattern on each run, so the three runs below try different match texts
            // with the same dialog.
            string pattern = "Build (";
            AnswerCreateRule(rule =>
            {
                rule.SelectedRuleType = rule.RuleTypes.Single(t => t.Type == RuleType.MatchesPattern);
                rule.MatchText = pattern;
            }, "Builds");

            // Build ( has an unbalanced parenthesis, so the rule is refused with a validation
            // error on MatchText before any confirmation is asked.
            history.CreateRuleCommand.Execute(null);
            pattern = "Build passed";
            // Build passed is a valid pattern that does not match the example seeded from the
            // selected notification, so the user is asked, declines, and nothing is saved.
            history.CreateRuleCommand.Execute(null);
            Assert.Equal(new[] { "MatchText" }, errors);
            // Only the second run asked: the invalid pattern never reached the confirmation.
            Assert.Equal(1, asked);
            Assert.Empty(SavedRules());

            proceed = true;
            // The same mismatch is now accepted and the rule is saved.
            history.CreateRuleCommand.Execute(null);
            Assert.Equal("Build passed", Assert.Single(SavedRules()).MatchText);
        }

        [Fact]
        public void PreviewsAndEnablingRulesGoToTheScreenReader()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            var rule = Get<CreateRuleViewModel>();
            // Used without a window or activation, to check the preview commands directly.
            rule.SelectedRuleType = rule.RuleTypes.Single(t => t.Type == RuleType.MatchesPattern);
            rule.MatchText = @"Build \d+ failed";
            // A pattern alone does not allow a preview.
            Assert.False(rule.ShouldAllowRulePreview);
            rule.SelectedSpeechAction = rule.SpeechActions.Single(a => a.ActionType == SpeechActionType.Shorten);
            rule.SelectedSpeechAction.ActionParameter = "failed";
            rule.SelectedBrailleAction = rule.BrailleActions.Single(a => a.ActionType == BrailleActionType.ShortenFlashMessage);
            rule.SelectedBrailleAction.ActionParameter = "fail";
            // Preview becomes allowed once speech and braille actions with parameters are chosen.
            Assert.True(rule.ShouldAllowRulePreview);

            rule.ExampleNotificationText = "Build 7 failed";
            rule.PreviewSpeechOfRuleCommand.Execute(null);
            rule.PreviewBrailleOfRuleCommand.Execute(null);
            // Turning off ShouldEnableRules is sent to the screen reader as SetEnableRules(false),
            // and it also disables CreateRuleCommand.
            history.ShouldEnableRules = false;

            // The recorder's order is speech, braille, then rules; each preview string is pattern,
            // action parameter and example text, for example the pattern, failed and Build 7
            // failed.
            Assert.Equal(new[] { @"speech Build \d+ failed failed Build 7 failed", @"braille Build \d+ failed fail Build 7 failed", "rules False" }, m_jaws.Sent);
            Assert.False(history.CreateRuleCommand.CanExecute(null));
        }

        [Fact]
        public void PickedSoundMustExistBeforeTheRuleIsSaved()
        {
            var history = Get<HistoryViewModel>();
            history.IsActive = true;
            // The picked path is inside m_dir but no file exists there yet.
            string sound = Path.Combine(m_dir, "ding.wav");
            var errors = new List<string>();
            Answer<RuleValidationErrorMessage>(m => errors.Add(m.Message));
            // Plays the file picker, always returning the same path.
            Answer<UserSoundFileRequestMessage>(m => m.Reply(sound));
            AnswerCreateRule(rule =>
            {
                rule.SelectedSpeechAction = rule.SpeechActions.Single(a => a.ActionType == SpeechActionType.PlaySound);
                rule.SelectSoundCommand.Execute(null);
            }, "Ding");

            // The first run is refused with SoundNotFoundError and saves nothing; creating the
            // file is the only change before the second run.
            history.CreateRuleCommand.Execute(null);
            Assert.Equal(new[] { NotificationViewer.Localization.LocalizedStrings.SoundNotFoundError }, errors);
            File.WriteAllBytes(sound, new byte[44]);
            history.CreateRuleCommand.Execute(null);

            RuleData saved = Assert.Single(SavedRules());
            Assert.Equal(SpeechActionType.PlaySound, saved.SpeechAction.ActionType);
            Assert.Equal(sound, saved.SpeechAction.ActionParameter);
        }
    }
}
