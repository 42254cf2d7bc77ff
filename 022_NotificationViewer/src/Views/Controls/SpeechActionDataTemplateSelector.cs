/*
 * Chooses the data template for a speech action view model by its ActionType, mapping Mute,
 * Shorten, PlaySound and SpeakFull each to its own settable template property. Items that are not
 * an ObservableSpeechAction, and action types without a case, get null, so this selector picks no
 * template for them.
 */
using System.Windows;
using System.Windows.Controls;

using NotificationViewer.ViewModels;

namespace NotificationViewer.Views.Controls
{
    public class SpeechActionDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A template left unset also yields null for its action type.
        /// </summary>
        public DataTemplate? MuteTemplate { get; set; }
        public DataTemplate? ShortenTemplate { get; set; }
        public DataTemplate? PlaySoundTemplate { get; set; }
        public DataTemplate? SpeakFullTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            return item is ObservableSpeechAction action ? action.ActionType switch
            {
                Services.SpeechActionType.Mute => MuteTemplate,
                Services.SpeechActionType.Shorten => ShortenTemplate,
                Services.SpeechActionType.PlaySound => PlaySoundTemplate,
                Services.SpeechActionType.SpeakFull => SpeakFullTemplate,
                _ => (DataTemplate?)null,
            } : (DataTemplate?)null;
        }
    }
}
