using System.Windows;
using System.Windows.Input;

namespace CloudSyncUI;

public class CustomWindow : Window
{
    public CustomWindow()
    {
        UseLayoutRounding = true;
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
