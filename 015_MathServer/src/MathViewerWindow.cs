/*
 * Opens an expression in a small WPF window on a dedicated STA thread that runs its own dispatcher
 * loop. The window shows the expression summary and, below it, the description of the focused
 * item. Keys other than Escape go through MathViewerHandler into MathContent.Navigate, and each
 * successful move refreshes the lower text. The handler and the window point at each other;
 * closing the window clears that link and shuts the thread's dispatcher down.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MathServer
{
    /// <summary>
    /// The Math Viewer: shows the expression and the focused item and hands its keys to the content's handler.
    /// </summary>
    internal class MathViewerWindow : Window
    {
        private readonly TextBlock m_current = new TextBlock { Margin = new Thickness(8), FontSize = 18 };

        public MathViewerWindow(IMathViewerHandler handler, string expression)
        {
            Title = StringResource.Title;
            Width = 600;
            Height = 200;
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = expression, Margin = new Thickness(8), FontSize = 18, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(m_current);
            Content = panel;
            // Escape is checked before navigation, so it never reaches the content;
            // Keyboard.Modifiers gives the modifier state at the time of the key.
            KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                    return;
                }
                ModifierKeys modifiers = Keyboard.Modifiers;
                handler.ParseKeyPress(sender, e, modifiers.HasFlag(ModifierKeys.Control),
                    modifiers.HasFlag(ModifierKeys.Shift), modifiers.HasFlag(ModifierKeys.Alt));
            };
            Closed += (sender, e) => handler.OnClose();
        }

        public void ShowCurrent(string text)
        {
            m_current.Text = text;
        }

        /// <summary>Opens the viewer on its own UI thread.</summary>
        public static void Open(MathContent content)
        {
            Thread thread = new Thread(() =>
            {
                MathViewerHandler handler = new MathViewerHandler(content);
                MathViewerWindow window = new MathViewerWindow(handler, content.GetSummary());
                handler.Window = window;
                // Shuts down this thread's dispatcher, which ends Dispatcher.Run below and lets
                // the thread exit.
                window.Closed += (sender, e) => Dispatcher.CurrentDispatcher.InvokeShutdown();
                window.Show();
                // Shows the focused item once when the window opens, before any key is pressed.
                handler.HighlightCurrentElement();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread doesn't keep the process alive while the viewer is open.
            thread.IsBackground = true;
            thread.Start();
        }
    }

    internal class MathViewerHandler : IMathViewerHandler
    {
        private readonly MathContent m_content;

        public MathViewerHandler(MathContent content)
        {
            m_content = content;
        }

        public MathViewerWindow Window { get; set; }

        public void ParseKeyPress(object sender, KeyEventArgs e, bool isCtrlPressed, bool isShiftPressed, bool isAltPressed)
        {
            // KeyInterop turns the WPF Key into the virtual-key code that Navigate switches on;
            // keys Navigate rejects return false and stay unhandled.
            if (m_content.Navigate(KeyInterop.VirtualKeyFromKey(e.Key), isCtrlPressed, isShiftPressed))
            {
                e.Handled = true;
                HighlightCurrentElement();
            }
        }

        public void HighlightCurrentElement()
        {
            // After OnClose sets Window to null, this does nothing.
            Window?.ShowCurrent(m_content.GetDescriptionOfFocusedItemEx(3));
        }

        public void OnClose()
        {
            Window = null;
        }
    }
}

namespace MathServer
{
    // The message boxes of the part, kept apart so that describing needs no WPF.
    internal static class MathViewerMessage
    {
        public static void Show(string text)
        {
            MessageBox.Show(text, StringResource.Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
