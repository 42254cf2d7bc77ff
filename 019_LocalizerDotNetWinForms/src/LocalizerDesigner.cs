/*
 * Designer that, on initialization, moves its component to the front of the design container's
 * component list, reaching that list through the non-public InnerList property.
 */
using System.ComponentModel.Design;
using System.Reflection;
using System.Collections;
using System.ComponentModel;

namespace LocalizerDotNetWinForms
{
  public class LocalizerDesigner : ComponentDesigner
  {
    public override void Initialize(IComponent c)
    {
      base.Initialize(c);
      IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
      if (host == null)
        return;
      ArrayList components = host.Container.Components.GetType()
        .GetProperty("InnerList", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
        .GetValue(host.Container.Components, null) as ArrayList;
      if (components == null)
        return;
      // Index 0 or 1 leaves the order alone; -1, meaning not found, also returns.
      if (components.IndexOf(c) <= 1)
        return;
      components.Remove(c);
      components.Insert(0, c);
    }
  }
}
