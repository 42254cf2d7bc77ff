namespace ImageRecognition
{
    /// <summary>Localizes the texts of the XSLT stylesheets through the product's gettext catalogue (LocalizerDotNetAPI).</summary>
    internal class PoLocalizer : ILocalizer
    {
        public string Localize(string context, string text)
        {
            return LocalizerDotNetAPI.Localizer.Localize(context, text);
        }
    }
}
