/*
 * Builds ordered lists of page items of one kind (form controls, headings or links) for the Ace
 * collections interface, each list holding a caret marker where the current range sits. The public
 * entry dispatches by element type. Links and form controls become a UI Automation condition and
 * are searched among the descendants of the outermost ancestor of the range's enclosing element.
 * Headings are found by walking format runs and keeping those with a heading style. Both paths put
 * the caret marker before the first item whose end is at or after the start of m_range, or append
 * it last.
 */
using Interop.Ace;
using UIAExtensions;
using System;


namespace Edge
{
    /// <summary>
    /// Describes collections of content in the web page.
    /// </summary>
    public class Collections
        : Find, Interop.Ace.IAceCollections
    {
        /// <summary>
        /// Gets the collections services.
        /// </summary>
        /// <param name="range">The search start range.</param>
        /// <param name="textPattern">The text pattern.</param>
        public Collections(Interop.UIAutomation.IUIAutomationTextRange3 range, Interop.UIAutomation.IUIAutomationTextPattern textPattern)
            : base(range, textPattern)
        {
        }

        public Interop.Ace.IAceCollection GetElementCollection(Interop.Ace.Ace_ElementTypeID elementID)
        {
            // Every exception from the lookup, including the throws from the null checks below, is
            // swallowed, so callers get null instead.
            try
            {
                return GetElementCollectionInternal(elementID);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private Interop.Ace.IAceCollection GetElementCollectionInternal(Interop.Ace.Ace_ElementTypeID elementID)
        {
            switch (elementID)
            {
                case Interop.Ace.Ace_ElementTypeID.Ace_Element_FormControls:
                {
                    return GetFormControlCollection();
                }
                case Interop.Ace.Ace_ElementTypeID.Ace_Element_Heading:
                {
                    return GetHeadingCollection();
                }
                case Interop.Ace.Ace_ElementTypeID.Ace_Element_Link:
                {
                    return GetElementCollection(UIAConstants.UIAControlType.Hyperlink);
                }
                default:
                {
                    // Element types other than these three have no collection.
                    return null;
                }
            }
        }

        private Interop.Ace.IAceCollection GetElementCollection(UIAConstants.UIAControlType controlType)
        {
            UIAConditions.UIACondition condition = NavServices.CreateConditionFromControlType(controlType);
            return GetElementCollection(condition);
        }

        private Interop.Ace.IAceCollection GetElementCollection(UIAConditions.UIACondition condition)
        {
            if (condition == null)
            {
                throw new System.Exception("GetElementCollection expected 'condition' not to be null");
            }
            // Unwraps the UI Automation condition for the overload that does the search.
            return GetElementCollection(condition.Value);
        }

        private Interop.Ace.IAceCollection GetElementCollection(Interop.UIAutomation.IUIAutomationCondition condition)
        {
            if (condition == null)
            {
                throw new System.Exception("GetElementCollection expected 'condition' not to be null");
            }
            // Searching from the furthest ancestor rather than the enclosing element covers
            // everything under the outermost element, not just the caret's own subtree.
            Interop.UIAutomation.IUIAutomationElement ancestor = NavServices.GetFurthestAncestor(m_range.GetEnclosingElementOrThrow());
            if (ancestor == null)
            {
                throw new System.Exception("GetElementCollection expected 'ancestor' not to be null");
            }

            // The cache request fetches invoke availability, keyboard focusability and the Invoke
            // pattern along with each result.
            Interop.UIAutomation.IUIAutomationCacheRequest cacheRequest = ContentGenerator.CreateCacheRequest();
            cacheRequest.AddProperties(new UIAConstants.UIAPropertyID[]
            {
                UIAConstants.UIAPropertyID.IsInvokePatternAvailable,
                UIAConstants.UIAPropertyID.IsKeyboardFocusable,
            });
            cacheRequest.AddPattern(UIAConstants.UIAPatternID.Invoke);

            // Find instances of this control type:
            Interop.UIAutomation.IUIAutomationElementArray results = NavServices.GetDescendants(ancestor, condition, cacheRequest);
            if (results == null)
            {
                return null;
            }
            // An empty match list gives null rather than a collection holding only the caret,
            // unlike the heading path.
            if (results.Length < 1)
            {
                return null;
            }
            // Our first match for the current element is the element the caret is on.

            var elementCollection = new ElementCollection(this);
            bool caretAdded = false;
            foreach (Interop.UIAutomation.IUIAutomationElement e in results.Iterate())
            {
                // Example: for matches A, B and C with the caret between A and B, A ends before
                // m_range starts and is added plain. B's end compares at or after that start, so
                // the caret goes in first, giving A, caret, B, C. The caretAdded flag keeps this
                // to one marker.
                if ((!caretAdded) && (NavServices.RangeFromChildOrThrow(m_textPattern, e).CompareEndToStart(this.m_range) >= 0))
                {
                    elementCollection.AddCaret();
                    caretAdded = true;
                }
                elementCollection.Add(e);
            }
            // No match ends at or after the caret, so the marker goes after the last item.
            if (!caretAdded)
            {
                elementCollection.AddCaret();
            }

            return elementCollection;
        }

        private Interop.Ace.IAceCollection GetHeadingCollection()
        {
            Interop.UIAutomation.IUIAutomationTextRange3 range = m_range.CloneOrThrow();
            // The clone is widened to the document and then to a format unit, giving the run-sized
            // range that the walk below moves along.
            range.ExpandToEnclosingUnit(Interop.UIAutomation.TextUnit.TextUnit_Document);
            range.ExpandToEnclosingUnit(Interop.UIAutomation.TextUnit.TextUnit_Format);
            var styleCollection = new StyleCollection(this);
            int moveCount = 0;
            bool caretAdded = false;
            // moveCount starts at 0, so the first pass tests the starting run without moving.
            // After that, each pass moves one format run. The loop ends when Move returns fewer
            // units than asked, which happens at the end of the document.
            while (range.Move(Interop.UIAutomation.TextUnit.TextUnit_Format, moveCount) == moveCount)
            {
                moveCount = 1;
                UIAConstants.UIAStyleID? style = range.GetStyleID();
                // Runs whose style ID comes back null are skipped.
                if (style.HasValue)
                {
                    if (NavServices.IsHeadingStyle(style.Value))
                    {
                        // Headings follow the same caret rule as the element path.
                        if ((!caretAdded) && (range.CompareEndToStart(m_range) >= 0))
                        {
                            styleCollection.AddCaret();
                            caretAdded = true;
                        }
                        styleCollection.Add(range);
                    }
                }
            }
            // When there are no headings, a collection holding only the caret is still returned.
            if (!caretAdded)
            {
                styleCollection.AddCaret();
            }

            return styleCollection;
        }

        private Interop.Ace.IAceCollection GetFormControlCollection()
        {
            // This is what we're looking for:
            UIAConditions.UIACondition condition = NavServices.CreateFormControlCondition();
            // Form controls share the descendant search used for links.
            return GetElementCollection(condition);
        }
    }
}
