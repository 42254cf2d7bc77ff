/*
 * Opens windows by type, either modeless or as an owned dialog returning the window and a flag.
 */
using System.Windows;

namespace NotificationViewer.Services
{
    public interface IWindowManager
    {
        void Show<TWindow>() where TWindow : Window;

        (TWindow, bool) ShowDialog<TWindow>(Window owner) where TWindow : Window;
    }
}
