/*
 * Subclasses the WinForms accessibility object; child lookup by index simply defers to the base
 * behaviour.
 */
using System.Windows.Forms;

namespace LogManUI2
{
    class CustomAccessibleObject : AccessibleObject
    {
        public override AccessibleObject GetChild(int index)
        {
            return base.GetChild(index);
        }
    }
}
