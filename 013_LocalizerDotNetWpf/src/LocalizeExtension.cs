/*
 * Supplies a localized string to a WPF XAML property by passing the Message key to
 * Localizer.Localize. When the XAML root object's type name and the target element's Name are both
 * available, it joins them into a context for the lookup. It returns Message as is when there is
 * no service provider, no FrameworkElement target, or the designer is running. For Width or Height
 * targets it returns a double instead of text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace LocalizerDotNetWpf
{
    public class LocalizeExtension : MarkupExtension
    {
        public string Message { get; set; }

        /// <summary>
        /// Leaves Message null, so it must be set before ProvideValue runs or that call throws.
        /// </summary>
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

            var targetProvider = serviceProvider.GetService(typeof(System.Windows.Markup.IProvideValueTarget))
                as System.Windows.Markup.IProvideValueTarget;

            FrameworkElement target = targetProvider?.TargetObject as FrameworkElement;
            if (target == null)
            {
                return Message;
            }

            // Skipping the lookup in design mode lets the designer show the raw key.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(target))
            {
                return Message;
            }

            // Build full context key: RootTypeName:ElementName
            string localizationContext = null;
            var rootObjectProvider = serviceProvider?.GetService(typeof(System.Xaml.IRootObjectProvider))
                as System.Xaml.IRootObjectProvider;
            string rootObjectFullName = null;
            if (rootObjectProvider != null)
            {
                var rootObject = rootObjectProvider.RootObject;
                if (rootObject != null)
                {
                    rootObjectFullName = rootObject.GetType().ToString();
                }
            }

            if (!string.IsNullOrEmpty(rootObjectFullName))
            {
                // Elements without a Name use the context-free Localize overload instead.
                var contextualId = target.Name;
                if (!string.IsNullOrEmpty(contextualId))
                {
                    // For example, root type MyApp.MainWindow and element OkButton give
                    // "MyApp.MainWindow:OkButton".
                    localizationContext = $"{rootObjectFullName}:{contextualId}";
                }
            }

            var value = localizationContext != null
                ? LocalizerDotNetAPI.Localizer.Localize(localizationContext, Message)
                : LocalizerDotNetAPI.Localizer.Localize(Message);

            // For numeric properties (Width/Height), attempt to coerce localized string to double
            var dp = targetProvider?.TargetProperty as DependencyProperty;
            if (dp != null)
            {
                if (dp.Name == "Width" || dp.Name == "Height")
                {
                    double numericValue;
                    if (!string.IsNullOrEmpty(value) && double.TryParse(value, out numericValue))
                    {
                        return numericValue;
                    }
                    // fallback to original key in case translation is not numeric
                    double.TryParse(Message, out numericValue);
                    return numericValue;
                }
            }

            // Falls back to Message when the lookup yields null.
            return value ?? Message;
        }
    }
}
