using System;
using System.Xml;

namespace MathServer
{
    /// <summary>
    /// This class provides methods to get Element descriptions using XML NLG information.
    ///</summary>
    internal class StackDescriber
    {
        public StackDescriber(XmlDocument languageDoc)
        {
            if (languageDoc == null)
                throw new Exception("XmlDocument parameter to DescriberBase constructor was null.");
            m_languageDocument = languageDoc;
        }

        public string GetDescription(Element element, StackInfoFlags flags)
        {
            if (element == null) return null;

            string content = GetTextContent(element);
            if (content == null)
                content = " ";

            if (ElementTypeGroups.IsAnyValidStackChildType(element))
                flags &= ~StackInfoFlags.Column;

            if (flags == StackInfoFlags.None) return content;       // special case: no info wanted
            if ((flags & (StackInfoFlags.Column | StackInfoFlags.Row)) == (StackInfoFlags.Column | StackInfoFlags.Row))
                return DescribeWithRowAndColumnInfo(element, content);
            if ((flags & StackInfoFlags.Column) == StackInfoFlags.Column)
                return DescribeWithColumnInfo(element, content);
            if ((flags & StackInfoFlags.Row) == StackInfoFlags.Row)
                return DescribeWithRowInfo(element, content);

            throw new Exception("Expected one of the above flags conditions to match.");
        }

        /// <summary>
        /// Returns a stack summary based on the whether typical single-operator
        /// arithmatic on whole numbers and possibly decimals can be done. i.e.
        /// 123
        /// + 45
        /// but not
        ///   123.44
        /// + 45.22
        /// </summary>
        public string GetSummary(Element element)
        {
            if (element == null) return null;

            Element stackElement = FindStackElement(element);
            if (stackElement == null) return null;

            Element opElement = FindOperator(stackElement);
            string operatorText = null;
            if (opElement != null)
            {
                EquationDescriber opElementDescriber = new EquationDescriber(m_languageDocument);
                operatorText = opElementDescriber.GetDescription(opElement);
            }
            if (operatorText == null)
                operatorText = " ";

            // Get number content.
            string numberText = null;
            foreach (Element rowElement in stackElement)
            {
                if (rowElement.type == ElementType.StackLine) break;
                if (rowElement.type != ElementType.StackRow) continue;

                if (numberText != null) numberText = numberText + " " + operatorText + " ";
                bool foundNumber = false;
                foreach (Element digitElement in rowElement)
                {
                    if (foundNumber && digitElement.type != ElementType.Number) break;
                    if (digitElement.type != ElementType.Number) continue;
                    foundNumber = true;
                    numberText += digitElement.text;
                }
            }

            string summaryXPath = xPathStacks + "Summary";
            XmlNode summaryNode = m_languageDocument.SelectSingleNode(summaryXPath);
            if (summaryNode == null)
                return numberText;

            return string.Format(summaryNode.InnerText.Trim(), numberText, stackElement.data.StackColumnCount,
                stackElement.data.StackRowCount);
        }

        #region Private API

        private static readonly string xPathStacks = "/Language/Stacks/";
        private static readonly string xPathStackColumns = "/Language/StackColumns/";
        private static readonly string xPathStackRows = "/Language/StackRows/";        

        private readonly XmlDocument m_languageDocument;

        private string GetTextContent(Element element)
        {
            EquationDescriber describer = new EquationDescriber(m_languageDocument);
            return describer.GetDescription(element);
        }

        /// <summary>
        /// Gets the description for the type of stack row which exists within an elementary math
        /// notation. Such as a borrow or carries row.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private string GetRowTypeDescription(Element element)
        {
            Element elem = ElementTypeGroups.IsStackRowOrCarries(element) ? element : element.parent;
            if (elem == null || elem.data.ElementaryMathRowType == ElementaryMathRowType.Unknown)
                return null;

            string xpath = xPathStackRows + elem.data.ElementaryMathRowType;
            XmlNode node = m_languageDocument.SelectSingleNode(xpath);
            if (node == null)
                return null;

            return node.InnerText.Trim();
        }

        private string DescribeWithRowInfo(Element element, string content)
        {
            string xpath = xPathStacks + "Row";
            XmlNode node = m_languageDocument.SelectSingleNode(xpath);

            if (node == null)
                return content;

            string speechFormat = node.InnerText.Trim();
            int rowIndex = element.data.StackRowIndex;
            int rowCount = element.data.StackRowCount;
            string rowTypeText = GetRowTypeDescription(element) ?? "";
            return string.Format(speechFormat, content, rowTypeText,
                rowIndex.ToString(), rowCount.ToString());
        }

