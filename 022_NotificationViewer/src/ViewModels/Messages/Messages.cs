/*
 * Message types passed through the CommunityToolkit messenger between view models and windows.
 * Request messages carry a typed answer that the recipient sets with Reply; the other classes only
 * signal an event or carry text to show.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using NotificationViewer.Services;

namespace NotificationViewer.ViewModels.Messages
{
    // Requests a view model answers.
    public class RetrieveInitialRuleNameRequestMessage : RequestMessage<string> { }
    public class CreateRuleSeedRequestMessage : RequestMessage<RuleData> { }
    public class NotificationDetailDataRequestMessage : RequestMessage<NotificationData> { }

    // Requests a window answers by asking the user.
    public class UserRuleNameRequestMessage : RequestMessage<string?> { }
    public class UserSoundFileRequestMessage : RequestMessage<string?> { }
    /// <summary>
    /// Reading Response before a recipient has replied throws, so some handler must answer each of
    /// these requests.
    /// </summary>
    public class UserCreateRuleRequestMessage : RequestMessage<bool> { }
    public class UserManageRulesRequestMessage : RequestMessage<bool> { }
    public class UserConfirmRegexDoesNotMatchRequestMessage : RequestMessage<bool> { }
    public class UserConfirmDeleteRuleRequestMessage : RequestMessage<bool> { }
    public class UserConfirmDeleteAllNotificationsRequestMessage : RequestMessage<bool> { }

    // Messages shown to the user.
    public class ErrorMessage(string message)
    {
        public string Message { get; } = message;
    }

    /// <summary>
    /// Subclasses let a recipient register for one kind of error while all of them share Message.
    /// </summary>
    public class RuleAlreadyExistsMessage(string message) : ErrorMessage(message) { }
    public class RuleWithDuplicateNameAlreadyExistsMessage(string message) : ErrorMessage(message) { }
    public class RuleNameIsEmptyMessage(string message) : ErrorMessage(message) { }

    public class RuleValidationErrorMessage(string propertyName, string message) : ErrorMessage(message)
    {
        /// <summary>
        /// Names the edited property the error belongs to.
        /// </summary>
        public string PropertyName { get; } = propertyName;
    }

    // Notifications between view models and windows.
    public class CreateRuleCompleteMessage { }
    public class RuleNamedSucessfullyMessage { }
    public class ToggleRuleStateNotificationMessage { }
    public class RuleMovedNotificationMessage { }
    public class ViewNotificationDetailMessage { }
}
