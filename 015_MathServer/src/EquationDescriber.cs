using MathCatDotNetAPI;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace MathServer
{
    /// <summary>
    /// This class provides methods to get Element descriptions using XML NLG information.
    ///</summary>
    internal class EquationDescriber
    {
        public EquationDescriber(XmlDocument languageDoc)
        {
            // Rejecting null here lets the other methods query m_languageDocument without checking
            // it again.
            if (languageDoc == null)
                throw new Exception("XmlDocument parameter to DescriberBase constructor was null.");
            m_languageDocument = languageDoc;
        }

        /// <summary>
        /// The element to get a description of.
        /// </summary>
        public string GetDescription(Element element)
        {
            // Top-level requests use the Focused context. Child elements are described InContext.
            return GetDescription(element, DescriptionContext.Focused);
        }

        #region Private Methods

        private string GetDescription(Element element, DescriptionContext descriptionContext)
        {
            if (element == null) return null;

            // Get Child element descriptions.
            string[] childrensDescriptions = GetChildrensDescriptions(element);
            if (childrensDescriptions == null)
            {
                // This branch runs when there is no child speech, for example with no children.
                // The element's own pre-processed text then becomes the single {0} value.
                string preprocessedContent = GetPreProcessedDescription(element, descriptionContext);
                childrensDescriptions = new string[1];
                if (preprocessedContent != null) childrensDescriptions[0] = preprocessedContent;
            }

            // Get base description for the element.
            string nodeTextWithoutAttributes = GetDescriptionWorker(element, descriptionContext) ?? "{0}";
            // The template's {n} slots are filled from the child array. A slot index past the
            // array's end throws a FormatException. A null entry renders as empty. With the
            // default "{0}" template, the child speech or the element's own text passes through
            // unchanged.
            string nodeText = string.Format(nodeTextWithoutAttributes, childrensDescriptions);
            if (nodeText == null) return null;

            // Get Pre and Post processed content (i.e. content before and after
            // the element is processed).
            if ((nodeText = (GetPostProcessedDescription(element, descriptionContext, nodeText)
                ?? nodeText)) == null) return null;

            // Get Attribute description strings.
            if ((nodeText = (GetAttributesDescription(element, descriptionContext, nodeText) ?? nodeText))
                == null) return null;

            // If it's a table element then get the table 
            // ending descriptions.
            if (element.type == ElementType.Table)
            {
                // Table endings are added last, after post-processing and attribute wrapping, so
                // they surround the complete description.
                TableDescriber describer = new TableDescriber(m_languageDocument);
                nodeText = describer.DescribeTableElement(nodeText, element);
            }

            return nodeText;
        }

        private string[] GetChildrensDescriptions(Element element)
        {
            if (element == null) return null;

            // Get typical children description but return null if not one of these types
            if (ShouldGetChildDescriptionsAsArray(element))
                return GetChildrensDescriptionsAsArray(element);

            string st = GetChildrensDescriptionsSimple(element);
            if (st == null) return null;
            return new[] { st };
        }

        /// <summary>
        /// Indicates whether an element should combine its child speech in the set one after the
        /// other without a space in between. This would only be used for elements without their 
        /// own speech i.e. The content of the big O element would combined to form "BigOopen parenopenxequalszero close 
        /// parenclosesquared" since there's no content for the Big O element itself.
        /// </summary>
        private bool ShouldCombineChildren(Element element)
        {
            if (m_languageDocument == null) return false;
            if (element == null) return false;
            string xpath = xPathElements;
            xpath += element.type;
            // XPath attribute names and values are case-sensitive. Only combineChildren='true'
            // joins children without spaces.
            xpath += "[@combineChildren = 'true']";
            return (m_languageDocument.SelectSingleNode(xpath) != null);
        }

        private string GetChildrensDescriptionsSimple(Element element)
        {
            if (element == null) return null;
            string spacer = ShouldCombineChildren(element) ? "" : " ";
            // Get descriptions for child elements.
            string childSpeech = null;
            foreach (Element childElement in element)
            {
                // childSpeech starts as null. Appending the spacer makes it non-null once any
                // child exists, even if every child description is null. So a null result only
                // means the element has no children. Trim removes the leading spacer.
                childSpeech += spacer;
                childSpeech += GetChildDescription(childElement);
            }
            if (childSpeech == null)
                return null;

            return childSpeech.Trim();
        }

        private string[] GetChildrensDescriptionsAsArray(Element element)
        {
            if (element == null) return null;

            // Put each child element description into a string array.
            string[] childSpeech = new string[element.childCount];
            int index = 0;
            foreach (Element childElement in element)
            {
                // An empty string keeps each {n} slot filled when a child has no description.
                childSpeech[index] = GetChildDescription(childElement) ?? string.Empty;
                index += 1;
            }

            return childSpeech;
        }

        private string GetChildDescription(Element element)
        {
            if (element == null) return null;

            EquationDescriber describer = new EquationDescriber(m_languageDocument);
            if (describer == null) throw new Exception("DescriberFactory.GetDescriber returned null.");
            // Children are described InContext, while the public entry point uses Focused. So the
            // language file can give different speech to an element nested inside another.
            return describer.GetDescription(element, DescriptionContext.InContext);
        }

        /// <summary>
        /// Should the node have it's child descriptions returned as an array. If so then
        /// the node.InnerText should have {n} insertion points where the descriptions should 
        /// be inserted.
        /// </summary>
        private bool ShouldGetChildDescriptionsAsArray(Element element)
        {
            if (element == null) return false;

            string xpath = xPathElements;
            xpath += element.type;
            XmlNode node = m_languageDocument.SelectSingleNode(xpath);
            if (node == null) return false;

            // Only the exact value 'true' turns on parameterized children. Any other value uses
            // the space-joined child speech.
            return (node.SelectSingleNode("@ParameterizeChildren[. = 'true']") != null);
        }

        private string GetDescriptionWorker(Element element, DescriptionContext descriptionContext)
        {
            if (element == null) return null;

            string xpathElementBase = xPathElements;

            // Does the specified element type have a speakText attribute? If so then return it.
            LanguageNodeFinder finder = new LanguageNodeFinder(m_languageDocument, xpathElementBase);
            XmlNode node = finder.GetNode(element, descriptionContext);
            if (node == null) return null;

            XmlNode substitutionsNode = node.SelectSingleNode("Subs");
            if (substitutionsNode != null)
            {
                string preprocessedContent = GetPreProcessedDescription(element, descriptionContext);
                // With no element text, the substitutions are matched against an empty string, so
                // only a Sub matching "" or the Default can apply.
                return GetDescriptionFromSubstitutions(substitutionsNode, preprocessedContent ?? string.Empty);
            }

            // Make sure there's only textual content and no child elements (operation nodes) are being used.
            if (!NodeOnlyContainsText(node)) return null;

            // This text is used as a format template. Literal braces in the language file must be
            // written as {{ and }}.
            return node.InnerText.Trim();
        }

        private string GetDescriptionFromSubstitutions(XmlNode substitutions, string text)
        {
            if (substitutions == null) return null;

            // A Substitutions node contains a collection of Sub nodes which can
            // be matched using Regular Expressions. If a match is found then a
            // Default node can contain a replacement value that defines a value
            // which should be used instead. A Default node must contain a curly
            // brace formatted string {0..n}. See the XML Language file for more
            // details on Regular Expression Substitutions.

            // First attempt to process a Regular Expression Substitution.
            string description = GetDescriptionFromRegularExpressionSubstitutions(substitutions, text);
            if (description != null) return description;

            // A RegExp substitution wasn't made. Now fetch the Default node.
            XmlNode defaultNode = substitutions.SelectSingleNode("Default");
            if (defaultNode == null) return null;

            // Make sure there's only textual content and no child elements (operation nodes) are being used.
            if (!NodeOnlyContainsText(defaultNode)) return null;

            // The Default text is used only when no Sub changed the text.
            return defaultNode.InnerText.Trim();
        }

        /// <summary>
        /// Substitutions contains a set of Sub elements.
        /// Each Sub element can contain a Regular Expression in its
        /// RegExp attribute. If one of the RegExps match on the passed
        /// in text value then a replacement value is fetched from the Sub
        /// element. This value is in it's inner text.
        /// </summary>
        private string GetDescriptionFromRegularExpressionSubstitutions(XmlNode substitutions, string text)
        {
            if (substitutions == null) return null;
            if (text == null) return null;

            // Fetch the Sub elements.
            XmlNodeList subElements = substitutions.SelectNodes("child::Sub");
            if (subElements == null) return null;
            if (subElements.Count < 1) return null;

            foreach (XmlNode subNode in subElements)
            {
                // Make sure there's only textual content and no child elements (operation nodes) are being used.
                if (!NodeOnlyContainsText(subNode)) continue;

                // Does this sub node have a value attribute (to do a direct string match)
                XmlNode subValueAttribute = subNode.SelectSingleNode("@Value");
                if (subValueAttribute != null)
                {
                    // A match is case-insensitive unless CaseSensitive is exactly 'true'.
                    StringComparison caseSensitive = subNode.SelectSingleNode("@CaseSensitive[. = 'true' ]") != null
                        ? StringComparison.Ordinal
                        : StringComparison.OrdinalIgnoreCase;
                    // If a Sub has a Value attribute, only the direct comparison is used. On a
                    // mismatch the loop moves on without trying that Sub's RegExp.
                    if (string.Compare(text, subValueAttribute.InnerText, caseSensitive) != 0)
                        continue;               // not a match
                    return subNode.InnerText.Trim();
                }

                subValueAttribute = subNode.SelectSingleNode("@RegExp");
                if (subValueAttribute == null) continue;

                // Does the text match the Regular Expression?
                string newVal = Regex.Replace(text, subValueAttribute.InnerText, subNode.InnerText.Trim());
                // Regex.Replace returns the input unchanged when nothing matches. So an unchanged
                // result counts as no match, even when a match replaced the text with identical
                // text. The first Sub that changes the text wins, in document order.
                if (newVal == null || newVal == text)
                    continue; // There wasn't a RegExp substitution for this value.

                return newVal;
            }

            return null;
        }

        private string GetPreProcessedDescription(Element element, DescriptionContext descriptionContext)
        {
            if (element == null) return null;
            if (element.text == null) return null;
            // An element with null text has no pre-processed content. The text is trimmed before
            // any processor sees it.
            return GetProcessedDescription("PreProcess", element, descriptionContext, element.text.Trim());
        }

        private string GetPostProcessedDescription(Element element, DescriptionContext descriptionContext, string preprocessedDescription)
        {
            return GetProcessedDescription("PostProcess", element, descriptionContext, preprocessedDescription);
        }

        private string GetProcessedDescription(string attributeName, Element element,
                                               DescriptionContext descriptionContext,
                                               string preprocessedDescription)
        {
            string xpath = xPathElements;

            LanguageNodeFinder finder = new LanguageNodeFinder(m_languageDocument, xpath);
            XmlNode node = finder.GetNode(element, descriptionContext);

            return GetProcessedDescription(attributeName, node, descriptionContext, preprocessedDescription);
        }

        private string GetAttributeProcessedDescription(string attributeName, Element element,
                                                        DescriptionContext descriptionContext,
                                                        string preprocessedDescription)
        {
            string xpath = xPathAttributes;

            LanguageNodeFinder finder = new LanguageNodeFinder(m_languageDocument, xpath);
            XmlNode node = finder.GetNodeByName(attributeName, element, descriptionContext);

            // attributeName only selects the node. The processor names are always read from that
            // node's Process attributes.
            return GetProcessedDescription("Process", node, descriptionContext, preprocessedDescription);
        }

        private string GetProcessedDescription(string attributeName, XmlNode node,
                                               DescriptionContext descriptionContext,
                                               string preprocessedDescription)
        {
            if (preprocessedDescription == null) return null;

            // Without an attribute name there is nothing to process.
            if (attributeName == null) return preprocessedDescription;
            
            // Find all attributes of the given name on the node and its ancestors. They name
            // the Processors whose Sub and Default elements the element's speech should be
            // matched against and transformed by.
            if (node == null) return preprocessedDescription;
            // Attributes come back in document order, outermost ancestor first. Inserting each at
            // index 0 reverses this, so the innermost list is applied first. For example,
            // PreProcess="A" on Elements and PreProcess="B,C" on Elements/Frac give the order
            // "B,C,A".
            XmlNodeList nodes = node.SelectNodes("ancestor-or-self::*/@" + attributeName);
            if (nodes == null) return preprocessedDescription;
            if (nodes.Count < 1) return preprocessedDescription;

            // Construct a list of XmlNodes in order from the innermost node to the outermost
            // node in the xml document hierarchy.
            List<XmlNode> nodesList = new List<XmlNode>();
            foreach (XmlNode attributeValuesElement in nodes)
            {
                // Building the list innermost first lets the loop below join the names in
                // processing order.
                nodesList.Insert(0, attributeValuesElement);
            }

            // Construct a single comma delimited string from all processor attributes found in all
            // ancestor-or-self nodes.
            string nodeNames = "";
            foreach (XmlNode attributeValuesElement in nodesList)
            {
                if (nodeNames.Length > 0) nodeNames += ",";
                nodeNames += attributeValuesElement.InnerText;
            }

            string result = null;
            // Process from inner most to outermost.
            foreach (string nodeName in nodeNames.Split(','))
            {
                // Processors run in sequence, and each one is fed the previous one's output, so
                // their order changes the final speech. A name with no matching Processors node is
                // skipped. The path is absolute, so it searches the whole document, not just below
                // the node.
                string xpathProcessors = xPathBase + "Processors/" + nodeName.Trim();

                XmlNode descriptionProcessor = node.SelectSingleNode(xpathProcessors);
                if (descriptionProcessor == null) continue;

                // Perform regular expression substitutions to change the speech.
                string res = GetDescriptionFromSubstitutions(descriptionProcessor, preprocessedDescription);
                if (res != null)
                {
                    preprocessedDescription = res;
                    result = res;
                }
            }
            if (result == null)
                return preprocessedDescription;
            else
                return result;
        }

        /// <summary>
        /// Returns whether it's a text node with 0 children.
        /// </summary>
        private bool NodeOnlyContainsText(XmlNode node)
        {
            if (node == null) return false;
            // The node must have exactly one child node, and it must be text. An empty element,
            // one with child elements, and one with a comment next to its text are all rejected.
            if (node.ChildNodes.Count != 1) return false;
            if (!(node.ChildNodes[0]?.NodeType == XmlNodeType.Text)) return false;
            return true;
        }

        private string GetAttributeDescription(Element element, string attributeName,
            DescriptionContext descriptionContext)
        {
            if (element == null)
                return null;

            if (attributeName == null)
                return null;

            if (attributeName.Length < 1)
                return null;

            string xpathAttributeBase = xPathAttributes;

            // Iterate through the elements and fetch a node
            // to match the descriptionContext, attribute and 
            // element.
            LanguageNodeFinder finder = new LanguageNodeFinder(m_languageDocument, xpathAttributeBase);
            XmlNode node = finder.GetNodeByName(attributeName, element, descriptionContext);
            if (node == null) return null;

            // Make sure there's only textual content and no child elements (operation nodes) are being used.
            if (!NodeOnlyContainsText(node)) return null;

            // Return the node text content.
            if (node.InnerText == null) return null;
            string innerText = node.InnerText.Trim();
            // Whitespace-only text counts as no description, so the caller leaves the result
            // unformatted.
            if (innerText.Length < 1) return null;

            return innerText;
        }

        /// <summary>
        /// Gets modified element descriptions for Enclose elements
        /// that may have an EncloseNotation attribute.
        /// </summary>
        /// <param name="element">An Enclose element.</param>
        /// <param name="descriptionContext"></param>
        /// <param name="preprocessedDescription">The description to which the notation descriptions
        /// should be applied.</param>
        /// <returns>The element's description.</returns>
        private string GetEncloseNotationDescription(Element element, DescriptionContext descriptionContext,
            string preprocessedDescription)
        {
            if (preprocessedDescription == null) return null;
            if (element == null) return preprocessedDescription;
            if (element.type != ElementType.Enclose) return preprocessedDescription;
            if (element.data.EncloseNotation == null) return preprocessedDescription;

            // Notations are separated by single spaces and applied left to right. Each one wraps
            // the previous result, so "a b" yields template b applied to template a's output.
            string[] parameters = element.data.EncloseNotation.Split(' ');
            string result = preprocessedDescription;
            foreach (string param in parameters)
            {
                string attributeName = "EncloseNotation." + param;
                result = GetAttributeProcessedDescription(attributeName, element, descriptionContext, result) ?? result;
                string attributeDescriptionText = GetAttributeDescription(element, attributeName, descriptionContext);
                if (attributeDescriptionText != null)
                {
                    // The attribute template must hold {0}. Without it, the accumulated
                    // description is replaced by the template text alone.
                    result = string.Format(attributeDescriptionText, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets modified element descriptions for elements that have attributes listed
        /// in the language file's attribute order.
        /// </summary>
        /// <param name="element">The element whose attributes are described.</param>
        /// <param name="descriptionContext"></param>
        /// <param name="preprocessedDescription">The description to which the attribute descriptions
        /// should be applied.</param>
        /// <returns>The element's description.</returns>
        private string GetAttributesDescription(Element element, DescriptionContext descriptionContext,
                                                string preprocessedDescription)
        {
            if (preprocessedDescription == null) return null;
            if (element == null) return preprocessedDescription;

            string xpath = xPathAttributes + "Order/*";

            // Fetch the Order elements to find the order of the attributes for 
            // node merging.
            XmlNodeList attributeOrderElements = m_languageDocument.SelectNodes(xpath);
            if (attributeOrderElements == null) return preprocessedDescription;

            string result = preprocessedDescription;

            // Iterate the attributes in proper order from the xml file.
            foreach (XmlNode attributeNameElement in attributeOrderElements)
            {
                string attributeDescriptionText = null;

                // The delegate is created anew on each pass, so attributeDescriptionText starts
                // null each time. Only the branches that call worker can set it, and it captures
                // result so the processed text carries over.
                AttributeDescriptionWorkerDelegate worker = delegate (string attributeName)
                {
                    result = GetAttributeProcessedDescription(attributeName, element, descriptionContext,
                        result) ?? result;
                    attributeDescriptionText = GetAttributeDescription(element, attributeName,
                        descriptionContext);
                };

                // Attributes are applied in the order of the children of Attributes/Order. Each
                // one wraps the result built so far, so later entries end up outermost. For
                // example, with Order Accented then Crossout, the Crossout template receives the
                // already accented text.
                if (attributeNameElement.Name == "FunctionParameters" && element.data.IsFunctionParameters)
                {
                    worker(attributeNameElement.Name);
                }
                else if (attributeNameElement.Name == "FractionForMixedNumber" && element.data.IsFractionForMixedNumber)
                {
                    worker(attributeNameElement.Name);
                }
                else if (attributeNameElement.Name == "Crossout" && element.data.Crossout == Crossout.Yes)
                {
                    worker(attributeNameElement.Name);
                }
                else if (attributeNameElement.Name == "Accented" && element.data.IsAccented)
                {
                    worker(attributeNameElement.Name);
                }
                else if (attributeNameElement.Name == "AlignUnderOver" && element.data.AlignUnderOver != null)
                {
                    // The value becomes part of the attribute name, so each AlignUnderOver value
                    // looks up its own entry.
                    string attributeName = "AlignUnderOver." + element.data.AlignUnderOver;
                    worker(attributeName);
                }
                else if (attributeNameElement.Name == "EncloseNotation")
                {
                    result = GetEncloseNotationDescription(element, descriptionContext, result) ?? result;
                    // Enclose notations format the result themselves. Skipping the shared
                    // formatting below keeps them from being applied twice.
                    continue;
                }

                if (attributeDescriptionText != null)
                {
                    // The same {0} rule applies here as for enclose notations.
                    result = string.Format(attributeDescriptionText, result);
                }
            }

            return result;
        }
        #endregion

        #region Private Construction

        /// <summary>
        /// All describers created for children share this document.
        /// </summary>
        private readonly XmlDocument m_languageDocument;

        private delegate void AttributeDescriptionWorkerDelegate(string attributeName);

        private static readonly string xPathBase = "/Language/";
        private static readonly string xPathElements = xPathBase + "Elements/";
        private static readonly string xPathAttributes = xPathBase + "Attributes/";

        #endregion
    }
}
