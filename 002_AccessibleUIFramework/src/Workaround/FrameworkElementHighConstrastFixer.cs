/*
 * Keeps an element's Foreground bound to the system control-text brush while enabled and the
 * gray-text brush while disabled, re-evaluating on every IsEnabled change.
 */
using System.Windows;
using System.Windows.Controls;

namespace AccessibleUIFramework.Workaround
{
   public class FrameworkElementHighConstrastFixer
   {
      private readonly FrameworkElement _element;

      public FrameworkElementHighConstrastFixer(FrameworkElement element)
      {
         _element = element;
         _element.IsEnabledChanged += OnIsEnabledChanged;
         UpdateForgroundBrush();
      }

      private void UpdateForgroundBrush()
      {
         if (_element.IsEnabled)
         {
            // A resource reference updates live, so the brush follows system color changes such as
            // switching high-contrast themes.
            _element.SetResourceReference(Control.ForegroundProperty, SystemColors.ControlTextBrushKey);
         }
         else
         {
            _element.SetResourceReference(Control.ForegroundProperty, SystemColors.GrayTextBrushKey);
         }
      }

      private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         UpdateForgroundBrush();
      }
   }
}
