/*
 * Keeps the combo box's text color tied to system color resources, so it follows the current theme
 * and high-contrast mode. One method picks the color, and the constructor plus the enable, focus,
 * drop-down and system-setting handlers all re-run it. The system-setting subscription lasts only
 * from Loaded to Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AccessibleUIFramework.Controls
{
   public class AccessibleComboBox : ComboBox
   {
      public AccessibleComboBox()
      {
         Loaded += OnLoaded;
         Unloaded += OnUnloaded;
         IsEnabledChanged += OnIsEnabledChanged;
         UpdateForgroundBrush();
      }

      /// <summary>
      /// Uses SetResourceReference instead of a fixed brush, so the color also updates when the
      /// system brush itself changes. Example: enabled, keyboard-focused, drop-down closed and high
      /// contrast on gives HighlightTextBrushKey; opening the drop-down switches to
      /// ControlTextBrushKey.
      /// </summary>
      private void UpdateForgroundBrush()
      {
         if (IsEnabled)
         {
            if (IsKeyboardFocused && IsDropDownOpen == false && SystemParameters.HighContrast)
            {
               SetResourceReference(Control.ForegroundProperty, SystemColors.HighlightTextBrushKey);
            }
            else
            {
               SetResourceReference(Control.ForegroundProperty, SystemColors.ControlTextBrushKey);
            }
         }
         else
         {
            SetResourceReference(Control.ForegroundProperty, SystemColors.GrayTextBrushKey);
         }
      }

      private void OnSystemParametersStaticPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         // An empty or null property name means any static property may have changed, so it also
         // triggers a refresh.
         if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(SystemParameters.HighContrast))
         {
            UpdateForgroundBrush();
         }
      }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {
         // Removing the handler first stops a repeated Loaded from adding it twice.
         SystemParameters.StaticPropertyChanged -= OnSystemParametersStaticPropertyChanged;
         SystemParameters.StaticPropertyChanged += OnSystemParametersStaticPropertyChanged;
         UpdateForgroundBrush();
      }

      private void OnUnloaded(object sender, RoutedEventArgs e)
      {
         // The static event holds a reference to this control until the handler is removed here.
         SystemParameters.StaticPropertyChanged -= OnSystemParametersStaticPropertyChanged;
      }

      private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         UpdateForgroundBrush();
      }

      protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
      {
         base.OnGotKeyboardFocus(e);
         UpdateForgroundBrush();
      }

      protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
      {
         base.OnLostKeyboardFocus(e);
         UpdateForgroundBrush();
      }

      protected override void OnDropDownOpened(EventArgs e)
      {
         base.OnDropDownOpened(e);
         UpdateForgroundBrush();
      }

      protected override void OnDropDownClosed(EventArgs e)
      {
         base.OnDropDownClosed(e);
         UpdateForgroundBrush();
      }
   }
}
