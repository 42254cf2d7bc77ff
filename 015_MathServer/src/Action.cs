/*
 * Builds a tree of Element objects from MathML nodes. Each public handler receives a node and, by
 * reference, the list of elements already built for that node's children, then rewrites that list,
 * usually into one element of the node's type. CondenseToParent is the common path: it either
 * retypes a lone child in place or wraps every child under a new element through Condense, then
 * copies the node's hlOffset attribute. Token handlers flatten child text into one childless
 * element, and stack and long-division handlers attach stack data before StackOrganizer runs.
 * Attributes such as mathvariant, align and the table spans are read from the node or, failing
 * that, an mstyle ancestor.
 */
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

namespace MathServer
{

    /// <summary>
    /// Has no fields, so handlers keep no state between calls; all changes land in the element
    /// list, in the elements' data and, for Identifier, in the XML node itself.
    /// </summary>
    internal class Action
    {
        /// <summary>
        /// Adds every element in the list, in order, as children of one new Element, which becomes
        /// the list's only entry, so an empty list becomes one childless element. A null list is
        /// left null, which is why callers create a fresh element when it comes back null. The new
        /// element's type is not set here, so callers set it.
        /// </summary>
        private void Condense(ref List<Element> elements)
        {
            if (elements == null)
            {
                return;
            }

            Element e = new Element();
            foreach (Element child in elements)
            {
                e.AddChild(child);
            }
            elements.Clear();
            elements.Add(e);
        }

