/*
 * TreeView whose owner-draw hook hands every node back to default system drawing.
 */
using System.Windows.Forms;

namespace LogManUI2
{
    internal class CustomTreeView : TreeView
    {
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Base is not called, so DrawNode event handlers are not raised.
            e.DrawDefault = true;
        }
    }
}
