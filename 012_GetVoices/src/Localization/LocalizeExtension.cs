/*
 * Supplies a XAML property with the Message text, translated when a translation exists.
 * ProvideValue throws on an empty Message. It returns Message unchanged when there is no service
 * provider, when the target is not a FrameworkElement, or in design mode. Otherwise it builds a
 * context from the root object's type name and the target element's Name. It asks Localizer for a
 * context-specific translation when both parts exist and a plain one otherwise, falling back to
 * Message when the answer is null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;

namespace GetVoices.Localization
{
    [MarkupExtensionReturnType(typeof(string))]
    class LocalizeExtension : MarkupExtension
    {
        /// <summary>
        /// Lets the positional form, such as {Localize Some text}, set Message through the
        /// one-argument constructor.
        /// </summary>
        [ConstructorArgument("message")]
        public string Message { get; set; }

        public LocalizeExtension()
        {
            Message = null;
        }

        public LocalizeExtension(string message)
        {
            Message = message;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Message))
            {
                throw new InvalidOperationException("Required property Message is invalid.");
            }

            if (serviceProvider == null)
            {
                return Message;
            }

            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            FrameworkElement targetObject = null;
            if (target != null)
            {
                targetObject = target.TargetObject as FrameworkElement;
            }

            if (targetObject == null)
            {
                return Message;
            }

            if (DesignerProperties.GetIsInDesignMode(targetObject))
            {
                // Return the English-only string
                return Message;
            }

            //Get the name of the window the xaml is in
            string context = null;
            var service = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
            string contextStr = service?.RootObject?.GetType().ToString();
            if (!string.IsNullOrEmpty(contextStr))
            {
                string objName = targetObject.Name;
                if (!string.IsNullOrEmpty(objName))
                {
                    // For example, root type Namespace.MainWindow and element OkButton give
                    // "Namespace.MainWindow:OkButton"; an unnamed element keeps context null.
                    context = $"{contextStr}:{objName}";
                }
            }

            string localizedString = context == null ? Localizer.Localize(Message) : Localizer.Localize(context, Message);
            return localizedString ?? Message;
        }
    }
}
