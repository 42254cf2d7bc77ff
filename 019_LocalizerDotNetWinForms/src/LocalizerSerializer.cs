/*
 * Defers deserialization to the serializer the manager supplies for plain Component.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;

namespace LocalizerDotNetWinForms
{
  // Class used to serialize LocalizerComponents as well as their components
  public class LocalizerSerializer : CodeDomSerializer
  {
    public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
    {
      CodeDomSerializer baseSerializer;

      // Asks the manager for the Component serializer and hands it the CodeDom object unchanged.
      baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));

      return baseSerializer.Deserialize(manager, codeDomObject);
  }
}
}
