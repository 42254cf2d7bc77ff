/*
 * A group box whose foreground follows the system text brush, switching to the gray-text brush
 * while disabled.
 */
using AccessibleUIFramework.Workaround;
using System.Windows.Controls;

namespace AccessibleUIFramework.Controls
{
   public class AccessibleGroupBox : GroupBox
   {
      private readonly FrameworkElementHighConstrastFixer _highContrastFixer;

      public AccessibleGroupBox()
      {
         _highContrastFixer = new FrameworkElementHighConstrastFixer(this);
      }
   }
}
