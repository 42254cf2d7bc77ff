/*
 * Reports which numbered high-contrast theme is active by reading the user's current appearance
 * theme from the registry and taking the digit that follows the matched resource suffix. It
 * returns None when high contrast is off, the value is missing or unmatched, or any step throws.
 */
using Microsoft.Win32;
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace AccessibleUIFramework.Helpers
{
   public static class HighContrastDetector
   {
      public static HighContrastTheme GetHighContrastTheme()
      {
         // Avoids the registry read entirely when the system reports high contrast is off.
         if (!SystemParameters.HighContrast) { return HighContrastTheme.None; }
         try
         {
            if (Registry.CurrentUser.OpenSubKey(@"Control Panel")?.OpenSubKey(@"Appearance")?.GetValue(@"Current") is string currentTheme && !string.IsNullOrWhiteSpace(currentTheme))
            {
               var match = themeFinder.Match(currentTheme);
               if (match.Success && match.Groups["ThemeNumber"].Success)
               {
                  // Parses the single captured digit by its string form into the enum.
                  return (HighContrastTheme) Enum.Parse(typeof(HighContrastTheme), match.Groups["ThemeNumber"].Value);
               }
            }
         }
         catch
         {
            // ignored
         }
         return HighContrastTheme.None;
      }

      private static readonly Regex themeFinder = new Regex(@"@themeui\.dll,-85(?<ThemeNumber>\d)", RegexOptions.ECMAScript | RegexOptions.Compiled);
   }
}
