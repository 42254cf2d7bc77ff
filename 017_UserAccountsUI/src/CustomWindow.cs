using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using LocalizerDotNetAPI;

namespace UserAccountsUI
{
    /// <summary>
    /// Base of the account dialogs: a fixed-size or resizable window that takes the height of its content,
    /// closes on Escape, and puts the texts of its <c>LocalizedStrings</c> on its named controls.
    /// </summary>
    public class CustomWindow : Window
    {
        private static readonly string[] PossibleProducts = { "JAWS", "ZoomText", "Fusion" };

        public CustomWindow(bool resizable)
        {
            UseLayoutRounding = true;
            ResizeMode = resizable ? ResizeMode.CanResize : ResizeMode.NoResize;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Points the localizer at the catalogue of the host product for the three-letter language.
        /// </summary>
        protected void InitializeLocalization(string productLanguageTLA)
        {
            Localizer.SetLocalizerDLLDirectory(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            Localizer.FindProductLocaleDirectory(out string directory, out string domain, productLanguageTLA, PossibleProducts);
            Localizer.SetDefaultMessageDomain(domain, directory);
            Localizer.SetLocaleFromThreeLetterAbbrev(productLanguageTLA);
        }

        /// <summary>
        /// Puts the window's <c>LocalizedStrings</c> on the window and on its named controls that have no text yet:
        /// the window takes <c>Title</c>; a run or button named <c>_name</c> takes <c>Name</c> or <c>NameText</c>.
        /// </summary>
        protected void UpdateComponents()
        {
            object strings = GetType().GetProperty("LocalizedStrings")?.GetValue(this);
            if (strings == null)
            {
                return;
            }

            string Text(string name) => strings.GetType().GetProperty(name)?.GetValue(strings) as string;

            Title = Text(nameof(Title)) ?? Title;
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                string name = field.Name.TrimStart('_');
                if (name.Length == 0)
                {
                    continue;
                }
                name = char.ToUpperInvariant(name[0]) + name.Substring(1);
                string text = Text(name) ?? Text(name + "Text");
                switch (field.GetValue(this))
                {
                    case Run run when text != null && string.IsNullOrEmpty(run.Text):
                        run.Text = text;
                        break;
                    case ContentControl control when text != null && control.Content == null:
                        control.Content = text;
                        break;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape closes the window; other keys continue through the normal key handling.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
                return;
            }

            base.OnKeyDown(e);
        }
    }
}