        /// <summary>
        /// Only Identifier, Number, Operator and StackEmptyColumn count as tokens here; Text,
        /// StringLiteral and PrefixOperator do not, which affects both lone-child retyping and how
        /// GetNextHighlightOffset measures a leaf.
        /// </summary>
        private static bool IsTokenElement(Element element)
        {
            if (element == null) 
            {
                return false;
            }
            switch (element.type)
            {
            case ElementType.Identifier:
            case ElementType.Number:
            case ElementType.Operator:
            case ElementType.StackEmptyColumn:
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// Returns true when a parent should reuse its single child instead of wrapping it: for a
        /// lone token unless the parent is Math or TableCell, and for a lone Row unless the parent
        /// is Math and the row is empty. A null list or any count other than one means wrap. For
        /// example, a Numerator over one Row reuses that row, while Math over an empty Row wraps
        /// it.
        /// </summary>
        private bool ShouldTransformChildInsteadOfCondensingToParent(ref List<Element> elements, ElementType type)
        {
            if (elements == null)
            {
                return false;
            }
            if (elements.Count != 1)
            {
                return false;
            }
            if (IsTokenElement(elements[0]) && type != ElementType.Math &&
                type != ElementType.TableCell)
            {
                // Move the highlighting information from the child token to the token parent.
                return true;
            }
            if (elements[0].type == ElementType.Row &&
                (elements[0].childCount > 0 || type != ElementType.Math))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On the reuse path the child takes the new type and has both offsets zeroed before the
        /// node's hlOffset is read, so without that attribute it ends at offset 0; the text
        /// argument is not applied, so the child keeps its own text. Otherwise the children are
        /// wrapped and the wrapper gets the offset, type and text. A null list yields one new
        /// childless element, so on return the list holds exactly one element.
        /// </summary>
        private void CondenseToParent(ref List<Element> elements,
            System.Xml.XmlNode node, ElementType type, string text)
        {
            if (ShouldTransformChildInsteadOfCondensingToParent(ref elements, type))
            {
                // Move the highlighting information from the child token to the token parent.
                elements[0].type = type;
                elements[0].data.HighlightOffset = 0;
                elements[0].data.OptionalEndingHighlightOffset = 0;
                SetHighlightOffset(elements[0], node);
                return;
            }
            Condense(ref elements);
            if (elements == null)
            {
                elements = new List<Element>();
                elements.Add(new Element());
            }
            SetHighlightOffset(elements[0], node);
            elements[0].type = type;
            elements[0].text = text;
        }

        /// <summary>
        /// Returns the trimmed value of the attribute on the node or, when the node lacks it, on an
        /// mstyle ancestor; returns null when neither has it or when the node or name is null or
        /// empty. Because values are trimmed, " true " matches "true" in callers.
        /// </summary>
        private string GetInheritableAttributeValue(XmlNode node, string attributeName)
        {
            if (node == null)
            {
                return null;
            }
            if (attributeName == null)
            {
                return null;
            }
            if (attributeName.Length < 1)
            {
                return null;
            }
            XmlNode returnNode = node.SelectSingleNode("@" + attributeName);
            if (returnNode != null)
            {
                return returnNode.InnerText.Trim();
            }
            // if we didn't find the node above, check higher up in the tree for the property value
            // Note: currently mstyle is the only surrounding math element that has properties that are
            // inherited by descendent math elements.
            returnNode = node.SelectSingleNode("ancestor::mstyle/@" + attributeName);
            if (returnNode == null)
            {
                return null;
            }
            return returnNode.InnerText.Trim();
        }

        /// <summary>
        /// Leaves the element's offset unchanged when the node or its hlOffset attribute is absent.
        /// A null element throws, and a value that is not an integer makes Convert.ToInt32 throw.
        /// </summary>
        private static void SetHighlightOffset(Element e, System.Xml.XmlNode node)
        {
            if (e == null)
            {
                throw new System.Exception("null element passed to SetHighlightOffset");
            }
            if (node == null)
            {
                return;
            }

            System.Xml.XmlNode hlOffsetNode = node.SelectSingleNode("@hlOffset");
            if (hlOffsetNode == null)
            {
                return;
            }
            e.data.HighlightOffset = System.Convert.ToInt32(hlOffsetNode.InnerText);
        }

        /// <summary>
        /// Follows the last child down to a leaf and returns the offset just past it. A token leaf
        /// with multi-character text advances by its length and every other leaf advances by one: a
        /// last leaf "123" at offset 10 gives 13, and "x" at 4 gives 5. A null element gives 0.
        /// </summary>
        private static int GetNextHighlightOffset(Element e)
        {
            if (e == null)
            {
                return 0;
            }
            if (e.childCount > 0)
            {
                return GetNextHighlightOffset(e[e.childCount - 1]);
            }
            else
            {
                if (IsTokenElement(e))
                {
                    if (e.text?.Length > 1)
                    {
                        return e.data.HighlightOffset + e.text.Length;
                    }
                }
                return e.data.HighlightOffset + 1;
            }
        }

        /// <summary>
        /// A lone non-empty Row is reused as the Math element, while a lone token or an empty Row
        /// is wrapped.
        /// </summary>
        public void Math(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Math, null);
        }
    
        /// <summary>
        /// A null list stays null and a single child passes through untouched, so no extra level is
        /// added; an empty list becomes one childless Row.
        /// </summary>
        public void Row(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                return;
            }
            if (elements.Count == 1)
            {
                //this row is simplifying to its child.
                return;
            }
            CondenseToParent(ref elements, node, ElementType.Row, null);
        }

        /// <summary>
        /// Produces one childless element. With children, their texts are joined by single spaces,
        /// skipping children without text, so "1" and "2" give "1 2"; without children, the node's
        /// trimmed inner text is used, or "" when it is blank. The list is nulled so
        /// CondenseToParent creates a fresh element instead of retyping a lone child that would
        /// keep its own text.
        /// </summary>
        private void Token(System.Xml.XmlNode node, ref List<Element> elements, ElementType type)
        {
            string text = null;
            if (elements != null && elements.Count > 0)
            {
                text = "";
                foreach (Element e in elements)
                {
                    if (e.text != null)
                    {
                        if (text.Length > 0)
                        {
                            text += " ";
                        }
                        text += e.text;
                    }
                }
                elements = null; // we don't want any children to this node, else we will have extra text
            }
            else
            {
                text = IsValidTextNode(node) ? node.InnerText.Trim() : "";
            }
            CondenseToParent(ref elements, node, type, text);

            // Read after the element exists, so an italic added by Identifier, or a value
            // inherited from mstyle, lands on the token's data.
            string value = GetInheritableAttributeValue(node, "mathvariant");
            if (value != null)
            {
                elements[0].data.MathVariant = value;
            }
        }

        public void Number(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Token(node, ref elements, ElementType.Number);
        }
        /// <summary>
        /// Operators are always marked Complex; the count check guards the single element that
        /// Token leaves.
        /// </summary>
        public void Operator(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Token(node, ref elements, ElementType.Operator);
            if (elements == null || elements.Count != 1)
            {
                throw new System.Exception("Expected element list to have 1 element.");
            }
            elements[0].data.ElementSimplicity = ElementSimplicity.Complex;
        }
        public void Identifier(System.Xml.XmlNode node, ref List<Element> elements)
        {

            // if the value of the node is one character and if the mathvariant value is missing
            // when mathvariant is not defined for a single character <mi> it is considered as an identifier
            //And if the parent has <mstyle> tag, we choose no adjustment
            if (IsValidTextNode(node) && node.InnerText.Trim().Length == 1
                && GetInheritableAttributeValue(node, "mathvariant") == null)
            {
                // The attribute goes into the input XML document itself, so the mathvariant lookup
                // inside Token finds "italic".
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute("mathvariant");
                attribute.Value = "italic";
                node.Attributes.Append(attribute);
            }
            Token(node, ref elements, ElementType.Identifier);
        }
        public void PrefixOperator(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Token(node, ref elements, ElementType.PrefixOperator);
        }
        public void Text(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Token(node, ref elements, ElementType.Text);
        }
        public void StringLiteral(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Token(node, ref elements, ElementType.StringLiteral);
        }
        /// <summary>
        /// The trimmed alt text becomes the element text; without a non-blank alt attribute the
        /// list is returned as it came.
        /// </summary>
        public void Glyph(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (node == null)
            {
                return;
            }
            XmlNode altNode = node.SelectSingleNode("@alt");
            if (!IsValidTextNode(altNode))
            {
                return; // For now we can't read these types of glyphs because we need MathJax to find the characters for us.
            }
            CondenseToParent(ref elements, node, ElementType.Glyph, altNode.InnerText.Trim());
        }

        /// <summary>
        /// Keeps the decimalpoint value only when it is exactly one character after trimming: ","
        /// is kept, while ".." or a missing attribute gives ".".
        /// </summary>
        private void SetStackDecimalPoint(Element stack, XmlNode node)
        {
            string value = GetInheritableAttributeValue(node, "decimalpoint");
            string decimalPointCharacter = (value != null && value.Trim().Length == 1) ?
                value.Trim() : ".";
            stack.data.DecimalPointCharacter = decimalPointCharacter;
        }

        /// <summary>
        /// The decimal point is stored before StackOrganizer.Organize runs on the stack element,
        /// which CondenseToParent guarantees exists.
        /// </summary>
        public void Stack(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Stack, null);
            SetStackDecimalPoint(elements[0], node);
            StackOrganizer.Organize(node, elements[0]);
        }

