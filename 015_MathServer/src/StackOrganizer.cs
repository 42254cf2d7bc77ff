using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MathServer
{
    /// <summary>
    /// Organizes the cells in the stack.
    /// </summary>
    static class StackOrganizer
    {
        /// <summary>
        /// Organizes the cells in the given stack.
        /// </summary>
        /// <param name="node">The node that was used to create the given stack.</param>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <remarks>This method assumes that groups (ElementTypeGroups.IsTableGroup(e)) have been processed.</remarks>
        public static void Organize(XmlNode node, Element stack)
        {
            // Passing false means the operator column is adjusted and marked.
            Organize(node, stack, false);
        }

        /// <summary>
        /// Organizes the cells in the given stack.
        /// </summary>
        /// <param name="node">The node that was used to create the given stack.</param>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="isForLongDivision">
        /// if true, then do not perform an additional step to verify the presence of an operator column; else false
        /// </param>
        /// <remarks>
        /// This method assumes that groups (ElementTypeGroups.IsTableGroup(e)) have been processed.
        /// </remarks>
        public static void Organize(XmlNode node, Element stack, bool isForLongDivision)
        {
            // Please note: We should ONLY call this method for stacks that represent 
            // an elementary math operation.
            #region Code Contracts

            if (node == null) { return; }
            // Null arguments return silently without organizing anything.
            if (stack == null) { return; }

            #endregion

            // Calculate the shift for each group.
            SetStackShiftForChildElements(stack);

            // Set the adjust position of each row.
            SetStackPositionForChildElements(stack);

            // Remove the groups from the stack.
            RemoveGroups(stack);

            // Adjust the alignment.
            AlignStack(node, stack);

            // Marks the operator column when applicable, and adds a column to the stack 
            // if the operator is in a row that does not have an operator column.
            // 
            // If this is for long division, we do not do this since the stacked frac is
            // just being used for visual layout and not for control off further interpretation.
            if (!isForLongDivision)
            {
                // This step can add a column and move the operator cell. It must finish before
                // numeric columns are marked and before PopulateStackData records positions.
                AdjustAndMarkOperatorColumn(stack);
            }

            // Mark numeric columns, always after we have done any alignment.
            TryMarkNumericColumns(stack);

            // Mark carries and borrows and crossouts, always after we have mark numeric columns.
            MarkCarriesBorrowsAndCrossouts(stack);

            // Finally, when we no longer expect the elements' placement within the 
            // stack table to change, populate the data structure for the elements.
            PopulateStackData(stack);

            // Analyze the horizontal lines (if any) and corresponding topmost row and bottom 
            // most row (if any) to make an educated guess as to what type of elementary
            // math operation is being represented.
            AnalyzeAndAssignOperationSpecificTypesForStackRows(stack);
        }

        /// <summary>
        /// Gets the stack alignment for the given node.
        /// </summary>
        /// <param name="node">An XmlNode that presumably represents an msline, mtable, msgroup, mstack, or msrow representing content from a ML StackedFrac element.</param>
        /// <returns>An enumeration value indicating how the stack should be aligned.</returns>
        private static StackAlignment GetStackAlignment(XmlNode node)
        {
            // Please NOTE: This method assumes that the node paratmeter references a node that is
            // either mstack, msline, msrow, msgroup, or mtable.

            #region Code Contracts

            if (node == null) { return StackAlignment.Decimal; }

            #endregion

            // Only this node's own stackalign attribute is read, with no namespace. Values are
            // matched exactly and case-sensitively after trimming, so "Left" falls back to
            // Decimal.
            var alignAttribute = node.SelectSingleNode("@stackalign");
            if (alignAttribute == null)
            {
                // No instructions on the stackalign attribute? Then decimal is assumed.
                return StackAlignment.Decimal;
            }

            // https://www.w3.org/TR/mathml-core/#text-alignment-attribute-groups
            if (alignAttribute.InnerText.Trim() == "left") { return StackAlignment.Left; }
            if (alignAttribute.InnerText.Trim() == "center") { return StackAlignment.Center; }
            if (alignAttribute.InnerText.Trim() == "right") { return StackAlignment.Right; }

            // If it's not left, center, or right, then it's value will eigher be decimal
            // or decimal should be assumed.
            return StackAlignment.Decimal;
        }

        /// <summary>
        /// Gets the width of the given stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <returns>The width of the given stack.</returns>
        private static int GetStackWidth(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return 0; }
            if (stack.childCount < 1) { return 0; }

            #endregion

            var width = 0;
            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    // Lines and other non-row children do not count toward the width.
                    width = Math.Max(width, child.childCount);
                }
            }

            return width;
        }

        /// <summary>
        /// Adjusts the row positions in the stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AdjustRowPositions(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    var row = child;
                    var pos = row.data.StackRowAdjustPosition;
                    if (pos != 0)
                    {
                        var howMany = Math.Abs(pos);
                        for (var i = 0; i < howMany; i++)
                        {
                            var emptyColumn = new Element();
                            emptyColumn.type = ElementType.StackEmptyColumn;

                            // Negative positions pad at the front and positive ones at the end.
                            // Either way |pos| cells are added, so -2 prepends two empty cells.
                            if (pos < 0)
                            {
                                row.AddChildToFront(emptyColumn);
                            }
                            else
                            {
                                row.AddChild(emptyColumn);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Aligns the cells in the given stack to the left of the stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="width">The number of columns in the given stack.</param>
        /// <exception cref="System.Exception">Occurs when the width parameter is not a positive number.</exception>
        private static void AlignLeft(Element stack, int width)
        {
            AlignLeft(stack, width, ElementTypeGroups.IsStackRowOrCarries);
        }

        /// <summary>
        /// A callback used to determine whether an element passes a condition test.
        /// </summary>
        /// <param name="e">An element to check to see whether it passes a condition.</param>
        /// <returns>true, if the condition is met; otherwise false.</returns>
        private delegate bool ElementCondition(Element e);

        /// <summary>
        /// Aligns the cells in the given stack to the left of the stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="width">The number of columns in the given stack.</param>
        /// <param name="condition">Determines whether an element meets a certain condition.</param>
        /// <exception cref="System.Exception">Occurs when the width parameter is not a positive number.</exception>
        /// <remarks>This method assumes that any groups (msgroup) has been removed.</remarks>
        private static void AlignLeft(Element stack, int width, ElementCondition condition)
        {
            #region Code Contracts

            if (stack == null) { return; }
            // A stack with no rows or carry rows has width 0, so alignment throws rather than
            // returning.
            if (width < 1) { throw new Exception("Expected width to be a positive integer."); }

            #endregion

            //Note: This method implies the stack element starts with mtable and has subsequently called RemoveGroups.
            foreach (Element child in stack)
            {
                if (condition(child))
                {
                    var row = child;
                    var count = row.childCount;
                    // Rows already at or beyond width are left as they are; padding never removes
                    // cells.
                    for (var i = count; i < width; i++)
                    {
                        var emptyColumn = new Element();
                        emptyColumn.type = ElementType.StackEmptyColumn;
                        row.AddChild(emptyColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Aligns the cells in the given stack to the right of the stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="width">The number of columns in the given stack.</param>
        /// <exception cref="System.Exception">Occurs when the width parameter is not a positive number.</exception>
        private static void AlignRight(Element stack, int width)
        {
            AlignRight(stack, width, ElementTypeGroups.IsStackRowOrCarries);
        }

        /// <summary>
        /// Aligns the cells in the given stack to the right of the stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="width">The number of columns in the given stack.</param>
        /// <param name="condition">Determines whether an element meets a certain condition.</param>
        /// <exception cref="System.Exception">Occurs when the width parameter is not a positive number.</exception>
        private static void AlignRight(Element stack, int width, ElementCondition condition)
        {
            #region Code Contracts

            if (stack == null) { return; }
            if (width < 1) { throw new Exception("Expected width to be a positive integer."); }

            #endregion

            foreach (Element child in stack)
            {
                if (condition(child))
                {
                    var row = child;
                    var count = row.childCount;
                    for (var i = count; i < width; i++)
                    {
                        var emptyColumn = new Element();
                        emptyColumn.type = ElementType.StackEmptyColumn;
                        row.AddChildToFront(emptyColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Aligns the cells in the given stack to the center of the stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="width">The number of columns in the given stack.</param>
        /// <exception cref="System.Exception">Occurs when the width parameter is not a positive number.</exception>
        private static void AlignCenter(Element stack, int width)
        {
            #region Code Contracts

            if (stack == null) { return; }
            if (width < 1) { throw new Exception("Expected width to be a positive integer."); }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    var tableRow = child;
                    var count = tableRow.childCount;
                    for (var i = count; i < width; i++)
                    {
                        var emptyColumn = new Element();
                        emptyColumn.type = ElementType.StackEmptyColumn;
                        // Padding alternates sides by the parity of the index being filled, so the
                        // starting count decides which side gets the odd cell. Padding 3 cells to
                        // width 6 prepends two and appends one. Padding 2 cells to width 5 appends
                        // two and prepends one.
                        if (i % 2 == 0)
                        {
                            tableRow.AddChild(emptyColumn);
                        }
                        else
                        {
                            tableRow.AddChildToFront(emptyColumn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the decimal point column index for the given row.
        /// </summary>
        /// <param name="row">A row from a stack.</param>
        /// <param name="decimalPointCharacter">The decimal point character.</param>
        /// <returns>The decimal column index for the given row. If there is no decimal point, we return the index after the last element.</returns>
        private static int GetRowDecimalColumn(Element row, string decimalPointCharacter)
        {
            #region Code Contracts

            if (row == null) { return 0; }
            if (!ElementTypeGroups.IsStackRow(row)) { return 0; }
            // The match is exact string equality on the cell text. The character must be stored
            // exactly as the stack's DecimalPointCharacter, and only Number cells are considered.
            if (decimalPointCharacter == null) { throw new Exception("Expected decimalPointCharacter not to be null."); }

            #endregion

            var column = 0;
            foreach (Element child in row)
            {
                var numberElement = child;

                // If we have a number whose value is the decimal point we are looking for,
                // we have found the decimal point and hence the decimal column.
                if (numberElement.type == ElementType.Number &&
                    numberElement.text == decimalPointCharacter)
                {
                    return column;
                }

                ++column;
            }

            // With no decimal point the result is one past the last cell, e.g. 2 for a two-cell
            // row. A whole number is thus treated as if its decimal point sat just right of its
            // last digit.
            return column;
        }

        /// <summary>
        /// Gets the decimal point column for the whole stack, before decimal alignment has taken place.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <returns>The decimal column index for the whole stack.</returns>
        /// <remarks>
        /// This method assumes that decimal alignment has not taken place yet. For this reason we take the
        /// highest decimal point column found, since we expect to align to the right to show empty cell
        /// cupcakes in the cells to the left of the decimal point column for each row.
        /// </remarks>
        private static int GetPreAlignedStackDecimalColumn(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return 0; }

            #endregion

            var column = 0;
            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    var tempColumn = GetRowDecimalColumn(row, stack.data.DecimalPointCharacter);

                    // We take the highest decimal point column we find, since we expect to align to the right.
                    column = Math.Max(column, tempColumn);
                }
            }

            // Returns 0 when there are no stack rows; carry rows are not consulted.
            return column;
        }

        /// <summary>
        /// Gets the decimal point column for the whole stack (assumed to be aligned to the left).
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <returns>The lowest decimal column index found in the stack rows.</returns>
        private static int GetPostAlignedStackDecimalColumn(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return 0; }

            #endregion

            // Starting at int.MaxValue lets the first stack row always win. With no stack rows
            // that value is returned as is, and MarkColumnAsNumeric ignores it as lying beyond the
            // stack width.
            var column = int.MaxValue;
            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    var tempColumn = GetRowDecimalColumn(row, stack.data.DecimalPointCharacter);

                    // Since we expect the cells to already be aligned when we call this method,
                    // we are looking for the lowest column.
                    column = Math.Min(column, tempColumn);
                }
            }

            // After decimal alignment, every row with a decimal point reports the same column.
            // Rows without one report their full padded width, which is at least that column, so
            // the minimum is the shared decimal column. In the example, 2, 2 and 5 give 2.
            return column;
        }

        /// <summary>
        /// Aligns the cells in the given stack so that the decimal points are in the same column.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="width">The number of columns in the given stack.</param>
        private static void AlignDecimal(Element stack, int width)
        {
            // Store off what the "decimal" column will be so that we know what column index to align to.
            var decimalPointColumnIndex = GetPreAlignedStackDecimalColumn(stack);

            // First, align all the rows in the matrix so that the decimal 
            // points are maximally aligned to the right.
            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    var curDecimalPointColumnIndex = GetRowDecimalColumn(row, stack.data.DecimalPointCharacter);

                    // This gets the difference between how far is the left is situated from the maximum, 
                    // therefore the derived val is how many spaces we need to add to the left.
                    var cellCount = decimalPointColumnIndex - curDecimalPointColumnIndex;
                    // Example: rows "12.5" and "3.25" have decimal points at columns 2 and 1. Row
                    // "7" has none, so it reports 1. The stack column is 2, so "3.25" and "7" each
                    // get one empty cell in front.
                    for (var i = 0; i < cellCount; i++)
                    {
                        Element emptyColumn = new Element();
                        emptyColumn.type = ElementType.StackEmptyColumn;
                        row.AddChildToFront(emptyColumn);
                    }
                }
            }

            // Second, adjust the width to be equal to the longest row that contains a number.
            width = GetStackWidth(stack);

            // Third, align all the stack rows to the left, so they will all have
            // the same width.
            AlignLeft(stack, width, ElementTypeGroups.IsStackRow);

            // Fourth, align all the carry rows to the right, so they end at the same
            // place as stack rows.
            ElementCondition lambda = (e) => { return e.type == ElementType.StackCarries; };
            // Carry rows got no decimal padding above, so padding them at the front lines up their
            // last cell with the last column of the number rows. In the example the width becomes
            // 5, and "7" ends up as [empty, 7, empty, empty, empty].
            AlignRight(stack, width, lambda);
        }

        /// <summary>
        /// Aligns the given stack.
        /// </summary>
        /// <param name="node">The node that was used to create the given stack.</param>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AlignStack(XmlNode node, Element stack)
        {
            #region Code Contracts

            if (node == null) { return; }
            if (stack == null) { return; }

            #endregion

            // Row offsets become empty cells before the width is measured, so this padding counts
            // toward the stack width. Example: a 3-cell row with position -2 becomes 5 cells wide.
            AdjustRowPositions(stack);

            var width = GetStackWidth(stack);

            // Any value other than Left, Right or Center takes the default branch.
            switch (GetStackAlignment(node))
            {
                case StackAlignment.Left:
                    AlignLeft(stack, width);
                    break;

                case StackAlignment.Right:
                    AlignRight(stack, width);
                    break;

                case StackAlignment.Center:
                    AlignCenter(stack, width);
                    break;

                default:
                    AlignDecimal(stack, width);
                    break;
            }
        }

        /// <summary>
        /// Marks the operator column in a stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="columnIndex">The index of the column to mark.</param>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        private static void MarkOperatorColumn(Element stack, int columnIndex)
        {
            #region Code Contracts

            if (stack == null) { return; }
            if (stack.childCount < 1) { throw new System.Exception("Unexpected empty stack."); }
            if (columnIndex < 0) { throw new System.Exception("Invalid column index."); }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    // Carry rows are marked too, so every row and carry row needs a cell at
                    // columnIndex.
                    child[columnIndex].data.IsStackOperatorColumn = true;
                }
            }
        }

        /// <summary>Describes where an operator is located in a row that does not have an operator column.</summary>
        private enum OperatorPlacement
        {
            /// <summary>
            /// Unknown is the first member, so it is also the enum's default value.
            /// </summary>
            Unknown,
            Left,
            Right,
        }

        /// <summary>Given a stack row determines on which side the operator appears (left or right).</summary>
        /// <param name="row">A StackedFrac stack row.</param>
        /// <returns>The corresponding OperatorPlacement.</returns>
        private static OperatorPlacement GetOperatorPlacement(Element row)
        {
            #region Code Contracts

            if (row == null) { return OperatorPlacement.Unknown; }

            #endregion

            var leftOperator = false;
            var rightOperator = false;

            // Empty cells are skipped, and the first non-empty cell from each end decides.
            foreach (Element child in row)
            {
                if (child.type == ElementType.Operator)
                {
                    leftOperator = true;
                    break;
                }

                if (child.type != ElementType.StackEmptyColumn)
                {
                    break;
                }
            }

            // If operators appear at both ends, the left one wins.
            if (leftOperator) { return OperatorPlacement.Left; }

            for (var i = row.childCount - 1; i >= 0; i--)
            {
                var child = row[i];
                if (child.type == ElementType.Operator)
                {
                    rightOperator = true;
                    break;
                }

                if (child.type != ElementType.StackEmptyColumn)
                {
                    break;
                }
            }

            if (rightOperator) { return OperatorPlacement.Right; }

            return OperatorPlacement.Unknown;
        }

        /// <summary>
        /// Gets the operator at either end of the operator row of the given stack (if any).
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <returns>The operator text, otherwise null.</returns>
        private static string GetOperatorText(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return null; }

            #endregion

            var row = GetOperatorRow(stack);
            // Only an operator at either end of that row counts, after empty cells are skipped. An
            // operator with other cells on both sides gives null.
            if (row == null) { return null; }

            // Search from the left, skipping empty cells.
            foreach (Element child in row)
            {
                if (child.type == ElementType.Operator)
                {
                    return child.text;
                }

                if (child.type != ElementType.StackEmptyColumn)
                {
                    break;
                }
            }

            // Search from the right, skipping empty cells.
            for (var i = row.childCount - 1; i >= 0; i--)
            {
                var child = row[i];
                if (child.type == ElementType.Operator)
                {
                    return child.text;
                }

                if (child.type != ElementType.StackEmptyColumn)
                {
                    break;
                }
            }

            // If we make it this far, no operator found, so return null.
            // This is expected because we might be processing a division/long
            // division problem, in which case no operator exists.
            return null;
        }

        /// <summary>
        /// Determines whether the given column of the stack is an operator column.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="columnIndex">The index of the column to check.</param>
        /// <returns>true if the given column is an operator column; otherwise false.</returns>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        private static bool IsOperatorColumn(Element stack, int columnIndex)
        {
            #region Code Contracts

            if (stack == null) { return false; }
            if (stack.childCount < 1) { throw new System.Exception("Unexpected empty stack."); }
            if (columnIndex < 0) { throw new System.Exception("Invalid column index."); }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    // A column made only of empty cells also counts as an operator column. Carry
                    // rows are checked as well as stack rows, and each must have a cell at
                    // columnIndex.
                    var element = child[columnIndex];

                    // As soon as we find a cell that is not an operator or empty, we
                    // know the column is not an operator column.
                    if ((element.type != ElementType.StackEmptyColumn) &&
                        (element.type != ElementType.Operator)) { return false; }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether an operator column should be added to a stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <returns>true, if an operator column should be added; otherwise false.</returns>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        private static bool ShouldAddOperatorColumn(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return false; }
            if (stack.childCount < 1) { throw new System.Exception("Unexpected empty stack."); }

            #endregion

            // If there is already an operator column, obviously 
            // we do not need to add an operator column.
            if (IsOperatorColumn(stack, 0)) { return false; }

            // Since an operator column was not found, we now need
            // to double-check whether the last column is an operator column.
            var columnIndex = stack[0].childCount - 1;
            // The first child's width stands in for the whole stack's, which holds once alignment
            // has made rows equal. A first child with no cells gives -1, which IsOperatorColumn
            // rejects by throwing.
            if (IsOperatorColumn(stack, columnIndex)) { return false; }

            // If no operator column was found, we should add one.
            return true;
        }

        /// <summary>
        /// Moves the operator from a stack row to the start or end.
        /// </summary>
        /// <param name="row">A Stack row that contains an operator element.</param>
        /// <param name="placement">Describes where an operator is located in a row that does not have an operator column.</param>
        /// <exception cref="System.Exception">Occurs when an empty row is passed to the row parameter.</exception>
        private static void MoveOperator(Element row, OperatorPlacement placement)
        {
            #region Code Contracts

            if (row == null) { return; }
            if (row.childCount < 1) { throw new System.Exception("Expected row to have children."); }
            // Unknown throws, so callers must filter it out first; AdjustAndMarkOperatorColumn
            // does.
            if (placement == OperatorPlacement.Unknown) { throw new System.Exception("Invalid OperatorPlacement."); }

            #endregion

            // We assume that we are dealing with a row that has operator on one side only.
            // Find the operator from the row and immediately remove it.
            var columnIndex = 0;
            // The first operator from the left is moved, whichever placement is requested.
            for (; columnIndex < row.childCount; columnIndex++)
            {
                if (row[columnIndex].type == ElementType.Operator) { break; }
            }

            // A row with no operator is left unchanged.
            if (columnIndex == row.childCount) { return; }

            var operatorElement = row[columnIndex];
            row.RemoveChild(columnIndex);

            if (placement == OperatorPlacement.Left)
            {
                row.AddChildToFront(operatorElement);
            }
            else
            {
                row.AddChild(operatorElement);
            }
        }

        /// <summary>
        /// Gets the row in the stack that contains the operator.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <returns>The row in the given stack that contains the operator (if any). Otherwise null.</returns>
        private static Element GetOperatorRow(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return null; }

            #endregion

            // Search operator row from row 0, as it should be pointing at the numerator
            // side for fractions (per the MathML spec).
            foreach (var child in stack)
            {
                // Every child is scanned in order, carry rows and lines included. A row qualifies
                // if an operator sits in any cell, not just at an end.
                var row = (Element)child;

                foreach (Element cell in row)
                {
                    if (cell.type == ElementType.Operator) { return row; }
                }
            }

            return null;
        }

        /// <summary>
        /// Adjusts the cell and marks the operator column in a stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AdjustAndMarkOperatorColumn(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            // Column 0 is tried before the last column, so a stack where both qualify is marked on
            // the left.
            if (IsOperatorColumn(stack, 0))
            {
                // We are good; in this case the operator column is to the LEFT as expected
                // in the MathML spec (per the operator side).
                MarkOperatorColumn(stack, 0);
                return;
            }

            // Since an operator column was not found, we now need
            // to double-check whether the last column is an operator column.
            var rightIndex = stack[0].childCount - 1;
            if (IsOperatorColumn(stack, rightIndex))
            {
                // We are good; in this case the operator column is to the RIGHT as expected
                // in the MathML spec (per the operator side).
                MarkOperatorColumn(stack, rightIndex);
                return;
            }

            // Since an operator column was not found, we need to first adjust
            // alignment and then move the operator before marking the column.
            var row = GetOperatorRow(stack);
            if (row == null)
            {
                // No operator, we don't need to adjust or track any column.
                return;
            }

            var placement = GetOperatorPlacement(row);
            // Unknown means the operator row has no operator at either end once empty cells are
            // skipped. The stack is then left without a marked operator column.
            if (placement == OperatorPlacement.Unknown)
            {
                // We can't successfully track the operator column, so
                // just bail at this point.
                return;
            }

            // Note: the +1 makes room for a separate operator column.
            var newStackWidth = row.childCount + 1;
            // Example of the left case: rows [1, 2, 3] and [+, 4, 5] have no operator column, so
            // the new width is 4. Right alignment gives [empty, 1, 2, 3] and [empty, +, 4, 5].
            // Moving the operator gives [+, empty, 4, 5], so column 0 holds only empty and
            // operator cells.
            if (placement == OperatorPlacement.Left)
            {
                // The operator is on the left of its row, so we align all the
                // rows to the right, move the operator to the front of its row
                // and mark column 0.
                AlignRight(stack, newStackWidth);
                MoveOperator(row, placement);
                MarkOperatorColumn(stack, 0);
            }
            else
            {
                // The operator is on the right of its row, so we align all the
                // rows to the left, move the operator to the end of its row
                // and mark the last column.
                AlignLeft(stack, newStackWidth);
                // Example of the right case: [1, 2, 3] and [4, 5, +] become [1, 2, 3, empty] and
                // [4, 5, +, empty]. The move gives [4, 5, empty, +], and column 3 is marked.
                MoveOperator(row, placement);
                MarkOperatorColumn(stack, newStackWidth - 1 /* zero-based index */);
            }
        }

        /// <summary>
        /// Determines whether the given column is a numeric column (column consisting only of numbers, and empty cells). 
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="columnIndex">The index of the column to check.</param>
        /// <returns>true, if the given column is a numeric column; otherwise false.</returns>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        private static bool IsNumericColumn(Element stack, int columnIndex)
        {
            #region Code Contracts

            if (stack == null) { return false; }
            if (stack.childCount < 1) { throw new System.Exception("Unexpected empty stack."); }
            if (columnIndex < 0) { throw new System.Exception("Invalid column index."); }

            #endregion

            foreach (Element child in stack)
            {
                // Only stack rows decide whether a column is numeric. Carry rows are ignored here
                // but do count in IsNonNumericColumn.
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    // Every stack row is indexed at a column below the first child's width, so the
                    // rows must be equally wide at this point.
                    var element = row[columnIndex];

                    // As soon as we find a cell that is not a number or empty, we
                    // know a numeric column will NEVER be found.
                    if (element.type != ElementType.StackEmptyColumn)
                    {
                        if (element.type != ElementType.Number) { return false; }
                        if (element.text != null)
                        {
                            // A Number cell with null text passes. Otherwise the text must be one
                            // or more \d digits, which in .NET regex also matches non-ASCII
                            // decimal digits. A decimal point cell fails, so its column is not
                            // marked by this loop.
                            if (!Regex.IsMatch(element.text ?? string.Empty, @"^\d+$")) { return false; }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the given column is not a numeric column (column containing no digits). 
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="columnIndex">The index of the column to check.</param>
        /// <returns>true, if the given column is not a numeric column; otherwise false.</returns>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        private static bool IsNonNumericColumn(Element stack, int columnIndex)
        {
            #region Code Contracts

            if (stack == null) { return false; }
            if (stack.childCount < 1) { throw new System.Exception("Unexpected empty stack."); }
            if (columnIndex < 0) { throw new System.Exception("Invalid column index."); }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    var row = child;
                    var element = row[columnIndex];

                    // As soon as we find a cell that is a number, we know a non-numeric column will NEVER be found.
                    if (element.type != ElementType.StackEmptyColumn)
                    {
                        if (element.type == ElementType.Number)
                        {
                            // Null text is tested as empty, so it never blocks the non-numeric
                            // verdict; only an all-digit Number cell does.
                            if (Regex.IsMatch(element.text ?? string.Empty, @"^\d+$")) { return false; }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Marks every cell in the given column of the stack as being in a numeric column.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <param name="columnIndex">The index of the column to mark.</param>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        private static void MarkColumnAsNumeric(Element stack, int columnIndex)
        {
            #region Code Contracts

            if (stack == null) { return; }
            if (stack.childCount < 1) { throw new System.Exception("Unexpected empty stack."); }
            if (columnIndex < 0) { throw new System.Exception("Invalid column index."); }

            #endregion

            // A column beyond the width of the stack has nothing to mark.
            if (columnIndex >= stack[0].childCount) { return; }

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    child[columnIndex].data.IsStackNumericColumn = true;
                }
            }
        }

        /// <summary>
        /// Calls MarkColumnAsNumeric(stack, columnIndex) with every numeric column of stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <exception cref="System.Exception">Occurs if a rule regarding arguments passing is broken.</exception>
        /// <remarks>
        /// StackOrganizer.MarkNumericColumns iterates over the entire stack and determines
        /// for each stack item whether it is a numeric column or a non-numeric column. 
        /// If it is neither it will throw an InvalidStackColumnAlignmentException.
        /// </remarks>
        private static void MarkNumericColumns(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            // The first child's cell count is taken as the width of every row and carry row.
            var width = stack[0].childCount;
            for (var i = 0; i < width; i++)
            {
                // A column made only of empty cells passes this test first, so it is marked
                // numeric rather than being left as non-numeric.
                if (IsNumericColumn(stack, i))
                {
                    MarkColumnAsNumeric(stack, i);
                    continue;
                }

                if (IsNonNumericColumn(stack, i))
                {
                    // Non-numeric columns are left unmarked.
                    continue;
                }

                // If we did not find a stack row that matched the conditions for IsNumericColumn
                // and for IsNonNumericColumn, this implies we are dealing with a table (such as
                // a long division problem) that does NOT have predictable columns, within which
                // there may be empty cells, and hence we cannot reliably process the stack rows
                // in this table. We therefore throw an exception so that TryMarkNumericColumns
                // can catch it and this table is processed without numeric columns.
                throw new InvalidStackColumnAlignmentException();
            }

            // Take the post-column alignment decimal column and mark it beucase it might need
            // to be a numeric column, even if it's empty for a particular row.
            var decimalPointColumn = GetPostAlignedStackDecimalColumn(stack);
            // The decimal point column fails IsNumericColumn but passes IsNonNumericColumn, so it
            // is marked only here. With no decimal point in any row, the index lies past the last
            // column and nothing is marked.
            MarkColumnAsNumeric(stack, decimalPointColumn);
        }

        /// <summary>
        /// Clears the IsStackNumericColumn flag of every cell of each row 
        /// for the entirety of the given stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void UnmarkAllColumnsAsNumeric(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRowOrCarries(child))
                {
                    var stackRow = child;
                    foreach (Element cell in stackRow)
                    {
                        cell.data.IsStackNumericColumn = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the numeric columns. Wraps MarkNumericColumns in a try-catch block 
        /// that will catch unpredictable tables such as long division ones.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <exception cref="System.Exception">Occurs if stack is null.</exception>
        private static void TryMarkNumericColumns(Element stack)
        {
            try
            {
                MarkNumericColumns(stack);
            }
            catch (InvalidStackColumnAlignmentException)
            {
                if (stack == null) { throw new Exception("stack parameter to StackOrganizer.TryMarkNumericColumns was null."); }
                // The exception can come after earlier columns were already marked. Every flag is
                // therefore cleared, so the stack is left with no numeric columns rather than a
                // partial set.
                UnmarkAllColumnsAsNumeric(stack);
            }
        }

        /// <summary>
        /// Gets the next element that has its IsStackNumericColumn boolean flag set to true.
        /// </summary>
        /// <param name="row">An element row, that is presumably from a StackedFrac element.</param>
        /// <param name="startingColumnIndex">The column index to start iterating from.</param>
        /// <returns>The next element that has its IsStackNumericColumn boolean flag set to true.</returns>
        private static Element GetNextNumericColumn(Element row, int startingColumnIndex)
        {
            #region Code Contracts

            if (row == null) { return null; }
            if (startingColumnIndex < 0) { throw new System.Exception("Invalid starting column index."); }

            #endregion

            // The search starts strictly after startingColumnIndex, so the crossed-out cell itself
            // is never returned.
            for (int i = startingColumnIndex + 1; i < row.childCount; i++)
            {
                var child = row[i];
                if (child.data.IsStackNumericColumn)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Marks the carries, borrows, and crossouts for the given stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void MarkCarriesBorrowsAndCrossouts(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            // The last child is never examined as a carry row, which keeps stack[i + 1] below in
            // range.
            var rowCount = stack.childCount - 1;
            for (var i = 0; i < rowCount; i++)
            {
                var stackRow = stack[i];
                if (stackRow.type == ElementType.StackCarries)
                {
                    for (var j = 0; j < stackRow.childCount; j++)
                    {
                        var carryRowCell = stackRow[j];

                        // Mark cells that have no content as empty.
                        if (carryRowCell.childCount < 1 && carryRowCell.text == null)
                        {
                            // Emptiness is decided before the crossout test, so a crossed-out
                            // carry with no content still ends up as StackChangedValue.
                            carryRowCell.type = ElementType.StackEmptyColumn;
                        }

                        // Handle cells that have the crossout property.
                        if (carryRowCell.data.Crossout == Crossout.Yes)
                        {
                            carryRowCell.data.Crossout = Crossout.No;
                            carryRowCell.type = ElementType.StackChangedValue;

                            var elementRow = stack[i + 1];
                            if (ElementTypeGroups.IsStackRow(elementRow))
                            {
                                // The crossout moves from the carry cell to the cell in the same
                                // column of the row directly beneath. This relies on the rows
                                // having equal widths by now. If a line or another carry row
                                // follows instead, the crossout flag is cleared and set nowhere.
                                var cellToCrossOut = elementRow[j];
                                cellToCrossOut.data.Crossout = Crossout.Yes;

                                // Find the next column in the carry row that is a numeric column
                                // (i.e. a number or empty cell) and mark as a borrow.
                                var nextNumericColumn = GetNextNumericColumn(stackRow, j);
                                if (nextNumericColumn != null)
                                {
                                    // Only the nearest numeric column to the right in the carry
                                    // row becomes the borrow, and its type is replaced whatever it
                                    // held. If no numeric column remains to the right, no borrow
                                    // is marked.
                                    nextNumericColumn.type = ElementType.StackBorrow;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the column positions of each column cell, starting from the decimal points,
        /// for the given stack row.
        /// </summary>
        /// <param name="row">A stack row (or carry row) from a stack.</param>
        /// <param name="decimalPointIndex">The index of the decimal point.</param>
        /// <remarks>Given that all concepts in a column should eventually be
        /// related to each other, we take this opportunity to pass along the 
        /// count and index properties to each column cell that is numeric. 
        /// This should make it easy to align cells without having to parse
        /// a row again since we can just reference the respective properties. 
        /// </remarks>
        private static void SetColumnPositionsFromDecimalPoint(Element row, int decimalPointIndex)
        {
            #region Code Contracts

            if (row == null) { return; }
            if (!ElementTypeGroups.IsStackRowOrCarries(row)) { return; }

            #endregion

            // Assign positive positions to all cells that are before the decimal point.
            var index = 0;
            for (var i = decimalPointIndex - 1; i >= 0; i--)
            {
                var cell = row[i];
                if (cell.data.IsStackNumericColumn)
                {
                    index++;
                    // Cells left of the decimal point are numbered 1, 2, 3 moving outward, and
                    // cells right of it -1, -2 moving outward. Only numeric cells consume a
                    // number, and the decimal cell itself gets none. Example: [1, 2, ., 5] with
                    // decimal index 2 gives 2, 1, none, -1.
                    cell.data.StackColumnRelativeToDecimal = index;
                }
            }

            // Assign negative positions to all cells that
            // occur after the decimal point.
            index = 0;
            // When decimalPointIndex equals the row width (no decimal point), every numeric cell
            // was numbered by the first loop and this loop does nothing.
            for (var i = decimalPointIndex + 1; i < row.childCount; i++)
            {
                var cell = row[i];
                if (cell.data.IsStackNumericColumn)
                {
                    index--;
                    cell.data.StackColumnRelativeToDecimal = index;
                }
            }
        }

        /// <summary>
        /// Add the stack row shift to each of the immediate children of the parent.
        /// </summary>
        /// <param name="parent">An element whose immediate children are stack rows.</param>
        private static void SetStackPositionForChildElements(Element parent)
        {
            #region Code Contracts

            if (parent == null) { throw new System.Exception("Expect parent not to be null."); }

            #endregion
            var positionShift = parent.data.StackRowAdjustPosition;
            foreach (Element child in parent)
            {
                if (positionShift != 0)
                {
                    var pos = child.data.StackRowAdjustPosition;
                    pos += positionShift;
                    child.data.StackRowAdjustPosition = pos;
                }

                if (child.type == ElementType.StackGroup)
                {
                    // Recursion happens after the child's own position has been updated. A nested
                    // group therefore passes down its own position plus every enclosing offset.
                    // Example: outer position 1 and inner group position 2 give the inner rows +3.
                    SetStackPositionForChildElements(child);
                }
            }
        }

        /// <summary>
        /// Add the stack row shift to each of the immediate children of the parent.
        /// </summary>
        /// <param name="parent">An element whose immediate children are stack rows.</param>
        private static void SetStackShiftForChildElements(Element parent)
        {
            #region Code Contracts

            if (parent == null) { throw new System.Exception("Expect parent not to be null."); }

            #endregion

            var shift = parent.data.StackRowShift;
            var shiftSum = 0;
            foreach (Element child in parent)
            {
                if (shift != 0)
                {
                    var pos = child.data.StackRowAdjustPosition;
                    // Each child is offset by the running total of the earlier shifts, not by its
                    // own shift. With a group shift of 2, the children get +0, +2 and +4 in order,
                    // and lines and nested groups also take a slot in that sequence.
                    pos += shiftSum;
                    child.data.StackRowAdjustPosition = pos;
                    shiftSum += shift;
                }

                if (child.type == ElementType.StackGroup)
                {
                    SetStackShiftForChildElements(child);
                }
            }
        }

        /// <summary>
        /// Removes groups elements from the given element's children.
        /// </summary>
        /// <param name="parent">An element whose immediate children are stack rows.</param>
        private static void RemoveGroups(Element parent)
        {
            #region Code Contracts

            if (parent == null) { return; }

            #endregion

            // The children are copied out first because RemoveAllChildren empties the same
            // collection that is being rebuilt.
            var originalChildren = new List<Element>();
            foreach (Element child in parent)
            {
                originalChildren.Add(child);
            }

            parent.RemoveAllChildren();

            foreach (var child in originalChildren)
            {
                if (child.type != ElementType.StackGroup)
                {
                    parent.AddChild(child);
                }
                else
                {
                    // Nested groups are flattened first, so their rows replace the group in
                    // document order and the group element itself is dropped.
                    RemoveGroups(child);

                    foreach (Element groupChild in child)
                    {
                        parent.AddChild(groupChild);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the row and column positions and counts for the 
        /// rows and cells of the given stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void PopulateStackData(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            // Calculate the decimal column's index first, and the column count for the stack.
            var decimalColumn = GetPostAlignedStackDecimalColumn(stack);
            // One decimal column is computed for the whole stack and applied to every row. A row
            // without its own decimal point is still numbered from the shared column.
            var stackColumnCount = 0;

            // Assign row index and row count, and decimal column position for each row.
            for (var i = 0; i < stack.childCount; i++)
            {
                var child = stack[i];

                // This infortmation is useful to know for knowing when a table row is the
                // first row, the last row, or even between the first and last row.
                child.data.StackRowIndex = i + 1;
                // Indexes are 1-based and count every child, lines included. Example: carries,
                // row, row, line, row give StackRowIndex 1 to 5, each with StackRowCount 5.
                child.data.StackRowCount = stack.childCount;

                // Keep track of how many columns we have seen so far from each row.
                // We'll use the largest count value as the column count for the stack.
                SetColumnPositionsFromDecimalPoint(child, decimalColumn);
                // Only rows and carry rows receive column positions; other children return
                // unchanged from that call. The stack's column count is the widest child.
                stackColumnCount = Math.Max(stackColumnCount, child.childCount);

                // Assign the column count and column index for each cell.
                for (int j = 0; j < child.childCount; j++)
                {
                    var cell = child[j];

                    // As with the tow-level StackRowIndex and StackRowCount properties,
                    // this infortmation is useful to know if a column is the first column, 
                    // is between, or is the last column.
                    cell.data.StackColumnIndex = j + 1;
                    // StackColumnCount on a cell is its own row's width, which differs from the
                    // stack's StackColumnCount if rows are unequal.
                    cell.data.StackColumnCount = child.childCount;

                    // For easier, more straigtforward processing of the cell data,
                    // we also keep track of the row itself and the row count as well.
                    cell.data.StackRowIndex = i + 1;
                    cell.data.StackRowCount = stack.childCount;
                }
            }

            // Assign the row count and column count to the stack itself.
            stack.data.StackRowCount = stack.childCount;
            stack.data.StackColumnCount = stackColumnCount;
        }

        /// <summary>
        /// Assigns every row of the given stack with a ElementaryMathRowType value
        /// of ElementaryMathRowType.Addend, and assigns the final row as
        /// Sum (since StackLines dictate the final stack row after an addend
        /// stack row). Note that, because the majority of this operation
        /// are assumptions made on tables with predictable stacked frac
        /// column tables, we end up with no error messaging here, 
        /// because the code that makes the guesses
        /// as which stack operation is being performed should already 
        /// do its business ahead of time.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AssignTypesForAddition(Element stack)
        {
            #region Code Contracts

            // Note: Contract.Requires is best used in public methods,
            // not private methods. We should trust the caller that they are
            // honoring the invariants that the contracts set forth.
            if (stack == null) { return; }

            #endregion

            var lastRowType = ElementaryMathRowType.Addend;

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    child.data.ElementaryMathRowType = lastRowType;
                }
                else
                {
                    if (child.type == ElementType.StackLine)
                    {
                        // Example: 12, +34, line, 46 gives Addend, Addend, Sum. Every stack row
                        // after any line is Sum.
                        lastRowType = ElementaryMathRowType.Sum;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns every row of the given stack with a ElementaryMathRowType value
        /// of ElementaryMathRowType.Minuend, and assigns the final row as
        /// Difference (since StackLines dictate the final stack row after an 
        /// minuend/subtrahend stack row). Note that, because the majority 
        /// of this operation are assumptions made on tables with predictable 
        /// stacked frac column tables, we end up with no error messaging 
        /// here, because the code that makes the guesses
        /// as which stack operation is being performed should already 
        /// do its business ahead of time.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AssignTypesForSubtraction(Element stack)
        {
            #region Code Contracts

            // Note: Contract.Requires is best used in public methods,
            // not private methods. We should trust the caller that they are
            // honoring the invariants that the contracts set forth.
            if (stack == null) { return; }

            #endregion

            var lastRowType = ElementaryMathRowType.Minuend;

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    row.data.ElementaryMathRowType = lastRowType;
                    if (lastRowType == ElementaryMathRowType.Minuend)
                    {
                        // Only the first stack row is Minuend, every later row above the line is
                        // Subtrahend, and all rows below a line are Difference. Example: 52, -17,
                        // line, 35.
                        lastRowType = ElementaryMathRowType.Subtrahend;
                    }
                }
                else
                {
                    if (child.type == ElementType.StackLine)
                    {
                        lastRowType = ElementaryMathRowType.Difference;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns every row of the given stack with a ElementaryMathRowType value
        /// of ElementaryMathRowType.Factor, and assigns the final row as
        /// either Addend or Product (since StackLines dictate the final stack row 
        /// after an factor stack row). Note that, because the majority of this
        /// operation are assumptions made on tables with predictable stacked 
        /// frac column tables, we end up with no error messaging here, 
        /// because the code that makes the guesses
        /// as which stack operation is being performed should already 
        /// do its business ahead of time.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        /// <remarks>Because longhand multiplication is two-part stack operation,
        /// we need to double check that multiple horizontal lines don't occur.
        /// For example, 12 x 23 gives the partial products 36 and 240, and the product 276.
        /// If we see a stackline with
        /// ElementaryMathRowType.Factor, we set the type to .Addend, and any
        /// stackline after that gets ElementaryMathRowType.Product.</remarks>
        private static void AssignTypesForMultiplication(Element stack)
        {
            #region Code Contracts

            // Note: Contract.Requires is best used in public methods,
            // not private methods. We should trust the caller that they are
            // honoring the invariants that the contracts set forth.
            if (stack == null) { return; }

            #endregion

            var lastRowType = ElementaryMathRowType.Factor;

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    row.data.ElementaryMathRowType = lastRowType;
                }
                else
                {
                    if (child.type == ElementType.StackLine)
                    {
                        if (lastRowType == ElementaryMathRowType.Factor)
                        {
                            // Example from the remarks: 12 and 23 are Factor, and 36 and 240 after
                            // the first line are Addend.
                            lastRowType = ElementaryMathRowType.Addend;
                        }
                        else
                        {
                            // 276 after the second line is Product, and further lines keep
                            // Product. With a single line, the rows below it stay Addend, never
                            // Product.
                            lastRowType = ElementaryMathRowType.Product;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns every row of the given stack with a ElementaryMathRowType value
        /// of ElementaryMathRowType.Divisor.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AssignTypesForDivisor(Element stack)
        {
            #region Code Contracts

            // Note: Contract.Requires is best used in public methods,
            // not private methods. We should trust the caller that they are
            // honoring the invariants that the contracts set forth.
            if (stack == null) { return; }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    // Every stack row gets the same type; lines do not change it.
                    row.data.ElementaryMathRowType = ElementaryMathRowType.Divisor;
                }
            }
        }

        /// <summary>
        /// Assigns the first row of the given stack with a ElementaryMathRowType value
        /// of ElementaryMathRowType.Dividend, and the other rows with DividendOperation.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AssignTypesForDividend(Element stack)
        {
            #region Code Contracts

            // Note: Contract.Requires is best used in public methods,
            // not private methods. We should trust the caller that they are
            // honoring the invariants that the contracts set forth.
            if (stack == null) { return; }

            #endregion

            var lastRowType = ElementaryMathRowType.Dividend;

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    row.data.ElementaryMathRowType = lastRowType;

                    // Only the first stack row is Dividend; every later stack row is
                    // DividendOperation, lines having no effect.
                    if (lastRowType == ElementaryMathRowType.Dividend)
                    {
                        lastRowType = ElementaryMathRowType.DividendOperation;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns every row of the given stack with a ElementaryMathRowType value
        /// of ElementaryMathRowType.Quotient.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AssignTypesForQuotient(Element stack)
        {
            #region Code Contracts

            // Note: Contract.Requires is best used in public methods,
            // not private methods. We should trust the caller that they are
            // honoring the invariants that the contracts set forth.
            if (stack == null) { return; }

            #endregion

            foreach (Element child in stack)
            {
                if (ElementTypeGroups.IsStackRow(child))
                {
                    var row = child;
                    row.data.ElementaryMathRowType = ElementaryMathRowType.Quotient;
                }
            }
        }

        /// <summary>
        /// Analyzes and assigns operation-specific type data for all the 
        /// stack rows in the given stack.
        /// </summary>
        /// <param name="stack">An element representing the StackedFrac content of an MathML XmlNode.</param>
        private static void AnalyzeAndAssignOperationSpecificTypesForStackRows(Element stack)
        {
            #region Code Contracts

            if (stack == null) { return; }

            #endregion

            // Since for division and long division a StackedFrac cluster is loosely
            // used at best to describe what they are doing, in these cases we do not
            // attempt to guess what kind of row should appear at which index, we
            // simply check the ElementaryMathRowType for the stack and assign
            // the corresponding types to the rows
            // if the type is anything other than unknown.
            if (stack.data.ElementaryMathRowType != ElementaryMathRowType.Unknown)
            {
                if (stack.data.ElementaryMathRowType == ElementaryMathRowType.Divisor)
                {
                    AssignTypesForDivisor(stack);
                }
                else if (stack.data.ElementaryMathRowType == ElementaryMathRowType.Dividend)
                {
                    AssignTypesForDividend(stack);
                }
                else if (stack.data.ElementaryMathRowType == ElementaryMathRowType.Quotient)
                {
                    AssignTypesForQuotient(stack);
                }

                // Once we no longer need to track the ElementaryMathRowType property for 
                // this stack, reset it's value to Unknown for invariance purposes.
                stack.data.ElementaryMathRowType = ElementaryMathRowType.Unknown;

                // The stack-level type is set before Organize and cleared in every branch. Values
                // other than the three division types are cleared too, and no row types are
                // assigned for them.
                return;
            }

            // For the addition, subtraction, and multiplication, use the operator
            // to deduct which operation we are processing and assign the ElementaryMathRowType
            // to the stack rows.
            var operatorText = GetOperatorText(stack);
            // With no operator at an end of the operator row, all rows keep the type they already
            // had.
            if (operatorText == null) { return; }

            if (operatorText == "+")
            {
                AssignTypesForAddition(stack);
            }
            else if (operatorText == "-")
            {
                // The comparison is exact: "-" is the ASCII hyphen-minus and "×" is U+00D7.
                // Another minus sign such as U+2212, or a different times sign, leaves the rows
                // unassigned.
                AssignTypesForSubtraction(stack);
            }
            else if (operatorText == "×")
            {
                AssignTypesForMultiplication(stack);
            }
        }

        /// <summary>
        /// An exception thrown when the columns of a stack cannot be classified
        /// as numeric or non-numeric, so that the stack is processed without
        /// numeric columns.
        /// </summary>
        private class InvalidStackColumnAlignmentException : System.Exception
        {
            /// <summary>
            /// Thrown only by MarkNumericColumns and caught only by TryMarkNumericColumns.
            /// </summary>
            public InvalidStackColumnAlignmentException() : base("Invalid stack column alignment") { }
        }

        /// <summary>An enumeration describing the type of alignment to apply to a StackedFrac table.</summary>
        private enum StackAlignment
        {
            /// <summary>
            /// Decimal is the first member, so default(StackAlignment) is Decimal.
            /// </summary>
            Decimal, // Default per the spec
            Left,
            Right,
            Center
        }
    }
}
