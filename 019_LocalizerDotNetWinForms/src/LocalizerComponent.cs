using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;

namespace LocalizerDotNetWinForms
{
  [Designer(typeof(LocalizerDesigner))]
  [DesignerSerializer(typeof(LocalizerSerializer), typeof(CodeDomSerializer))]
  public class LocalizerComponent : Component
  {
    /// <summary>
    /// Returns a ResourceManager that localizes strings and objects based on objectName and properyName
    /// </summary>
    public static void GetResourceManager(Type type, out ComponentResourceManager resourceManager)
    {
      resourceManager = new LocalizeResourceManager(type);
    }

  }
}
