using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace NotificationViewer.Localization
{
    [MarkupExtensionReturnType(typeof(string))]
    class LocalizeExtension : MarkupExtension
    {
        public string Message { get; set; }

        public LocalizeExtension()
        {
            Message = null;        
        }

        public LocalizeExtension(string message)
        {
            Message = message;
        }


        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            const string SHARED_DP_TARGET_TYPE = "System.Windows.SharedDp";
            const string WPF_ASSEMBLY = "WindowsBase";

            if (string.IsNullOrEmpty(Message))
            {
                throw new InvalidOperationException("Required property Message is invalid.");
            }

            if (serviceProvider == null)
            {
                return Message;
            }

            // Get the provider object that is requesting our markup extension
            IProvideValueTarget? targetProvider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (targetProvider?.TargetObject?.GetType().FullName == SHARED_DP_TARGET_TYPE)
            {
                // This extension is called before it's ready to be applied so this defers localization and
                // replaces this markup extension with the string after the object is created. See DoDeferredLocalize()
                // for the second half (second pass) of this process.
                m_deferCandidates.Add(Message);
                return this;
            }

            DependencyProperty? targetProperty       = targetProvider?.TargetProperty as DependencyProperty; 
            DependencyObject?   targetObject         = targetProvider?.TargetObject   as DependencyObject;

            if ((targetObject != null) && DesignerProperties.GetIsInDesignMode(targetObject))
            {
                // Skip localization in design mode so previews and visual design tools show the raw string input.
                return Message;
            }

            string? targetControlName  = (targetObject as FrameworkElement)?.Name;
            string? targetRootName     = null;
            string? localizationContext= null;

            // Try to get the Root element name
            System.Xaml.IRootObjectProvider? rootProvider = serviceProvider.GetService(typeof(System.Xaml.IRootObjectProvider))   as System.Xaml.IRootObjectProvider;

            if (rootProvider != null)
            {
                targetRootName = rootProvider.RootObject?.GetType().ToString();
            }

            // Localization context is based on the root WPF name and the element name (if we can get them)
            if (!string.IsNullOrEmpty(targetRootName) && !string.IsNullOrEmpty(targetControlName))
            {
                localizationContext = $"{targetRootName}:{targetControlName}";
            }
            
            if (DeferLocalizeIfNeeded(localizationContext, Message, targetObject, targetProperty))
            {
                // Not enough context, so do a deferred localization
                return Message;
            }

            string? retVal = (localizationContext == null) ? LocalizerDotNetAPI.Localizer.Localize(Message) :
                                                             LocalizerDotNetAPI.Localizer.Localize(localizationContext, Message);

            retVal ??= Message;

            return retVal;
        }

        // If we don't have enough context for a localization, defer it to the next dispatcher call.
        // If we need to defer localization, returns true. Returns false otherwise.
        bool DeferLocalizeIfNeeded(string? context, string message, DependencyObject? targetObject, DependencyProperty? targetProperty)
        {
            if (string.IsNullOrEmpty(context) && targetObject != null && targetProperty != null && m_deferCandidates.Contains(message))
            {
                targetObject.Dispatcher?.BeginInvoke(() => DoDeferredLocalize(message, targetObject, targetProperty));
                return true;
            }

            return false;
        }

        // This is a second try at localization later when we have enough information for a context.
        // This is dispatched by DeferLocalizeIfNeeded() if need be.
        void DoDeferredLocalize(string message, DependencyObject targetObject, DependencyProperty targetProperty)
        {
            string  localizedString  = message;
            string? targetControlName= (targetObject as FrameworkElement)?.Name;
            string? localizationContext = null;

            if (!string.IsNullOrEmpty(targetControlName))
            {
                localizationContext = $":{targetControlName}";
                localizedString     = LocalizerDotNetAPI.Localizer.Localize(localizationContext, message);
            }

            if (localizedString == message)
            {
                localizedString = LocalizerDotNetAPI.Localizer.Localize(message);
            }

            targetObject.SetValue(targetProperty, localizedString);
        }

        static HashSet<string> m_deferCandidates = new HashSet<string>();
    }
}
