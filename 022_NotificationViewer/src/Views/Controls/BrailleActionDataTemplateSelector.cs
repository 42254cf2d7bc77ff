/*
 * Chooses the data template for a braille action view model by its ActionType, mapping each of the
 * three handled types to its own settable template property. Items that are not an
 * ObservableBrailleAction, and action types without a case, get null, so this selector picks no
 * template for them.
 */
using System.Windows;
using System.Windows.Controls;

using NotificationViewer.ViewModels;

namespace NotificationViewer.Views.Controls
{
    public class BrailleActionDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A template left unset also yields null for its action type.
        /// </summary>
        public DataTemplate? ShowNothingTemplate { get; set; }
        public DataTemplate? FlashMessageTemplate { get; set; }
        public DataTemplate? ShortenFlashMessageTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            return item is ObservableBrailleAction action ? action.ActionType switch
            {
                Services.BrailleActionType.ShowNothing => ShowNothingTemplate,
                Services.BrailleActionType.FlashMessage => FlashMessageTemplate,
                Services.BrailleActionType.ShortenFlashMessage => ShortenFlashMessageTemplate,
                _ => (DataTemplate?)null,
            } : (DataTemplate?)null;
        }
    }
}
