/*
 * Moves a text range between cells of a table through the UI Automation grid patterns. Each move
 * first finds the grid item around the current range. That is either the range's enclosing element
 * or the nearest ancestor exposing the GridItem pattern, fetched with its row, column, spans and
 * containing grid cached. A second cached fetch reads the grid's row and column counts. The target
 * cell is then looked up, and m_range, inherited from Actions, is moved onto the cell's text and
 * scrolled into view. The move methods and IsInTable turn every failure, including exceptions,
 * into false, while GetCell reports failure by throwing an HRESULT exception.
 */
using System;
using System.Linq;
using Interop.Ace;
using UIAExtensions;
using Interop.UIAutomation;

using System.Runtime.InteropServices;

namespace Edge
{
    public class TableNavigator : Actions, IAceTable, IAceTableNavigator
    {
        public TableNavigator(IUIAutomationTextRange3 range, IUIAutomationTextPattern textPattern) : base(range, textPattern)
        {
        }

        /// <summary>
        /// True when the range sits inside a grid item, either directly or through an ancestor; any
        /// exception counts as not in a table.
        /// </summary>
        public bool IsInTable()
        {
            try
            {
                return GetGridItemElement() != null;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the text of the whole cell that encloses the range, produced by GetText over a
        /// range built from the cell element.
        /// </summary>
        public byte[]? GetCell()
        {
            try
            {
                var cell = GetGridItemElement();
                if (cell == null)
                {
                    // This throw is raised inside the try and caught below, so it ends at the same
                    // E_FAIL throw after the catch as every other failure.
                    Marshal.ThrowExceptionForHR(unchecked((int)0x80004005)); // E_FAIL
                    return null;
                }

                var textPattern = cell.FindTextPattern();
                if (textPattern == null)
                {
                    throw new Exception("Expected text pattern not to be null");
                }

                var range = textPattern.RangeFromChildOrThrow(cell);
                return GetText(range);
            }
            catch (Exception)
            {
            }
            // Every failure path in GetCell ends here, so callers get an exception rather than a
            // null result.
            Marshal.ThrowExceptionForHR(unchecked((int)0x80004005)); // E_FAIL
            return null;
        }

        public bool MoveToNextColumn()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }

                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }

                // The next column starts after the current cell's span. For example, a cell at
                // column 1 spanning 2 columns gives 3, and in a grid with 3 columns 3 >= 3 returns
                // false.
                int nextColumn = gridItem.CachedColumn + gridItem.CachedColumnSpan;
                if (nextColumn >= grid.CachedColumnCount)
                {
                    return false;
                }

                // The row stays the current cell's own cached row index.
                var element = grid.GetItem(gridItem.CachedRow, nextColumn);
                if (element == null)
                {
                    return false;
                    
                }
                // The cell's range is built from its own text pattern. MoveToRange then moves
                // m_range itself, so later actions use the new cell. Passing 0 to ScrollIntoView
                // gives FALSE for its alignToTop flag.
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool MoveToPriorColumn()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // Stepping back ignores spans and just subtracts one. From column 0 this gives -1
                // and returns false.
                int prevColumn = gridItem.CachedColumn - 1;
                if (prevColumn < 0)
                {
                    return false;
                }

