/*
 * Code-behind for a WPF dialog that builds a rule. It binds the given view model, fills in one
 * label from a localized format string, and answers messages received through an IMessenger.
 * Handlers are registered while the window is active and all removed when it deactivates, so
 * messages are handled only while the window has focus. Error messages show a message box and move
 * focus to the field at fault. Request messages open a file picker, a confirmation box or a naming
 * dialog and reply with the user's choice, or with null or false when the user declines. The
 * completion message closes the dialog with a true result.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using SyraRex;
using NotificationViewer.Localization;
using NotificationViewer.Services;
using NotificationViewer.ViewModels;
using NotificationViewer.ViewModels.Messages;

namespace NotificationViewer.Views;

/// <summary>
/// This view exists primarily to handle control setup and localization and view-model requests for information.
/// </summary>
public partial class CreateRuleWindow : Window
{
    public CreateRuleWindow(CreateRuleViewModel viewModel, IMessenger messenger, IAppConfig appConfig,
                            IWindowManager windowManager)
    {
        // All four dependencies are required; a null one throws ArgumentNullException before any
        // control is built.
        ArgumentNullException.ThrowIfNull(viewModel);
        ArgumentNullException.ThrowIfNull(messenger);
        ArgumentNullException.ThrowIfNull(appConfig);
        ArgumentNullException.ThrowIfNull(windowManager);
        // InitializeComponent must run before DoManualLocalization, which writes to
        // AppSpecificCheckBox. DataContext must also be set first, because the localization reads
        // the view model through it.
        InitializeComponent();
        DataContext = viewModel;
        Messenger = messenger;
        m_windowManager = windowManager;
        m_appConfig = appConfig;
        DoManualLocalization();
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        // Registration is repeated on every activation. OnDeactivated removes all of this window's
        // handlers, so a message sent while another window has focus reaches no handler here.
        Messenger.Register<ErrorMessage>(this, (_, msg) => Receive(msg));
        Messenger.Register<RuleValidationErrorMessage>(this, (_, msg) => Receive(msg));
        Messenger.Register<RuleAlreadyExistsMessage>(this, (_, msg) => Receive(msg));
        Messenger.Register<CreateRuleCompleteMessage>(this, (_, msg) => Receive(msg));
        Messenger.Register<UserSoundFileRequestMessage>(this, (_, msg) => Receive(msg));
        Messenger.Register<UserConfirmRegexDoesNotMatchRequestMessage>(this, (_, msg) => Receive(msg));
        Messenger.Register<UserRuleNameRequestMessage>(this, (_, msg) => Receive(msg));
        // activate the viewmodel.
        ViewModel.IsActive = true;
    }

    protected override void OnDeactivated(EventArgs e)
    {
        base.OnDeactivated(e);
        Messenger.UnregisterAll(this);
        ViewModel.IsActive = false;
    }
// Internal componentry.
    private IMessenger Messenger { get; set; }
    private readonly IWindowManager m_windowManager;
    private IAppConfig m_appConfig;

    /// <summary>
    /// grab the data context.
    /// </summary>
    private CreateRuleViewModel ViewModel
    {
        get
        {
            // Throws when DataContext has been replaced by something other than a
            // CreateRuleViewModel. Every use of ViewModel therefore depends on the constructor's
            // assignment staying in place.
            return DataContext as CreateRuleViewModel ?? throw new InvalidOperationException("DataContext is not a CreateRuleViewModel.");
        }
    }
// CallBacks
    private void Receive(ErrorMessage msg)
    {
        Logging.FSLog(Logger.General, "Error: "+msg.Message);
        MessageBox.Show(msg.Message, LocalizedStrings.GenericErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private void Receive(RuleValidationErrorMessage msg)
    {
        Logging.FSLog(Logger.General, "Validation Error: PropertyName=" + msg.PropertyName + ", Message=" + msg.Message);
        MessageBox.Show(msg.Message, LocalizedStrings.GenericErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        // Help the user fix their error by focusing to the correct control.
        var componentName = msg.PropertyName switch {
            nameof(ViewModel.MatchText) =>
                nameof(ContainsTextBox),

            // speech action validation errors.
            nameof(ViewModel.SelectedSpeechAction) when ViewModel.SelectedSpeechAction.ActionType == SpeechActionType.Shorten =>
                "SpeechShortenTextBox",
            nameof(ViewModel.SelectedSpeechAction) when ViewModel.SelectedSpeechAction.ActionType == SpeechActionType.PlaySound =>
                "SoundPathTextBox",

            // braille action validation errors
            nameof(ViewModel.SelectedBrailleAction) when ViewModel.SelectedBrailleAction.ActionType == BrailleActionType.ShortenFlashMessage =>
                "BrailleShortenTextBox",
            
            _ => null,
        };
        
        // componentName is null for any property or action type the switch does not list, for
        // example a SelectedSpeechAction error whose action is neither Shorten nor PlaySound. In
        // that case focus is left where it is.
        if(componentName is not null)
        {
            // Controls are looked up by name in the visual tree. If no control has that name, the
            // ?. skips the Focus call.
            VisualTreeInspector.FindDescendant<FrameworkElement>(this, componentName)?.Focus();
        }
    }

    private void Receive(RuleAlreadyExistsMessage msg)
    {
        Logging.FSLog(Logger.General, "RuleAlreadyExistsMessage");
        MessageBox.Show(msg.Message, LocalizedStrings.RuleAlreadyExistsErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        // rule already exists. User should specify different matching criteria.
        ContainsTextBox.Focus();
    }

    /// <summary>
    /// Close the dialog.
    /// </summary>
    private void Receive(CreateRuleCompleteMessage msg)
    {
        // A true DialogResult is what the caller of ShowDialog sees as success. WPF allows this
        // assignment only on a window that was opened as a dialog.
        DialogResult = true;
        Close();
    }

    private void Receive(UserSoundFileRequestMessage message)
    {
        // The picker starts in SharedSettingsPath\Language\Sounds; for example, shared path S and
        // language enu give S\enu\Sounds. With the default empty shared path, this becomes the
        // relative path enu\Sounds.
        var initialDir = System.IO.Path.Combine(System.IO.Path.Combine(m_appConfig.SharedSettingsPath, m_appConfig.Language), "Sounds");
        OpenFileDialog dlg = new OpenFileDialog();
        dlg.InitialDirectory = initialDir;
        // DefaultExt only supplies an extension for a typed file name that lacks one. No file
        // filter is set, so any file can be chosen.
        dlg.DefaultExt = ".wav";
        var result = dlg.ShowDialog();
        // ShowDialog returns a nullable bool, and only true means the user confirmed, so
        // cancelling or closing the picker replies null.
        message.Reply(result == true ? dlg.FileName : null);
    }

    private void Receive(UserConfirmRegexDoesNotMatchRequestMessage msg)
    {
        // No is the default button, and the reply is true only when the user picks Yes. Answering
        // No also moves focus back to the pattern box.
        var msgBoxResult = MessageBox.Show(LocalizedStrings.ConfirmPatternDoesNotMatchMessage,
                                           LocalizedStrings.ConfirmPatternDoesNotMatchTitle,
                                           MessageBoxButton.YesNo,
                                           MessageBoxImage.Warning,
                                           MessageBoxResult.No);
        msg.Reply(msgBoxResult == MessageBoxResult.Yes);
        // user wants to adjust.
        if(msgBoxResult == MessageBoxResult.No)
        {
            // refocus on the regex textbox.
            ContainsTextBox.Focus();
        }
    }

    private void Receive(UserRuleNameRequestMessage msg)
    {
        (var dlg, var result) = m_windowManager.ShowDialog<NameYourRuleWindow>(this);
        msg.Reply(result == true ? dlg.ChosenRuleName : null);
    }
// Localization.
    void DoManualLocalization()
    {
        // LimitToAppFormat is filled with the view model's AppName and set as the check box
        // content once, at construction, so a later change to AppName does not update the label.
        AppSpecificCheckBox.Content = string.Format(LocalizedStrings.LimitToAppFormat, ViewModel.AppName);
    }
}
