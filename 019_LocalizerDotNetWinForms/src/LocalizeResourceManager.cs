/*
 * Extends the component resource manager so that string resources for the Text, Content and
 * ToolTip properties are passed through Localizer.Localize, using the resource name as the key,
 * after normal resource application.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using LocalizerDotNetAPI;

namespace LocalizerDotNetWinForms
{
#pragma warning disable 0618  // "is only for resource generation or tools."

  public class LocalizeResourceManager : ComponentResourceManager
  {
    public LocalizeResourceManager() : base() { }

    public LocalizeResourceManager(Type t) : base(t) { }

    public override void ApplyResources(object value, string objectName, CultureInfo culture)
    {
      base.ApplyResources(value, objectName, culture);

      PropertyInfo[] properties = value.GetType().GetProperties();

      foreach (var p in properties)
      {
        string p_name = p.Name;

        // Properties not named in AllowableProperties keep whatever base.ApplyResources set.
        if (AllowableProperties.List.Contains(p_name) == false) continue;

        // For objectName "button1" and property Text, the key is "button1.Text", which is both
        // looked up and passed to Localize.
        var resourceName = objectName + "." + p_name;

        var o = GetObject(resourceName);

        if (o == null || (o is string) == false) continue;

        var localizedText = Localizer.Localize(resourceName, (string)o);

        PropertyInfo propertyInfo = value.GetType().GetProperty(p_name,
          BindingFlags.Instance | BindingFlags.Public);

        if (null == propertyInfo || !propertyInfo.CanWrite) continue;

        propertyInfo.SetValue(value, localizedText, null);
      }
    }

    /// <summary>
    /// Localizes only names ending in a dot plus an allowed property, such as "label1.ToolTip";
    /// other names get the base string unchanged.
    /// </summary>
    public override string GetString(string name)
    {
      var s = base.GetString(name);

      foreach (string str in AllowableProperties.List)
      {
        if (name.EndsWith("." + str))
          return Localizer.Localize(name, s);
      }

      return s;
    }
  }
}