        private double GetColumnAsNumericPlace(Element element)
        {
            int decimalPos = element.data.StackColumnRelativeToDecimal;
            if (decimalPos == 0)
                return 0;

            bool isNegative = (decimalPos < 0);
            if (isNegative)
                decimalPos = Math.Abs(decimalPos);

            double decimalVal = Math.Pow(10, decimalPos - 1);
            if (!isNegative)
                return decimalVal;
            return 0 - decimalVal;
        }

        /// <summary>
        /// Gets the description for the column relative to the decimal position it exists in.
        /// </summary>
        private string GetColumnTypeDescription(Element element)
        {
            string xpath;
            if (element.data.IsStackOperatorColumn)
            {
                xpath = xPathStackColumns + "OperatorColumn";
            }
            else if (element.data.IsStackNumericColumn)
            {
                double numPlace = GetColumnAsNumericPlace(element);
                xpath = string.Format(xPathStackColumns + "NumericColumn[@DecimalPosition = '{0}']", numPlace);
            }
            else return null;

            XmlNode node = m_languageDocument.SelectSingleNode(xpath);
            if (node == null)
                return null;

            return node.InnerText.Trim();
        }

        private string DescribeWithColumnInfo(Element element, string content)
        {
            string xpath = xPathStacks + "Column";
            XmlNode node = m_languageDocument.SelectSingleNode(xpath);

            if (node == null)
                return content;

            string speechFormat = node.InnerText.Trim();
            string columnTypeText = GetColumnTypeDescription(element) ?? "";
            return string.Format(speechFormat, content, columnTypeText,
                element.data.StackColumnIndex, element.data.StackColumnCount);
        }

        private string DescribeWithRowAndColumnInfo(Element element, string content)
        {
            string xpath = xPathStacks + "BothRowAndColumn";
            XmlNode node = m_languageDocument.SelectSingleNode(xpath);

            if (node == null)
                return content;

            string speechFormat = node.InnerText.Trim();
            string columnTypeText = GetColumnTypeDescription(element) ?? "";
            string rowTypeText = GetRowTypeDescription(element) ?? "";
            int rowIndex = element.data.StackRowIndex;
            int rowCount = element.data.StackRowCount;
            int colIndex = element.data.StackColumnIndex;
            int colCount = element.data.StackColumnCount;
            return string.Format(speechFormat, content, columnTypeText, colIndex, colCount,
                rowTypeText, rowIndex, rowCount);
        }

        /// <summary>
        /// Finds the first stack type element to lookup within the current scope.
        /// </summary>
        private Element FindStackElement(Element element)
        {
            Element curElem = element;
            while (curElem != null)
            {
                if (curElem.type == ElementType.Stack)
                    return curElem;
                curElem = curElem.parent;
            }
            return null;
        }

        /// <summary>
        /// Finds the first row element for the passed in stack element.
        /// </summary>
        private Element FindFirstRow(Element stack)
        {
            if (stack == null) return null;
            if (stack.type != ElementType.Stack)
                throw new Exception("Expected the stack element to be of ElementType.Stack.");

            foreach (Element rowElement in stack)
            {
                if (ElementTypeGroups.IsAnyValidStackChildType(rowElement))
                    return rowElement;
            }
            return null;
        }

        /// <summary>
        /// Finds an operator element which exists in the stack element in the column
        /// whose number is specified.
        /// </summary>
        private Element FindOperatorInColumn(Element stack, int columnIndex)
        {
            if (stack == null) return null;
            if (stack.type != ElementType.Stack)
                throw new Exception("Expected the stack element to be of ElementType.Stack.");

            foreach (Element rowElement in stack)
            {
                if (!ElementTypeGroups.IsAnyValidStackChildType(rowElement)) continue;

                Element colElement = rowElement[columnIndex];
                if (colElement.type == ElementType.Operator)
                    return colElement;
            }
            return null;
        }

        /// <summary>
        /// Find an operator element in the first column that marks it as an StackOperatorColumn
        /// and then find it in the odd rows in that column. If none were found then simply 
        /// iterate through all row and column combinations until one is found of the proper 
        /// type.
        /// </summary>
        private Element FindOperator(Element stack)
        {
            if (stack == null) return null;
            if (stack.type != ElementType.Stack)
                throw new Exception("Expected the stack element to be of ElementType.Stack.");

            // Find the first row to get a column count.
            Element firstRowElement = FindFirstRow(stack);
            if (firstRowElement == null) return null;

            // Get an operator element in a row/col combination that's
            // marked as an operator column.
            for (int index = 0; index < firstRowElement.childCount; ++index)
            {
                if (!firstRowElement[index].data.IsStackOperatorColumn) continue;

                return FindOperatorInColumn(stack, index);
            }

            // Just walk the rows/cols until an operator element is found.
            foreach (Element rowElement in stack)
            {
                foreach (Element colElement in rowElement)
                {
                    if (colElement.type != ElementType.Operator) continue;

                    return colElement;
                }
            }
            return null;
        }


        #endregion
    }
}
