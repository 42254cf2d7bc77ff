/*
 * Turns table elements and cells into text by filling templates stored under /Language/Tables/ in
 * a language document with string.Format. Cell content comes from EquationDescriber, and row or
 * column position is added according to TableInfoFlags, using the index and count values on the
 * element's data. Row labels come from the cell's parent row. Whenever a template is missing, the
 * content is returned unchanged.
 */
using System;
using System.Xml;

namespace MathServer
{
    internal class TableDescriber
    {
        private readonly XmlDocument m_languageDocument;

        public TableDescriber(XmlDocument languageDoc)
        {
            if (languageDoc == null) 
            {
                throw new Exception("XmlDocument parameter to TableDescriber constructor was null."); 
            }
            m_languageDocument = languageDoc;
        }

        /// <summary>
        /// Passes the content, column count and row count as format arguments 0, 1 and 2; a
        /// non-table element throws.
        /// </summary>
        public string DescribeTableElement(string content, Element table)
        {
            if (table.type != ElementType.Table)
            {
                throw new Exception("Expected the table element to be of type table.");
            }
            string xPath = xPathTables + "Table";
            XmlNode node = m_languageDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                return content;
            }
            return string.Format(node.InnerText.Trim(), content,
                table.data.TableColumnCount, table.data.TableRowCount);
        }

        /// <summary>
        /// Walks up through parents to the nearest Table, starting with the element itself, and
        /// describes it with empty content; returns null when there is none.
        /// </summary>
        public string GetSummary(Element element)
        {
            Element tableElement = GetTableElement(element);
            if (tableElement == null)
            {
                return null;  // Not in a table element
            }
            return DescribeTableElement("", tableElement);
        }

        private Element GetTableElement(Element element)
        {
            if (element == null)
            {
                return null;  // Not in a table element
            }
            if (element.type == ElementType.Table)
            {
                return element;
            }
            return GetTableElement(element.parent);
        }

        private bool IsTableCell(Element element)
        {
            if (element == null)
            {
                return false;
            }
            switch (element.type)
            {
            case ElementType.TableCell:
            case ElementType.TableCellInNonMstyleSurroundingMath:
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// Content that describes to null becomes a single space. Only the two cell types get
        /// position text: both the Row and Column flags select the combined template, and otherwise
        /// the one flag that is set decides. Nonzero flags holding neither bit throw.
        /// </summary>
        public string GetDescription(Element element, TableInfoFlags flags)
        {
            if (element == null)
            {
                return null;
            }
            string content = GetTextContent(element);
            if (content == null)
            {
                content = " ";
            }
            if (!IsTableCell(element) || flags == TableInfoFlags.None)
            {
                return content;
            }
            if ((flags & (TableInfoFlags.Column|TableInfoFlags.Row)) == (TableInfoFlags.Column|TableInfoFlags.Row))
            {
                return DescribeWithRowAndColumnInfo(element, content);
            }
            else if ((flags & TableInfoFlags.Column) == TableInfoFlags.Column)
            {
                return DescribeWithColumnInfo(element, content);
            }
            else if ((flags & TableInfoFlags.Row) == TableInfoFlags.Row)
            {
                return DescribeWithRowInfo(element, content);
            }
            else
            {
                throw new Exception("Expected one of the above flags conditions to match.");
            }
        }

        private string GetTextContent(Element element)
        {
            EquationDescriber equationDescriber = new EquationDescriber(m_languageDocument);
            return equationDescriber.GetDescription(element);
        }

        /// <summary>
        /// Uses RowWithLabel when the cell's row has a label and passes content, row index, row
        /// count and label.
        /// </summary>
        private string DescribeWithRowInfo(Element element, string content)
        {
            string rowLabel = GetRowLabel(element);
            string xPath = xPathTables + (rowLabel != null ? "RowWithLabel" : "Row");
            XmlNode node = m_languageDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                return content;
            }
            return string.Format(node.InnerText.Trim(), content,
                element.data.TableRowIndex, element.data.TableRowCount, rowLabel);
        }

        /// <summary>
        /// Only TableCell gets a label, so TableCellInNonMstyleSurroundingMath uses the unlabeled
        /// templates. A cell without a parent throws.
        /// </summary>
        private string GetRowLabel(Element element)
        {
            if (element.type != ElementType.TableCell)
            {
                return null;  // Not in a table cell
            }
            Element tableRow = element.parent;
            if (tableRow == null)
            {
                throw new Exception("expected the element would have a parent.");
            }
            if (tableRow.data.TableRowLabel == null)
            {
                return null;  // There's no row label
            }
            EquationDescriber equationDescriber = new EquationDescriber(m_languageDocument);
            return equationDescriber.GetDescription(tableRow.data.TableRowLabel);
        }

        private string DescribeWithColumnInfo(Element element, string content)
        {
            string xPath = xPathTables + "Column";
            XmlNode node = m_languageDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                return content;
            }
            return string.Format(node.InnerText.Trim(), content,
                element.data.TableColumnIndex, element.data.TableColumnCount);
        }

        /// <summary>
        /// Format arguments are content, column index, column count, row index, row count and
        /// label, in that order; a null label formats as empty.
        /// </summary>
        private string DescribeWithRowAndColumnInfo(Element element, string content)
        {
            string rowLabel = GetRowLabel(element);
            string xPath = xPathTables +
                (rowLabel != null ? "BothColumnAndRowWithLabel" : "BothRowAndColumn"); 
            XmlNode node = m_languageDocument.SelectSingleNode(xPath);
            if (node == null)
            {
                return content;
            }
            return string.Format(node.InnerText.Trim(), content,
                element.data.TableColumnIndex, element.data.TableColumnCount,
                element.data.TableRowIndex, element.data.TableRowCount, rowLabel);
        }

        private static readonly string xPathTables = "/Language/Tables/";
    }
}
