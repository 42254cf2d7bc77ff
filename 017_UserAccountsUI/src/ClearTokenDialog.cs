using SyraRex;
using System.Windows;
using System.Windows.Controls;

namespace UserAccountsUI
{
}