        /// <summary>
        /// Always wraps with Condense, even around a single child, and reads no hlOffset; a null
        /// list still yields one empty StackRow.
        /// </summary>
        public void StackRow(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Condense(ref elements);
            if (elements == null)
            {
                elements = new List<Element>();
                elements.Add(new Element());
            }
            elements[0].type = ElementType.StackRow;
            SetStackPositionFromAttribute(node, elements[0]);
        }

        /// <summary>
        /// Replaces the list with one Number element per character, so "12.5" becomes "1", "2", "."
        /// and "5", and the list then holds several entries. The wrapper, its children and its
        /// offset are dropped. When CondenseToParent reused a lone child, that child's text is
        /// split rather than the node's; null or empty text leaves the one condensed element in
        /// place.
        /// </summary>
        public void StackNumber(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Number, node.InnerText.Trim());
            if (elements.Count != 1)
            {
                return;
            }
            // we now need to split the one stack into stacks for each digit
            Element number = elements[0];
            if (number.text == null)
            {
                return;  // This stacknumber is a matrix element (ERROR)
            }
            if (number.text.Length < 1)
            {
                return;  // There's nothing here...
            }
            elements.Clear();
            string text = number.text;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                Element e = new Element
                {
                    text = "" + c,
                    type = ElementType.Number
                };
                elements.Add(e);
            }
        }

        /// <summary>
        /// A null node or element, or a blank attribute, changes nothing; signed integers such as
        /// "-2" parse, and non-integers make Convert.ToInt32 throw.
        /// </summary>
        private void SetStackPositionFromAttribute(XmlNode node, Element element)
        {
            if (node == null)
            {
                return;
            }
            if (element == null)
            {
                return;
            }
            XmlNode positionNode = node.SelectSingleNode("@position");
            if (!IsValidTextNode(positionNode))
            {
                return;
            }
            int position = System.Convert.ToInt32(positionNode.InnerText);
            element.data.StackRowAdjustPosition = position;
        }

        /// <summary>
        /// Same pattern as SetStackPositionFromAttribute, applied to the shift attribute and
        /// StackRowShift.
        /// </summary>
        private void SetStackShiftFromAttribute(XmlNode node, Element element)
        {
            if (node == null)
            {
                return;
            }
            if (element == null)
            {
                return;
            }
            XmlNode shiftNode = node.SelectSingleNode("@shift");
            if (!IsValidTextNode(shiftNode))
            {
                return;
            }
            int shift = System.Convert.ToInt32(shiftNode.InnerText);
            element.data.StackRowShift = shift;
        }

        /// <summary>
        /// A group reads both position and shift, whereas StackRow reads only position.
        /// </summary>
        public void StackGroup(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.StackGroup, null);
            SetStackPositionFromAttribute(node, elements[0]);
            SetStackShiftFromAttribute(node, elements[0]);
        }

        public void StackLine(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.StackLine, null);
        }

        /// <summary>
        /// Always wraps with Condense and tags the result as a Carries row. With a non-blank
        /// crossout attribute, each carry whose crossout is still NotSet becomes Yes, so carries
        /// that StackCarry gave their own value keep it.
        /// </summary>
        public void StackCarries(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Condense(ref elements);
            if (elements == null)
            {
                elements = new List<Element>();
                elements.Add(new Element());
            }
            elements[0].type = ElementType.StackCarries;
            elements[0].data.ElementaryMathRowType = ElementaryMathRowType.Carries;
            SetStackPositionFromAttribute(node, elements[0]);
            if (node == null)
            {
                return;
            }
            XmlNode crossOutNode = node.SelectSingleNode("@crossout");
            if (!IsValidTextNode(crossOutNode))
            {
                return;
            }
            foreach (Element e in elements[0])
            {
                if (e.data.Crossout == Crossout.NotSet)
                {
                    e.data.Crossout = Crossout.Yes;
                }
            }
        }

        /// <summary>
        /// A non-blank crossout sets No only when its text is exactly "none" and Yes otherwise;
        /// without the attribute the value is left as it was.
        /// </summary>
        public void StackCarry(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.StackCarry, null);
            if (node == null)
            {
                return;
            }
            XmlNode crossOutNode = node.SelectSingleNode("@crossout");
            if (!IsValidTextNode(crossOutNode))
            {
                return;
            }
            elements[0].data.Crossout = (crossOutNode.InnerText != "none" ? Crossout.Yes : Crossout.No);
        }
    
        /// <summary>
        /// Counts as a token type, so a lone token child is retyped to StackEmptyColumn rather than
        /// wrapped.
        /// </summary>
        public void StackEmptyColumn(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.StackEmptyColumn, null);
        }

        /// <summary>
        /// Throws unless there are exactly three children. Divisor, Dividend and Quotient do not
        /// call StackOrganizer, so each child is organized here with the extra argument true before
        /// the three are wrapped; with three children CondenseToParent never reuses one.
        /// </summary>
        public void LongDivision(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                throw new System.Exception("Expected elements to not be null.");
            }
            if (elements.Count != 3)
            {
                throw new System.Exception("Expected there to be 3 children of mlongdiv.");
            }
            foreach (Element stack in elements)
            {
                StackOrganizer.Organize(node, stack, true);
            }
            CondenseToParent(ref elements, node, ElementType.LongDivision, null);
        }

        /// <summary>
        /// Always wraps with Condense into a Stack tagged as the divisor row, with its decimal
        /// point set; a null list throws.
        /// </summary>
        public void Divisor(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                throw new System.Exception("Expected elements to not be null.");
            }
            Condense(ref elements);
            if (elements == null)
            {
                throw new System.Exception("Expected elements not to be null.");
            }
            elements[0].type = ElementType.Stack;
            SetStackDecimalPoint(elements[0], node);
            elements[0].data.ElementaryMathRowType = ElementaryMathRowType.Divisor;
        }

        /// <summary>
        /// Same steps as Divisor, tagging the dividend row.
        /// </summary>
        public void Dividend(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                throw new System.Exception("Expected elements to not be null.");
            }
            Condense(ref elements);
            if (elements == null)
            {
                throw new System.Exception("Expected elements not to be null.");
            }
            elements[0].type = ElementType.Stack;
            SetStackDecimalPoint(elements[0], node);
            elements[0].data.ElementaryMathRowType = ElementaryMathRowType.Dividend;
        }

        /// <summary>
        /// Same steps as Divisor, tagging the quotient row.
        /// </summary>
        public void Quotient(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                throw new System.Exception("Expected elements to not be null.");
            }
            Condense(ref elements);
            if (elements == null)
            {
                throw new System.Exception("Expected elements not to be null.");
            }
            elements[0].type = ElementType.Stack;
            SetStackDecimalPoint(elements[0], node);
            elements[0].data.ElementaryMathRowType = ElementaryMathRowType.Quotient;
        }

        /// <summary>
        /// The list must arrive null. A StackEmptyColumn element is wrapped into a StackRow and
        /// then into a Stack, each step reading attributes from the same node, which gives Stack
        /// over StackRow over StackEmptyColumn. Stack also runs StackOrganizer.Organize before the
        /// quotient row type is set.
        /// </summary>
        public void EmptyQuotient(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements != null)
            {
                throw new System.Exception("Expected elements to be null.");
            }
            CondenseToParent(ref elements, node, ElementType.StackEmptyColumn, null);
            StackRow(node, ref elements);
            Stack(node, ref elements);
            elements[0].data.ElementaryMathRowType = ElementaryMathRowType.Quotient;
        }
        
        /// <summary>
        /// Default simplicity becomes SimpleBecomingComplex. AddChild marks a parent Complex when
        /// any child is not Default, so a fraction inside a fraction leaves the outer one Complex.
        /// </summary>
        public void Fraction(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Fraction, null);
            if (elements == null || elements.Count != 1)
            {
                throw new System.Exception("Expected element list to have 1 element.");
            }
            if (elements[0].data.ElementSimplicity == ElementSimplicity.Default)
            {
                elements[0].data.ElementSimplicity = ElementSimplicity.SimpleBecomingComplex;
            }
        }
        public void Numerator(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Numerator, null);
        }
        public void Denominator(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Denominator, null);
        }
        /// <summary>
        /// Keeps the span the children cover: it starts at the first child's offset and ends one
        /// before the offset after the last leaf. With x at 3, + at 4 and 12 at 5, the end is 7 - 1
        /// = 6. Both values are captured before Row, because a wrapping Row may take the node's
        /// hlOffset, and they are written back afterwards.
        /// </summary>
        public void ImpliedRow(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                return;
            }
            if (elements.Count < 1)
            {
                return;
            }
            int hlOffset = elements[0].data.HighlightOffset;
            int endHlOffset = GetNextHighlightOffset(elements[elements.Count - 1]) - 1;
            Row(node, ref elements);
            elements[0].data.HighlightOffset = hlOffset;
            elements[0].data.OptionalEndingHighlightOffset = endHlOffset;
        }
        public void Superscript(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Superscript, null);
        }
        public void Subscript(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Subscript, null);
        }
        public void SubscriptSuperScript(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.SubscriptSuperscript, null);
        }
    
        public void SubscriptSuperScript_Subscript(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.SubscriptSuperscript_Subscript, null);
        }

        public void SubscriptSuperScript_Superscript(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.SubscriptSuperscript_Superscript, null);
        }

        /// <summary>
        /// Wraps the children in a Row and retypes the second child as Under, so at least two
        /// children are expected. Only an accentunder of exactly "true" sets IsAccented, and align
        /// defaults to "center".
        /// </summary>
        public void Under(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Row, null);  // Enclose the base and script element in the row

            var baseElement = elements[0][1];
            baseElement.type = ElementType.Under;

            string accentValue = GetInheritableAttributeValue(node, "accentunder");
            if (accentValue != null && accentValue.CompareTo("true") == 0)
            {
                baseElement.data.IsAccented = true;
            }

            string alignValue = GetInheritableAttributeValue(node, "align");
            if (alignValue == null)
            {
                alignValue = "center";
            }
            baseElement.data.AlignUnderOver = alignValue;
        }

        /// <summary>
        /// Same steps as Under, using the accent attribute and the Over type.
        /// </summary>
        public void Over(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Row, null);  // Enclose the base and script element in the row

            var baseElement = elements[0][1];
            baseElement.type = ElementType.Over;

            string accentValue = GetInheritableAttributeValue(node, "accent");
            if (accentValue != null && accentValue.CompareTo("true") == 0)
            {
                baseElement.data.IsAccented = true;
            }

            string alignValue = GetInheritableAttributeValue(node, "align");
            if (alignValue == null)
            {
                alignValue = "center";
            }
            baseElement.data.AlignUnderOver = alignValue;
        }

        /// <summary>
        /// The second child becomes the under part and the third the over part. accent marks only
        /// the over part and accentunder only the under part, while one align value, defaulting to
        /// "center", goes to both.
        /// </summary>
        public void UnderOver(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.UnderOver, null);  // Enclose the base and script element in the row
            var underElement = elements[0][1];
            var overElement = elements[0][2];

            underElement.type = ElementType.UnderOver_Under;
            overElement.type = ElementType.UnderOver_Over;

            string accentValue = GetInheritableAttributeValue(node, "accent");
            if (accentValue != null && accentValue.CompareTo("true") == 0)
            {
                overElement.data.IsAccented = true;
            }

            accentValue = GetInheritableAttributeValue(node, "accentunder");
            if (accentValue != null && accentValue.CompareTo("true") == 0)
            {
                underElement.data.IsAccented = true;
            }

            string alignValue = GetInheritableAttributeValue(node, "align");
            if (alignValue == null)
            {
                alignValue = "center";
            }
            overElement.data.AlignUnderOver = alignValue;
            underElement.data.AlignUnderOver = alignValue;
        }
    
        /// <summary>
        /// The radical handlers differ only in the type they pass to CondenseToParent.
        /// </summary>
        public void SquareRoot(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.SquareRoot, null);
        }
        public void Root(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Root, null);
        }

        public void Radical(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Radical, null);
        }
        public void Radicant(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Radicant, null);
        }

        /// <summary>
        /// NotNullWhen lets the compiler treat the node as non-null after a true result, so callers
        /// read InnerText without a further check.
        /// </summary>
        private bool IsValidTextNode([NotNullWhen(true)] XmlNode node)
        {
            if (node == null)
            {
                return false;
            }
            if (node.InnerText == null)
            {
                return false;
            }
            if (node.InnerText.Trim().Length < 1)
            {
                return false;
            }
            return true;
    }

        /// <summary>
        /// Always builds a new Row containing the open operator, the children with separator
        /// operators between them, and the close operator, even for a single child. Open, close and
        /// separators default to "(", ")" and "," when their attributes are missing or blank; a
        /// null node throws.
        /// </summary>
        public void Fenced(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (node == null)
            {
                throw new System.Exception("Expected node not to be null.");
            }
            elements ??= new List<Element>();   // an empty <mfenced/> has no children
            XmlNode openNode = node.SelectSingleNode("@open");
            string openText = (IsValidTextNode(openNode) ? openNode.InnerText.Trim() : "(");
            XmlNode closeNode = node.SelectSingleNode("@close");
            string closeText = (IsValidTextNode(closeNode) ? closeNode.InnerText.Trim() : ")");
            XmlNode separatorsNode = node.SelectSingleNode("@separators");
            string separatorText = (IsValidTextNode(separatorsNode) ? separatorsNode.InnerText.Trim() : ",");
            Element e = null;
            Element fenced = new Element();
            SetHighlightOffset(fenced, node);
            fenced.type = ElementType.Row;
            e = new Element(ElementType.Operator, openText);
            // The open operator sits one past the fenced offset: hlOffset 10 puts it at 11.
            e.data.HighlightOffset = fenced.data.HighlightOffset + 1;
            fenced.AddChild(e);
            for (int i = 0; i < elements.Count; i++)
            {
                // For child i ≥ 1 the separator index is min(i, length) - 1, so separators ";,"
                // with four children give ';', ',' and ','.
                int index = i < separatorText.Length ? i : separatorText.Length; //last value repeated if there are too many separators
                index--; //zero based
                if (i > 0)
                {
                    e = new Element(ElementType.Operator, separatorText[index]);
                    e.data.HighlightOffset = elements[i].data.HighlightOffset - 1; // separator comes after the main reading of child
                    fenced.AddChild(e);
                }
                fenced.AddChild(elements[i]);
            }
            e = new Element(ElementType.Operator, closeText);
            // Measured after the last child was added, so the close operator follows the last
            // leaf; an empty fenced node at offset 10 puts "(" at 11 and ")" at 12.
            e.data.HighlightOffset = GetNextHighlightOffset(fenced);
            fenced.AddChild(e);
            // The entries are already children of fenced, so clearing the reused list leaves
            // fenced as the single result.
            elements.Clear();
            elements.Add(fenced);
        }

        /// <summary>
        /// A non-blank notation attribute is trimmed and stored; a null node throws.
        /// </summary>
        public void Enclosed(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (node == null)
            {
                throw new System.Exception("Expected node not to be null.");
            }
            CondenseToParent(ref elements, node, ElementType.Enclose, null);
            XmlNode notationNode = node.SelectSingleNode("@notation");
            if (IsValidTextNode(notationNode))
            {
                elements[0].data.EncloseNotation = notationNode.InnerText.Trim();
            }
        }

        /// <summary>
        /// A lone token is wrapped rather than retyped, since TableCell is excluded from token
        /// retyping. Spans come from the cell or an mstyle ancestor, and any value of zero or below
        /// becomes 1, so "0" or "-3" gives 1; non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public void TableCell(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.TableCell, null);
            string value = GetInheritableAttributeValue(node, "columnspan");
            if (value != null)
            {
                elements[0].data.TableColumnSpan = System.Convert.ToInt32(value);
            }
            if (elements[0].data.TableColumnSpan <= 0)
            {
                elements[0].data.TableColumnSpan = 1;
            }
            value = GetInheritableAttributeValue(node, "rowspan");
            if (value != null)
            {
                elements[0].data.TableRowSpan = System.Convert.ToInt32(value);
            }
            if (elements[0].data.TableRowSpan <= 0)
            {
                elements[0].data.TableRowSpan = 1;
            }
        }

        public void TableRow(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.TableRow, null);
        }
    
        /// <summary>
        /// The first child is removed before condensing, so the label is not a child of the row; it
        /// is kept in TableRowLabel, where TableDescriber reads it from a cell's parent. The list
        /// must be non-null and non-empty.
        /// </summary>
        public void TableRowWithLabel(System.Xml.XmlNode node, ref List<Element> elements)
        {
            Element label = elements[0];
            elements.RemoveAt(0);
            CondenseToParent(ref elements, node, ElementType.TableRow, null);
            elements[0].data.TableRowLabel = label;
        }
    
        /// <summary>
        /// TableOrganizer.Organize runs on the finished table element.
        /// </summary>
        public void Table(System.Xml.XmlNode node, ref List<Element> elements)
        {
            CondenseToParent(ref elements, node, ElementType.Table, null);
            TableOrganizer.Organize(elements[0]);
        }

        /// <summary>
        /// AlignGroup, ApplyFunction and FractionForMixedNumber flag the first element without
        /// condensing, so the list length is unchanged, and a null or empty list is ignored.
        /// </summary>
        public void AlignGroup(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                return;
            }
            if (elements.Count < 1)
            {
                return;
            }
            elements[0].data.HasGroupAlign = true;
        }

        public void ApplyFunction(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                return;
            }
            if (elements.Count < 1)
            {
                return;
            }
            elements[0].data.IsFunctionParameters = true;
        }

        public void FractionForMixedNumber(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements == null)
            {
                return;
            }
            if (elements.Count < 1)
            {
                return;
            }
            elements[0].data.IsFractionForMixedNumber = true;

        }

        public void Unknown(System.Xml.XmlNode node, ref List<Element> elements)
        {
            if (elements != null && elements.Count > 0)
            {
                //
                // Any element (in MathJax) that is missing its required content will be treated as
                // unknown.  For each required piece of content, ReadMathML.GetContentNodeList
                // insures that a blank child element is created when the actual content is missing.
                //
                // For example, the closing <mrow> tag is missing from <mrow><msup><mrow><mo>(</mo>
                // <mrow><mi>x</mi> <mo>+</mo><mn>2</mn>.  The <msup> expects two child elements--a 
                // <mrow>, which is left open because it's missing its closing tag, and an empty
                // <mrow>, which is inserted to represent the missing content.  Then the <mrow>, 
                // which is left open because it's missing its closing tag, becomes an unknown
                // element when MathJax encounters the end tag of the invalid <msup> element.
                //
                Row(node, ref elements);
                return;
            }
            // Without children, a node whose text is blank leaves the list as it came, null or
            // empty.
            if (!IsValidTextNode(node))
            {
                return;
            }
            // If there is no child content, and the unknown element contains text, promote the 
            // unknown element to a <mrow> element so the children can be read.
            CondenseToParent(ref elements, node, ElementType.Row, node.InnerText.Trim());
        }
    }
}
