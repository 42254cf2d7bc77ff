using System;
using System.Linq;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace NotificationViewer.Services
{
    // Creates the windows from the container, so that they get their view models and services.
    public class WindowManager(IServiceProvider services) : IWindowManager
    {
        // Shows the window, or brings forward the one of its kind already open.
        public void Show<TWindow>() where TWindow : Window
        {
            TWindow window = Application.Current.Windows.OfType<TWindow>().FirstOrDefault() ?? services.GetRequiredService<TWindow>();
            window.Show();
            window.Activate();
        }

        public (TWindow, bool) ShowDialog<TWindow>(Window owner) where TWindow : Window
        {
            TWindow window = services.GetRequiredService<TWindow>();
            window.Owner = owner;
            return (window, window.ShowDialog() == true);
        }
    }
}
