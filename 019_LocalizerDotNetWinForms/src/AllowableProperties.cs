/*
 * Holds the fixed set of property names that the resource manager localizes.
 */
namespace LocalizerDotNetWinForms
{
  internal static class AllowableProperties
  {
    public static string[] List { get { return allowableProperties; } }

    private static string[] allowableProperties = new string[] {
      "Text", "Content", "ToolTip"
    };
  }
}
