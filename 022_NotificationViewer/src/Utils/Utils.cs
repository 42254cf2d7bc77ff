// Imported by HistoryWindow and ManageRulesWindow; nothing of it is used there.
namespace NotificationViewer.Utils
{
}
