using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NotificationViewer.Views.Controls
{
    /// <summary>
    /// A ListView that always exposes itself to UI Automation through a ListViewAutomationPeer.
    /// </summary>
    internal class CoercedListView : ListView
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ListViewAutomationPeer(this);
        }
    }
}
