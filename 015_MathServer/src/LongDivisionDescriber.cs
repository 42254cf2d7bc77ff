/*
 * Builds a spoken summary of a long division. It walks up from the given element to the enclosing
 * LongDivision node and reads the dividend, divisor and answer from that node's children. Each
 * part is turned into text by EquationDescriber, and the three texts fill a format string taken
 * from the language XML.
 */
using System;
using System.Xml;

namespace MathServer
{
    internal class LongDivisionDescriber
    {
        private readonly XmlDocument m_languageDocument;

        public LongDivisionDescriber(XmlDocument languageDoc)
        {
            if (languageDoc == null)
                throw new Exception("XmlDocument parameter to LongDivisionDescriber constructor was null.");
            m_languageDocument = languageDoc;
        }

        public string GetSummary(Element element)
        {
            if (element == null)
                return null;

            Element longDivision = GetLongDivisionElement(element);

            if (longDivision == null)
                throw new Exception("Expected the math node to have a child of type LongDivision.");

            if (longDivision.childCount < 3)
                throw new Exception("Expected the LongDivision element to have at least two children.");

            // Children are read by position: child 2 holds the dividend, child 0 the divisor,
            // child 1 the answer, each taken from its first child.
            Element dividend = longDivision[2][0];
            Element divisior = longDivision[0][0];
            Element answer = longDivision[1][0];

            string dividendText = GetTextContent(dividend);
            string divisiorText = GetTextContent(divisior);
            string answerText = GetTextContent(answer);

            // A null or empty answer selects "/Language/LongDivision/Summary", otherwise
            // "SummaryWithAnswer"; the template gets {0} dividend, {1} divisor, {2} answer.
            string summaryXPath = xPathBase + ((answerText?.Length > 0) ? "SummaryWithAnswer" : "Summary");
            XmlNode summaryNode = m_languageDocument.SelectSingleNode(summaryXPath);
            // A missing template gives null instead of throwing.
            if (summaryNode == null)
                return null;

            return string.Format(summaryNode.InnerText.Trim(), dividendText, divisiorText, answerText);
        }

        private static readonly string xPathBase = "/Language/LongDivision/";

        private Element GetLongDivisionElement(Element element)
        {
            if (element == null) return null;
            if (element.type == ElementType.LongDivision) return element;

            // Recurses through parents and returns null once the root is passed without a match.
            return GetLongDivisionElement(element.parent);
        }

        private string GetTextContent(Element element)
        {
            if (element == null) return null;

            EquationDescriber describer = new EquationDescriber(m_languageDocument);
            return describer.GetDescription(element);
        }
    }
}
