using System.Xml;

namespace MathServer
{
    /// <summary>
    /// Finds the node of the language file that words an element or an attribute of it. A node may hold
    /// a child per element type (attributes only), a child per description context (Focused, InContext)
    /// that words it differently there, and in that a child per element simplicity (Complex, ...).
    /// </summary>
    internal class LanguageNodeFinder
    {
        private readonly XmlDocument m_languageDocument;
        private readonly string m_xpathBase;

        public LanguageNodeFinder(XmlDocument languageDoc, string xpathBase)
        {
            m_languageDocument = languageDoc;
            m_xpathBase = xpathBase;
        }

        public XmlNode GetNode(Element element, DescriptionContext descriptionContext)
        {
            if (element == null) return null;
            return ForContext(m_languageDocument.SelectSingleNode(m_xpathBase + element.type), element, descriptionContext);
        }

        public XmlNode GetNodeByName(string attributeName, Element element, DescriptionContext descriptionContext)
        {
            if (element == null) return null;
            XmlNode node = m_languageDocument.SelectSingleNode(m_xpathBase + attributeName);
            if (node == null) return null;
            node = node.SelectSingleNode(element.type.ToString()) ?? node;
            return ForContext(node, element, descriptionContext);
        }

        private static XmlNode ForContext(XmlNode node, Element element, DescriptionContext descriptionContext)
        {
            if (node == null) return null;
            node = node.SelectSingleNode(descriptionContext.ToString()) ?? node;
            return node.SelectSingleNode(element.data.ElementSimplicity.ToString()) ?? node;
        }
    }
}
