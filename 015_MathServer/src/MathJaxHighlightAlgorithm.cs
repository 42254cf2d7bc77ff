using System;
using System.Linq;
using System.Xml;

// This algorithm is a C# port of the algorithm in hlUtil.js. It keeps the logic
// for differences between MathJax output and browser MathML styling in one place
// for the highlight implementation of the Control-Shift-H feature.
namespace MathServer
{
    /// <summary>
    /// An MathJax hightlight algorithm implementation.
    /// </summary>
    static class MathJaxHighlightAlgorithm
    {
        /// <summary>
        /// Adds a hightlightoffset attributes to all child nodes to the supplied document object.
        /// </summary>
        /// <param name="doc">An XmlDocument that will have its child nodes evluated for highlightoffset offset attribute additions.</param>
        public static void AddHighlightOffsetAttributes(XmlDocument doc)
        {
            #region Code Contracts

            if (doc == null) { return; }
            if (!doc.HasChildNodes) { return; }

            #endregion

            var mathElement = doc.LastChild;
            
            #region Code Contracts

            if (mathElement == null) { return; }
            if (mathElement.Name != "math") { return; }

            #endregion

            var offset = 1;
            AddHighlightOffsetAttributes(mathElement, ref offset);
        }

        /// <summary>
        /// Adds a hightlightoffset attribute to the supplied node object.
        /// </summary>
        /// <param name="node">A node to add a highlightoffset attribute to if the node is of type element.</param>
        /// <param name="offset">An offset to use for a new highlightoffset attribute.</param>
        private static void AddHighlightOffsetAttributes(XmlNode node, ref int offset)
        {
            #region Code Contracts

            if (node == null) { return; }

            #endregion

            var noIncrement = false;
            var noIncrementOfFirstOnly = false;

            var nodeType = node.NodeType;
            switch (nodeType)
            {
                case XmlNodeType.Element:
                    ++offset;

                    var attribute = node.OwnerDocument.CreateAttribute("hlOffset");
                    attribute.Value = offset.ToString();
                    node.Attributes.Append(attribute);

                    #region Code Contracts

                    if (!node.HasChildNodes) { return; }

                    #endregion

                    if (node.Name == "mfenced")
                    {
                        // MathJax counts the fences differently.
                        if (node.ChildNodes.Count == 1)
                        {
                            // One child, add one extra count
                            offset += 1;
                        }
                        else
                        {
                            // More than one child, add two extra counts
                            offset += 2;
                        }

                        noIncrement = true;

                        noIncrementOfFirstOnly = (node.Attributes.GetNamedItem("separators") != null);
                    }
                    break;
                case XmlNodeType.Text:
                    var length = GetCompressedLength(node.InnerText);
                    offset += Math.Max((length - 1), 0);
                    return;
                default:
                    #region Code Contracts

                    if (!node.HasChildNodes) { return; }

                    #endregion

                    break;
            }

            for (var i = 0; i < node.ChildNodes.Count; ++i)
            {
                if (noIncrement && noIncrementOfFirstOnly && i > 0)
                {
                    ++offset;
                }

                AddHighlightOffsetAttributes(node.ChildNodes[i], ref offset);
            }
        }

        /// Represents the type of character we are evaluating.
        private enum SearchState
        {
             BeginningWhiteSpace,
             VisibleCharacter,
             RemoveableInnerWhiteSpace
        }

        /// <summary>
        /// Gets the compressed length of the given input string, ignoring leading and trailing 
        /// ASCII white space and counting each run of inner ASCII white space as one character, 
        /// as MathJax does.
        /// </summary>
        /// <param name="input">An input string a user is doing a highlight on using the Control-Shift-H browser feature.</param>
        /// <returns>The compressed length of the supplied string.</returns>
        private static int GetCompressedLength(string input)
        {
            #region Code Contracts

            if (input == null) { return 0; }

            #endregion

            var compressedLength = 0;
            var searchState = SearchState.BeginningWhiteSpace;
            foreach (var c in input)
            {
                switch (searchState)
                {
                    case SearchState.BeginningWhiteSpace:
                        if (IsASCIIWhiteSpace(c)) { continue; }
                        ++compressedLength;
                        searchState = SearchState.VisibleCharacter;
                        break;
                    case SearchState.VisibleCharacter:
                        if (IsASCIIWhiteSpace(c))
                        {
                            searchState = SearchState.RemoveableInnerWhiteSpace;
                        }
                        ++compressedLength;
                        break;
                    case SearchState.RemoveableInnerWhiteSpace:
                        if (!IsASCIIWhiteSpace(c))
                        {
                            ++compressedLength;
                            searchState = SearchState.VisibleCharacter;
                        }
                        break;
                }
            }

            if (searchState == SearchState.RemoveableInnerWhiteSpace)
            {
                --compressedLength;
            }

            return compressedLength;
        }

        /// <summary>
        /// Gets whether the given character is an ASCII space, or ASCII white space.
        /// </summary>
        /// <param name="c">A character that represents a white space of some sort or otherwise.</param>
        /// <returns>true, if the character is an ASCII space, otherwise false.</returns>
        private static bool IsASCIIWhiteSpace(char c)
        {
            // Characters up to and including 32 (the control characters and the space)
            // are treated as white space.
            return Convert.ToUInt16(c) <= 32;
        }
    }
}
