/*
 * Turns service response XML into the HTML results page, or builds a short error page. Init runs
 * once from the constructor. A localization stylesheet from resources rewrites the chosen results
 * stylesheet into a translated copy, which is compiled into m_transform, and the logo bitmap is
 * encoded once as base64 PNG. BuildFromAPIResponse passes the response through m_transform with
 * parameters from the controller and caller; XslExtensions gives the stylesheets helper functions,
 * and LanguageResolver translates further .xslt files in the same way. m_languageTranslation must
 * be loaded before m_transform, because the resolver uses it during that load.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Resolvers;
using System.Xml.Xsl;
using System.Drawing.Imaging;
using System.Net;

namespace ImageRecognition
{
    public class ResultsBuilder
    {
        /// <summary>
        /// Marker at the start of the additional info; it switches the label to the important
        /// notice and is stripped before display.
        /// </summary>
        private readonly string m_additionalInfoImportantPrefix = "#IMPORTANT";
        private XsltSettings m_xsltSettings;
        private LanguageResolver m_xmlResolver;
        private XslCompiledTransform m_languageTranslation;
        private XslCompiledTransform m_transform;
        private string m_msftLogo = string.Empty;

        internal IController Controller { get; }
        internal ILocalizer Localizer { get; }

        public ResultsBuilder(IController controller, ILocalizer localizer, bool legacy = false)
        {
            this.Controller = controller;
            this.Localizer = localizer;
            Init(legacy);
        }

        private void Init(bool legacy)
        {
            // Disables the XSLT document() function and embedded script blocks for the compiled
            // results stylesheet.
            m_xsltSettings = new XsltSettings(false, false);
            m_xmlResolver = new LanguageResolver(this);

            m_languageTranslation = new XslCompiledTransform();
            using (StringReader readerTranslate = new StringReader(Properties.Resources.LocalizeXSLTFiles ?? string.Empty))
            using (XmlReader xslReader = XmlReader.Create(readerTranslate))
            {
                m_languageTranslation.Load(xslReader);
            }

            // The legacy flag picks which of the two results stylesheets embedded as resources
            // gets translated.
            var resultsXsl = legacy ? Properties.Resources.DescribeImage : Properties.Resources.DescribeImageAI;

            StringBuilder sb = new StringBuilder();
            using (StringReader readerTranslatedText = new StringReader(resultsXsl))
            using (XmlReader xslReader = XmlReader.Create(readerTranslatedText))
            using (XmlWriter xmlWriter = XmlWriter.Create(sb))
            {
                // Here the stylesheet itself is the input document: the translation pass rewrites
                // its text through the localizer and writes a new stylesheet into sb.
                m_languageTranslation.Transform(xslReader, new XslArguments(debug: false, Localizer), xmlWriter);
            }

            m_transform = new XslCompiledTransform();
            using (StringReader stringReader = new StringReader(sb.ToString()))
            using (XmlReader xslReader = XmlReader.Create(stringReader))
            {
                // The resolver supplies any stylesheets that the translated one includes or
                // imports, and translates them the same way.
                m_transform.Load(xslReader, m_xsltSettings, m_xmlResolver);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                Properties.Resources.MSFT_logo_rgb_C_Gray.Save(stream, ImageFormat.Png);
                m_msftLogo = Convert.ToBase64String(stream.ToArray());
            }
        }

        public string BuildFromAPIResponse(string base64Image, string xml, bool multiService, string scriptName, string conversationId, string additionalInfo = "")
        {
            string additionalInfoLabel = LocalizedStrings.AdditionalInfoDefaultLabel;
            // Example: "#IMPORTANTBattery low" becomes "Battery low" with the important label; any
            // other text keeps the default label.
            if (additionalInfo.StartsWith(m_additionalInfoImportantPrefix))
            {
                additionalInfo = additionalInfo.Substring(m_additionalInfoImportantPrefix.Length);
                additionalInfoLabel = LocalizedStrings.AdditionalInfoImportantLabel;
            }

            using (StringReader stringReader = new StringReader(xml))
            using (XmlReader xslReader = XmlReader.Create(stringReader))
            {
                StringBuilder xmlString = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(xmlString))
                {
                    XslArguments args = new XslArguments(Controller.DebugMode, Localizer);
                    // The multiservice parameter is added only when it is true, so otherwise the
                    // stylesheet sees it as absent.
                    if (multiService)
                    {
                        args.AddParam("multiservice", "", 1);
                    }
                    args.AddParam("ourimage", "", base64Image);
                    args.AddParam("script", "", scriptName);
                    args.AddParam("language", "", Controller.ISOLanguage);
                    args.AddParam("msftlogo", "", m_msftLogo);
                    args.AddParam("enablechat", "", Controller.EnableChat);
                    args.AddParam("geminichat", "", Controller.GeminiChat);
                    args.AddParam("conversation", "", conversationId);
                    args.AddParam("additionalinfolabel", "", additionalInfoLabel);
                    args.AddParam("additionalinfo", "", additionalInfo);
                    m_transform.Transform(xslReader, args, writer);
                }
                return xmlString.ToString();
            }
        }

        public string BuildFromAPIError(HttpStatusCode statusCode, string reasonPhrase)
        {
            string msg;
            // HTTP 410 Gone shows the upgrade message; any other status shows the server error
            // with its reason phrase and status name.
            if (statusCode == HttpStatusCode.Gone)
            {
                msg = LocalizedStrings.UpgradeRequired;
            }
            else
            {
                // Example: reason "Bad Gateway" with HttpStatusCode.BadGateway gives the server
                // error text, two line breaks, then "Bad Gateway (BadGateway) ".
                msg = string.Format(LocalizedStrings.ServerError + "<br/><br/>{0} ({1}) ", reasonPhrase, statusCode);
            }
            // A minimal page built by hand, with the controller's language in the lang attribute
            // and the message in one paragraph.
            return string.Format("<?xml version=\"1.0\" encoding=\"utf-16\"?>" +
            "<!DOCTYPE html>\r\n<html lang=\"{0}\">\r\n  <head>\r\n    <meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" " +
            "/>\r\n    <link rel=\"stylesheet\" type=\"text/css\" href=\"https://jawslocal/PictureSmart.css\" " +
            "/>\r\n  </head>\r\n  <body id=\"block-body\">\r\n    <p>{1}</p>\r\n  </body>\r\n</html>", 
            Controller.ISOLanguage, msg);
        }

        [Obfuscation(Exclude = true)]
        public class XslExtensions
        {
            private readonly ILocalizer m_localizer;

            public XslExtensions(ILocalizer localizer)
            {
                m_localizer = localizer;
            }

            [Obfuscation(Exclude = true)]
            public string ToLowerString(string input)
            {
                // Uses the current culture's casing rules.
                return input.ToLower();
            }

            [Obfuscation(Exclude = true)]
            public string LocalizeString(string input, bool replaceSpaces)
            {
                // When replaceSpaces is set, spaces are replaced by the literal text &#160; before
                // the lookup, and the localizer is queried with "xslt" as its first argument and
                // the altered string.
                var inputToLocalize = replaceSpaces ? input.Replace(" ", "&#160;") : input;
                return m_localizer.Localize("xslt", inputToLocalize);
            }

            [Obfuscation(Exclude = true)]
            public string CleanupString(string input)
            {
                StringBuilder sb = new StringBuilder(input);
                // & is escaped first so the entities added by the later replacements are not
                // escaped again; for example "a<b\nc" becomes "a&lt;b<br/>c".
                sb.Replace("&", "&amp;");
                sb.Replace("<", "&lt;");
                sb.Replace(">", "&gt;");
                sb.Replace("\n", "<br/>");
                return sb.ToString();
            }

            [Obfuscation(Exclude = true)]
            public string ConvertMarkdown(string markdown)
            {
                return MarkdownHelper.ToHtml(markdown);
            }
        }

        private class XslArguments: XsltArgumentList
        {
            /// <summary>
            /// Every argument list carries the extension object, so both the translation pass and
            /// the results transform can call the helpers; debug is passed as 1 only when
            /// requested.
            /// </summary>
            public XslArguments(bool debug, ILocalizer localizer)
            {
                AddExtensionObject("urn:ext-describe", new XslExtensions(localizer));
                if (debug)
                {
                    AddParam("debug", "", 1);
                }
            }
        }

        private class LanguageResolver : XmlPreloadedResolver
        {
            private readonly ResultsBuilder m_resultsBuilder;

            public LanguageResolver(ResultsBuilder resultsBuilder)
            {
                m_resultsBuilder = resultsBuilder;
            }

            /// <summary>
            /// The preloaded lookup is tried first; once a file has been loaded, Add stores it
            /// there, so later requests for the same URI skip the disk read and the translation.
            /// </summary>
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                try
                {
                    return base.GetEntity(absoluteUri, role, ofObjectToReturn);
                }
                catch
                {
                    string data = File.ReadAllText(absoluteUri.LocalPath);
                    // Files ending in .xslt, compared case-insensitively, go through the
                    // localization stylesheet before caching; other files are stored as read.
                    if (Path.GetExtension(absoluteUri.LocalPath).ToLower() == ".xslt")
                    {
                        using (StringReader stringReader = new StringReader(data))
                        using (XmlReader xslReader = XmlReader.Create(stringReader))
                        {
                            StringBuilder sb = new StringBuilder();
                            using (XmlWriter xmlWriter = XmlWriter.Create(sb))
                            {
                                m_resultsBuilder.m_languageTranslation.Transform(xslReader, new XslArguments(false, m_resultsBuilder.Localizer), xmlWriter);
                            }
                            data = sb.ToString();
                        }
                    }
                    Add(absoluteUri, data);
                    // Encoding.Unicode produces UTF-16 little-endian bytes without a byte order
                    // mark.
                    return new MemoryStream(Encoding.Unicode.GetBytes(data));
                }
            }
        }
    }
}