                var element = grid.GetItem(gridItem.CachedRow, prevColumn);
                if (element == null)
                {
                    return false;
                    
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool MoveToNextRow()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // For example, a cell at row 2 with row span 1 gives row 3. In a grid of 3 rows
                // that is out of range, so the method returns false.
                int nextRow = gridItem.CachedRow + gridItem.CachedRowSpan;
                if (nextRow >= grid.CachedRowCount)
                {
                    return false;
                }
                var element = grid.GetItem(nextRow, gridItem.CachedColumn);
                if (element == null)
                {
                    return false;
                    
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool MoveToPriorRow()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // From row 0 this gives -1, so there is no prior row and the method returns false.
                int prevRow = gridItem.CachedRow - 1;
                if (prevRow < 0)
                {
                    return false;
                }
                var element = grid.GetItem(prevRow, gridItem.CachedColumn);
                if (element == null)
                {
                    return false;
                    
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        public bool MoveToBeginningOfColumn()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // Row 0 of the current cell's column is the target.
                var element = grid.GetItem(0, gridItem.CachedColumn);
                if (element == null)
                {
                    return false;
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        public bool MoveToBeginningOfRow()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // Column 0 of the current cell's row is the target.
                var element = grid.GetItem(gridItem.CachedRow, 0);
                if (element == null)
                {
                    return false;
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        public bool MoveToEndOfColumn()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // A grid reporting 0 rows gives -1. The throw is caught below, so the caller just
                // sees false.
                int lastRow = grid.CachedRowCount - 1;
                if (lastRow < 0)
                {
                    throw new Exception("Row count from grid was invalid");
                }
                var element = grid.GetItem(lastRow, gridItem.CachedColumn);
                if (element == null)
                {
                    return false;
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool MoveToEndOfRow()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // A grid reporting 0 columns gives -1. As with rows, the throw ends in a false
                // result.
                int lastColumn = grid.CachedColumnCount - 1;
                if (lastColumn < 0)
                {
                    throw new Exception("Column count from grid was invalid");
                }
                var element = grid.GetItem(gridItem.CachedRow, lastColumn);
                if (element == null)
                {
                    return false;
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool MoveToFirstCell()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }

                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }

                // Goes to cell (0, 0) of the grid that contains the current cell.
                var element = grid.GetItem(0, 0);
                if (element == null)
                {
                    return false;
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool MoveToLastCell()
        {
            try
            {
                var gridItem = GetGridItem();
                if (gridItem == null)
                {
                    return false;
                }
                var grid = GetGrid(gridItem);
                if (grid == null)
                {
                    return false;
                }
                // Both counts are checked before the lookup, and either one being zero ends in
                // false through the catch.
                int lastColumn = grid.CachedColumnCount - 1;
                if (lastColumn < 0)
                {
                    throw new Exception("Column count from grid was invalid");
                }
                int lastRow = grid.CachedRowCount - 1;
                if (lastRow < 0)
                {
                    throw new Exception("Row count from grid was invalid");
                }
                var element = grid.GetItem(lastRow, lastColumn);
                if (element == null)
                {
                    return false;
                }
                var range = element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
                m_range.MoveToRange(range);
                m_range.ScrollIntoView(0);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the element that represents the current cell, with the GridItem cache already
        /// built. Callers then read Cached* values without further cross-process calls.
        /// </summary>
        private IUIAutomationElement? GetGridItemElement()
        {
            // Works on a clone so that expanding it leaves m_range where it was.
            var expandRange = m_range.Clone() as IUIAutomationTextRange3;
            if (expandRange == null)
            {
                throw new Exception("Expected range not to be null");
            }

            // Resizes the range to a single character, so the enclosing element is the one holding
            // that character.
            expandRange.ExpandToEnclosingUnit(TextUnit.TextUnit_Character);
            var cacheRequest = GetGridItemCacheRequest();

            // Uses the grid-item cache request so the returned element carries the pattern and
            // properties later read from the cache.
            var element = expandRange.GetEnclosingElementBuildCache(cacheRequest);
            if (element == null)
            {
                throw new Exception("Expected enclosing element not to be null");
            }

            if (element.IsGridItemPatternAvailable())
            {
                return element;
            }

            // The condition matches elements that expose GridItem, so a walker built from it skips
            // every ancestor that does not.
            var conditions = Position.m_UIA.CreatePropertyCondition((int)UIAConstants.UIAPropertyID.IsGridItemPatternAvailable, true);
            if (conditions == null)
            {
                return null;
            }

            var walker = Position.m_UIA.CreateTreeWalker(conditions);
            if (walker == null)
            {
                return null;
            }

            // Returns the nearest matching ancestor and fills its cache from the same request. A
            // null result means the range is not inside any table cell.
            var gridElementFromWalk = walker.GetParentElementBuildCache(element, cacheRequest);
            if (gridElementFromWalk == null)
            {
                return null;
            }

            return gridElementFromWalk;
        }

        private IUIAutomationGridItemPattern? GetGridItem()
        {
            var element = GetGridItemElement();
            if (element == null)
            {
                return null;
            }

            // The cached pattern is available only because the element was fetched with the
            // GridItem pattern requested. The as-cast yields null if the object is not a grid item
            // pattern.
            return element.GetCachedPattern((int)UIAConstants.UIAPatternID.GridItem) as IUIAutomationGridItemPattern;
        }

        /// <summary>
        /// The containing grid comes from the grid item's cached property. Its row and column
        /// counts are not in that cache, so a separate request fetches them before the Grid pattern
        /// is read.
        /// </summary>
        static private IUIAutomationGridPattern? GetGrid(IUIAutomationGridItemPattern gridItem)
        {
            if (gridItem == null)
            {
                throw new Exception("Expected grid item not to be null");
            }

            var gridElement = gridItem.CachedContainingGrid;
            if (gridElement == null)
            {
                throw new Exception("Expected grid element not to be null");
            }

            var cacheRequest = GetGridCacheRequest();
            if (cacheRequest == null)
            {
                throw new Exception("Expected cache request not to be null");
            }

            var cachedGridElement = gridElement.BuildUpdatedCache(cacheRequest);
            if (cachedGridElement == null)
            {
                throw new Exception("Expected cached grid element not to be null");
            }

            return cachedGridElement.GetCachedPattern((int)UIAConstants.UIAPatternID.Grid) as IUIAutomationGridPattern;
        }

        /// <summary>
        /// These properties are the ones the move methods read as CachedRow, CachedColumn,
        /// CachedRowSpan, CachedColumnSpan and CachedContainingGrid. Dropping one would make that
        /// read fail, which the callers turn into false.
        /// </summary>
        static private IUIAutomationCacheRequest? GetGridItemCacheRequest()
        {
            var cacheRequest = Position.m_UIA.CreateCacheRequest();
            if (cacheRequest == null)
            {
                throw new Exception("Expected cache request not to be null");
            }

            cacheRequest.AddPattern(UIAConstants.UIAPatternID.GridItem);
            cacheRequest.AddProperties(
            [
                UIAConstants.UIAPropertyID.IsGridItemPatternAvailable,
                UIAConstants.UIAPropertyID.GridItemColumn,
                UIAConstants.UIAPropertyID.GridItemColumnSpan,
                UIAConstants.UIAPropertyID.GridItemRow,
                UIAConstants.UIAPropertyID.GridItemRowSpan,
                UIAConstants.UIAPropertyID.GridItemContainingGrid,
            ]);

            return cacheRequest;
        }

        /// <summary>
        /// Supplies the counts that the move methods use for bounds checks and for the last-row and
        /// last-column targets.
        /// </summary>
        static private IUIAutomationCacheRequest? GetGridCacheRequest()
        {
            var cacheRequest = Position.m_UIA.CreateCacheRequest();
            if (cacheRequest == null)
            {
                throw new Exception("Expected cache request not to be null");
            }

            cacheRequest.AddPattern(UIAConstants.UIAPatternID.Grid);
            cacheRequest.AddProperties(
            [
                UIAConstants.UIAPropertyID.GridColumnCount,
                UIAConstants.UIAPropertyID.GridRowCount,
            ]);

            return cacheRequest;
        }
    };
}
