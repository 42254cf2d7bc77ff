/*
 * Moves a caret text range to the next or previous element of a requested kind in a UI Automation
 * document, for quick navigation. The public members turn an element type ID into either a UIA
 * condition search or a heading search. A condition search collects the matching descendants of
 * the furthest ancestor of the caret's enclosing element. It maps each one to a text range through
 * the enclosing element's text pattern and picks the first one past the caret. Heading searches
 * instead step the caret through format runs and read each run's style ID. Every successful move
 * rewrites the inherited m_range in place, so later calls start from the new position.
 */
using Interop.Ace;
using Interop.UIAutomation;
using System;
using UIAExtensions;

namespace Edge
{
    /// <summary>
    /// Adds element, heading, list and region navigation on top of TableNavigator. It reads and
    /// moves m_range, which this class does not declare and so inherits.
    /// </summary>
    public class QuickNav : TableNavigator, IAceQuickNav
    {
        /// <summary>
        /// The values are cast to int and used as the unit count for TextRange.Move. Heading
        /// searches compare Move's return value with that count to detect a boundary.
        /// </summary>
        private enum Direction
        {
            Forward = 1,
            Back = -1
        }

        #region Class Constructor

        /// <summary>
        /// Passes the caret range and its text pattern straight to TableNavigator; this class adds
        /// no state of its own.
        /// </summary>
        public QuickNav(IUIAutomationTextRange3 range, IUIAutomationTextPattern textPattern) : base(range, textPattern)
        {
        }

        #endregion

        #region IAceQuickNav Members

        /// <summary>
        /// Dispatches on the element type. Plain control types go through MoveToElement, and the
        /// other kinds use dedicated helpers. The catch block turns any exception into false,
        /// including the ones helpers throw for null conditions or a missing enclosing element. An
        /// ID with no case, such as one outside this switch, also falls through to false.
        /// </summary>
        public bool MoveToNextElement(Ace_ElementTypeID elementID)
        {
            try
            {
                switch (elementID)
                {
                    case Ace_ElementTypeID.Ace_Element_Button:     return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.Button);
                    case Ace_ElementTypeID.Ace_Element_Checkbox:   return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.CheckBox);
                    case Ace_ElementTypeID.Ace_Element_Combobox:   return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.ComboBox);
                    case Ace_ElementTypeID.Ace_Element_Edit:       return this.MoveToNextEdit();
                    case Ace_ElementTypeID.Ace_Element_FormControls: return this.MoveToNextFormControl();
                    case Ace_ElementTypeID.Ace_Element_Image:      return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.Image);
                    case Ace_ElementTypeID.Ace_Element_Heading:    return this.MoveToNextHeading();
                    case Ace_ElementTypeID.Ace_Element_Heading1:   return this.MoveToNextHeading1();
                    case Ace_ElementTypeID.Ace_Element_Heading2:   return this.MoveToNextHeading2();
                    case Ace_ElementTypeID.Ace_Element_Heading3:   return this.MoveToNextHeading3();
                    case Ace_ElementTypeID.Ace_Element_Heading4:   return this.MoveToNextHeading4();
                    case Ace_ElementTypeID.Ace_Element_Heading5:   return this.MoveToNextHeading5();
                    case Ace_ElementTypeID.Ace_Element_Heading6:   return this.MoveToNextHeading6();
                    case Ace_ElementTypeID.Ace_Element_Link:       return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.Hyperlink);
                    case Ace_ElementTypeID.Ace_Element_List:       return this.MoveToNextList();
                    case Ace_ElementTypeID.Ace_Element_Listbox:    return this.MoveToNextListbox();
                    case Ace_ElementTypeID.Ace_Element_ListItem:   return this.MoveToNextListItem();
                    case Ace_ElementTypeID.Ace_Element_RadioButton: return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.RadioButton);
                    case Ace_ElementTypeID.Ace_Element_Region:     return this.MoveToNextRegion();
                    case Ace_ElementTypeID.Ace_Element_Table:      return this.MoveToElement(Direction.Forward, UIAConstants.UIAControlType.Table);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Mirrors MoveToNextElement with Direction.Back and the Prior helpers, with the same
        /// rules: unknown IDs and any exception both give false.
        /// </summary>
        public bool MoveToPriorElement(Ace_ElementTypeID elementID)
        {
            try
            {
                switch (elementID)
                {
                    case Ace_ElementTypeID.Ace_Element_Button:     return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.Button);
                    case Ace_ElementTypeID.Ace_Element_Checkbox:   return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.CheckBox);
                    case Ace_ElementTypeID.Ace_Element_Combobox:   return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.ComboBox);
                    case Ace_ElementTypeID.Ace_Element_Edit:       return this.MoveToPriorEdit();
                    case Ace_ElementTypeID.Ace_Element_FormControls: return this.MoveToPriorFormControl();
                    case Ace_ElementTypeID.Ace_Element_Image:      return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.Image);
                    case Ace_ElementTypeID.Ace_Element_Heading:    return this.MoveToPriorHeading();
                    case Ace_ElementTypeID.Ace_Element_Heading1:   return this.MoveToPriorHeading1();
                    case Ace_ElementTypeID.Ace_Element_Heading2:   return this.MoveToPriorHeading2();
                    case Ace_ElementTypeID.Ace_Element_Heading3:   return this.MoveToPriorHeading3();
                    case Ace_ElementTypeID.Ace_Element_Heading4:   return this.MoveToPriorHeading4();
                    case Ace_ElementTypeID.Ace_Element_Heading5:   return this.MoveToPriorHeading5();
                    case Ace_ElementTypeID.Ace_Element_Heading6:   return this.MoveToPriorHeading6();
                    case Ace_ElementTypeID.Ace_Element_Link:       return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.Hyperlink);
                    case Ace_ElementTypeID.Ace_Element_List:       return this.MoveToPriorList();
                    case Ace_ElementTypeID.Ace_Element_Listbox:    return this.MoveToPriorListbox();
                    case Ace_ElementTypeID.Ace_Element_ListItem:   return this.MoveToPriorListItem();
                    case Ace_ElementTypeID.Ace_Element_RadioButton: return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.RadioButton);
                    case Ace_ElementTypeID.Ace_Element_Region:     return this.MoveToPriorRegion();
                    case Ace_ElementTypeID.Ace_Element_Table:      return this.MoveToElement(Direction.Back, UIAConstants.UIAControlType.Table);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the text of the element enclosing the caret, or null when NavServices finds no
        /// such range. It also returns null when GetText throws.
        /// </summary>
        public byte[]? GetElement()
        {
            var range = NavServices.GetRangeFromEnclosingElement(m_range);
            if (range == null)
            {
                return null;
            }

            try
            {
                return this.GetText(range);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the switch-based members, this has no catch, so exceptions thrown inside
        /// FindNextElement reach the caller.
        /// </summary>
        public Ace_MoveResult MoveToNextFocusableElement()
        {
            var condition = new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsKeyboardFocusable, true);
            // FindNextElement adds HasKeyboardFocus to its cache request, which is what makes
            // CachedHasKeyboardFocus below readable without another cross-process call.
            var result = this.FindNextElement(condition.Value);
            if (result == null)
            {
                return Ace_MoveResult.Ace_MoveFailed;
            }

            var element = result.Item1;
            // When the found element does not already hold focus, focus is moved to it and the
            // caret range is left as is. Only an element that already has focus causes the caret
            // to move.
            if (element.CachedHasKeyboardFocus == 0)
            {
                element.SetFocus();
                return Ace_MoveResult.Ace_MovedFocus;
            }

            var range = result.Item2;
            m_range.MoveToRange(range);
            // Forward moves pass false to EnsureVisible, while MoveToPriorFocusableElement passes
            // true.
            m_range.EnsureVisible(false);
            return Ace_MoveResult.Ace_MovedCursor;
        }

        /// <summary>
        /// Same flow as MoveToNextFocusableElement but searches backwards through FindPriorElement.
        /// Exceptions propagate here as well.
        /// </summary>
        public Ace_MoveResult MoveToPriorFocusableElement()
        {
            var condition = new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsKeyboardFocusable, true);
            var result = this.FindPriorElement(condition.Value);
            if (result == null)
            {
                return Ace_MoveResult.Ace_MoveFailed;
            }

            var element = result.Item1;
            if (element.CachedHasKeyboardFocus == 0)
            {
                element.SetFocus();
                return Ace_MoveResult.Ace_MovedFocus;
            }

            var range = result.Item2;
            m_range.MoveToRange(range);
            m_range.EnsureVisible(true);
            return Ace_MoveResult.Ace_MovedCursor;
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// The exception for a null condition is caught by the public switch members and reported
        /// as false.
        /// </summary>
        private bool MoveToElement(Direction direction, UIAConstants.UIAControlType controlType)
        {
            var condition = NavServices.CreateConditionFromControlType(controlType);
            if (condition == null) { throw new Exception("MoveToElement expected 'condition' not to be null"); }
            return (direction == Direction.Forward) ? MoveToNextElement(condition) : MoveToPriorElement(condition);
        }

        /// <summary>
        /// Does nothing if either argument is null. Otherwise it prefers the range from the
        /// element's text child pattern and falls back to the range from the search.
        /// </summary>
        private void MoveIntoElement(IUIAutomationElement element, IUIAutomationTextRange3 range)
        {
            if (range == null || element == null)
            {
                return;
            }

            var text = element.GetTextChildPattern()?.TextRange ?? range;
            m_range.MoveToRange(text);
            // Collapses the caret to the element's start so it becomes an insertion point rather
            // than a selection of the whole element.
            m_range.MoveEndToStart();
            // If the start position has no visible text, the caret steps one character forward and
            // collapses to the end of that character.
            if (!m_range.HasVisibleText())
            {
               m_range.ExpandToEnclosingUnit(TextUnit.TextUnit_Character);
               m_range.Move(TextUnit.TextUnit_Character, 1);
               m_range.MoveStartToEnd();
            }
        }

        /// <summary>
        /// Caret-moving search: finds the next match, places the caret at its start, and reports
        /// whether a match existed.
        /// </summary>
        private bool MoveToNextElement(UIAConditions.UIACondition condition)
        {
            if (condition == null) { throw new Exception("MoveToNextElement expected 'condition' not to be null"); }
            var result = FindNextElement(condition.Value);
            if (result == null)
            {
                return false;
            }

            MoveIntoElement(result.Item1, result.Item2);
            m_range.EnsureVisible(false);
            return true;
        }

        /// <summary>
        /// Returns the first matching element whose text range starts strictly after the caret's
        /// start, or null if none does. For example, with the caret starting at offset 10 and
        /// matches starting at 5, 10 and 20, the match at 20 wins. The strict comparison skips an
        /// element at the caret itself, so repeated calls advance.
        /// </summary>
        private Tuple<IUIAutomationElement, IUIAutomationTextRange3> FindNextElement(IUIAutomationCondition condition)
        {
            if (condition == null) { throw new Exception("MoveToNextElement expected 'condition' not to be null"); }

            // The text pattern comes from the caret's enclosing element and is used to map every
            // candidate to a range. The search root, however, is the furthest ancestor, so
            // candidates outside the enclosing element are included too.
            var enclosing = m_range.GetEnclosingElementOrThrow();
            var textPattern = enclosing.FindTextPatternOrThrow();

            var ancestor = NavServices.GetFurthestAncestor(enclosing);
            if (ancestor == null) { throw new Exception("MoveToNextElement expected 'ancestor' not to be null"); }

            // The cache request fetches HasKeyboardFocus along with each descendant for the
            // focusable-element members.
            var request = Position.m_UIA.CreateCacheRequest();
            request.AddProperty(UIAConstants.UIAPropertyID.HasKeyboardFocus);

            var descendants = NavServices.GetDescendants(ancestor, condition, request);
            if (descendants == null) { throw new Exception("MoveToNextElement expected 'descendants' not to be null"); }
            
            // Candidates are checked in the order Iterate yields them, and the first one past the
            // caret ends the loop.
            foreach (var element in descendants.Iterate())
            {
                var elementRange = textPattern.RangeFromChildOrThrow(element);
                if (elementRange.CompareStartToStart(m_range) > 0)
                {
                    return new(element, elementRange);
                }
            }
            return null;
        }

        /// <summary>
        /// Backward counterpart of MoveToNextElement. It places the caret at the start of the found
        /// element and passes true to EnsureVisible.
        /// </summary>
        private bool MoveToPriorElement(UIAConditions.UIACondition condition)
        {
            if (condition == null) { throw new Exception("MoveToPriorElement expected 'condition' not to be null"); }
            var result = FindPriorElement(condition.Value);
            if (result == null)
            {
                return false;
            }
            MoveIntoElement(result.Item1, result.Item2);
            m_range.EnsureVisible(true);
            return true;
        }

        /// <summary>
        /// Walks the matches with ReverseIterate and returns the first one whose range ends
        /// strictly before the caret's end. For example, with the caret ending at 30 and matches
        /// ending at 10, 25 and 40, the match at 40 fails and 25 is returned.
        /// </summary>
        private Tuple<IUIAutomationElement, IUIAutomationTextRange3> FindPriorElement(IUIAutomationCondition condition)
        {
            if (condition == null) { throw new Exception("MoveToPriorElement expected 'condition' not to be null"); }

            var enclosing = m_range.GetEnclosingElementOrThrow();
            var textPattern = enclosing.FindTextPatternOrThrow();

            var ancestor = NavServices.GetFurthestAncestor(enclosing);
            if (ancestor == null) { throw new Exception("MoveToNextElement expected 'ancestor' not to be null"); }

            var request = Position.m_UIA.CreateCacheRequest();
            request.AddProperty(UIAConstants.UIAPropertyID.HasKeyboardFocus);

            var descendants = NavServices.GetDescendants(ancestor, condition, request);
            foreach (var element in descendants.ReverseIterate())
            {
                var elementRange = textPattern.RangeFromChildOrThrow(element);
                if (elementRange.CompareEndToEnd(m_range) < 0)
                {
                    return new(element, elementRange);
                }
            }
            return null;
        }

        /// <summary>
        /// An edit target is either an Edit control or a combo box that exposes a text pattern. The
        /// two conditions are joined with the | operator.
        /// </summary>
        private UIAConditions.UIACondition CreateEditCondition()
        {
            var editCondition = NavServices.CreateConditionFromControlType(UIAConstants.UIAControlType.Edit);
            if (editCondition == null) { throw new Exception("CreateEditCondition expected 'editCondition' not to be null"); }

            var editableComboBoxCondition = CreateEditableComboBoxCondition();
            if (editableComboBoxCondition == null) { throw new Exception("CreateEditCondition expected 'editableComboBoxCondition' not to be null"); }

            return editCondition | editableComboBoxCondition;
        }

        /// <summary>
        /// Combo boxes are joined with &amp; to IsTextPatternAvailable, so combo boxes without a
        /// text pattern are not treated as edits.
        /// </summary>
        private UIAConditions.UIACondition CreateEditableComboBoxCondition()
        {
            var comboBoxCondition = NavServices.CreateConditionFromControlType(UIAConstants.UIAControlType.ComboBox);
            if (comboBoxCondition == null) { throw new Exception("CreateEditableComboBoxCondition expected 'comboBoxCondition' not to be null"); }

            var textPatternAvailableCondition = new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsTextPatternAvailable, true);

            return comboBoxCondition & textPatternAvailableCondition;
        }

        private bool MoveToNextEdit()
        {
            var condition = this.CreateEditCondition();
            if (condition == null) { throw new Exception("MoveToNextEdit expected 'condition' not to be null"); }
            return MoveToNextElement(condition);
        }

        private bool MoveToPriorEdit()
        {
            var condition = this.CreateEditCondition();
            if (condition == null) { throw new Exception("MoveToNextEdit expected 'condition' not to be null"); }
            return MoveToPriorElement(condition);
        }

        /// <summary>
        /// The set of form controls is defined entirely by NavServices.CreateFormControlCondition.
        /// </summary>
        private bool MoveToNextFormControl()
        {
            var condition = NavServices.CreateFormControlCondition();
            if (condition == null) { throw new Exception("MoveToFormControl expected 'condition' not to be null"); }
            return MoveToNextElement(condition);
        }

        private bool MoveToPriorFormControl()
        {
            var condition = NavServices.CreateFormControlCondition();
            if (condition == null) { throw new Exception("MoveToFormControl expected 'condition' not to be null"); }
            return MoveToPriorElement(condition);
        }

        #endregion

        #region Heading

        /// <summary>
        /// Searches a clone of the caret range by format runs and copies it back into m_range only
        /// when it lands on a heading. As a result, m_range is unchanged when the search fails.
        /// </summary>
        private bool MoveToHeading(Direction direction)
        {
            var range = m_range.CloneOrThrow();

            // True only when Move shifted exactly one format unit. A shorter move at the document
            // start or end ends the loop.
            bool Move()
            {
                return range.Move(TextUnit.TextUnit_Format, (int)direction) == (int)direction;
            }

            // Holds the heading style the caret started in, so that later runs of that same
            // heading are skipped rather than matched.
            UIAConstants.UIAStyleID? styleID = null;

            var rangeStyleID = range.GetStyleID();
            if (rangeStyleID.HasValue && NavServices.IsHeadingStyle(rangeStyleID.Value))
            {
                styleID = rangeStyleID.Value;
            }

            while (Move())
            {
                var newStyleID = range.GetStyleID();
                // Runs without a style ID are ignored: they neither clear styleID nor match.
                if (newStyleID.HasValue)
                {
                    if (styleID.HasValue)
                    {
                        // The first run with a different style clears styleID, so afterwards any
                        // heading run, including one of the starting style, can match. For
                        // example, going from a Heading2 to Heading2, Normal, Heading2 skips the
                        // first run, clears on Normal and stops at the last run.
                        if (newStyleID != styleID)
                        {
                            styleID = null;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    if (NavServices.IsHeadingStyle(newStyleID.Value))
                    {
                        m_range.MoveToRange(range);
                        m_range.EnsureVisible(true);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Like MoveToHeading but matches only styleIDToFind. It gives up at a heading whose style
        /// ID compares lower than proposedID, and m_range changes only on a match.
        /// </summary>
        private bool MoveToHeadingLevel(Direction direction, UIAConstants.UIAStyleID styleIDToFind)
        {
            var range = m_range.CloneOrThrow();

            bool Move()
            {
                return range.Move(TextUnit.TextUnit_Format, (int)direction) == (int)direction;
            }

            UIAConstants.UIAStyleID? styleID = null;

            var proposedID = styleIDToFind;
            var rangeStyleID = range.GetStyleID();
            if (rangeStyleID.HasValue && NavServices.IsHeadingStyle(rangeStyleID.Value))
            {
                styleID = rangeStyleID.Value;
                // proposedID is the lower of the starting heading's style ID and the target style
                // ID. It sets the cutoff for the break further down.
                proposedID = (rangeStyleID.Value < styleIDToFind) ? rangeStyleID.Value : styleIDToFind;
            }

            while (Move())
            {
                var newStyleID = range.GetStyleID();
                if (newStyleID.HasValue)
                {
                    if (styleID.HasValue)
                    {
                        if (newStyleID != styleID)
                        {
                            styleID = null;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // A target match is tested before the cutoff, so a run equal to styleIDToFind
                    // is always accepted once the starting heading has been left.
                    if (newStyleID == styleIDToFind)
                    {
                        m_range.MoveToRange(range);
                        m_range.EnsureVisible(true);
                        return true;
                    }

                    if (NavServices.IsHeadingStyle(newStyleID.Value))
                    {
                        // Any heading style below proposedID ends the search with false. For
                        // example, when looking for Heading3 from outside a heading, proposedID is
                        // Heading3, so a heading comparing lower than Heading3 that appears before
                        // any Heading3 stops the walk.
                        if (newStyleID < proposedID)
                        {
                            break;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Any heading style counts; level-specific moves use the MoveToHeadingLevel wrappers
        /// below.
        /// </summary>
        private bool MoveToNextHeading()
        {
            return this.MoveToHeading(Direction.Forward);
        }

        private bool MoveToPriorHeading()
        {
            return this.MoveToHeading(Direction.Back);
        }

        /// <summary>
        /// The twelve level wrappers differ only in direction and the target style ID passed to
        /// MoveToHeadingLevel.
        /// </summary>
        private bool MoveToNextHeading1()
        {
            return this.MoveToHeadingLevel(Direction.Forward, UIAConstants.UIAStyleID.Heading1);
        }

        private bool MoveToPriorHeading1()
        {
            return this.MoveToHeadingLevel(Direction.Back, UIAConstants.UIAStyleID.Heading1);
        }

        private bool MoveToNextHeading2()
        {
            return this.MoveToHeadingLevel(Direction.Forward, UIAConstants.UIAStyleID.Heading2);
        }

        private bool MoveToPriorHeading2()
        {
            return this.MoveToHeadingLevel(Direction.Back, UIAConstants.UIAStyleID.Heading2);
        }

        private bool MoveToNextHeading3()
        {
            return this.MoveToHeadingLevel(Direction.Forward, UIAConstants.UIAStyleID.Heading3);
        }

        private bool MoveToPriorHeading3()
        {
            return this.MoveToHeadingLevel(Direction.Back, UIAConstants.UIAStyleID.Heading3);
        }

        private bool MoveToNextHeading4()
        {
            return this.MoveToHeadingLevel(Direction.Forward, UIAConstants.UIAStyleID.Heading4);
        }

        private bool MoveToPriorHeading4()
        {
            return this.MoveToHeadingLevel(Direction.Back, UIAConstants.UIAStyleID.Heading4);
        }

        private bool MoveToNextHeading5()
        {
            return this.MoveToHeadingLevel(Direction.Forward, UIAConstants.UIAStyleID.Heading5);
        }

        private bool MoveToPriorHeading5()
        {
            return this.MoveToHeadingLevel(Direction.Back, UIAConstants.UIAStyleID.Heading5);
        }

        private bool MoveToNextHeading6()
        {
            return this.MoveToHeadingLevel(Direction.Forward, UIAConstants.UIAStyleID.Heading6);
        }

        private bool MoveToPriorHeading6()
        {
            return this.MoveToHeadingLevel(Direction.Back, UIAConstants.UIAStyleID.Heading6);
        }

        #endregion

        #region List

        /// <summary>
        /// List membership is defined by NavServices.CreateListCondition and searched like any
        /// other condition.
        /// </summary>
        private bool MoveToNextList()
        {
            var condition = NavServices.CreateListCondition();
            if (condition == null) { throw new Exception("MoveToNextList expected 'condition' not to be null"); }
            return this.MoveToNextElement(condition);
        }

        private bool MoveToPriorList()
        {
            var condition = NavServices.CreateListCondition();
            if (condition == null) { throw new Exception("MoveToPriorList expected 'condition' not to be null"); }
            return this.MoveToPriorElement(condition);
        }

        /// <summary>
        /// Both list box members return false without searching, so the public switch members
        /// report no move for list boxes.
        /// </summary>
        private bool MoveToNextListbox()
        {
            return false;
        }

        private bool MoveToPriorListbox()
        {
            return false;
        }

        /// <summary>
        /// List items use NavServices.CreateListItemCondition with the shared forward and backward
        /// searches.
        /// </summary>
        private bool MoveToNextListItem()
        {
            var condition = NavServices.CreateListItemCondition();
            if (condition == null) { throw new Exception("MoveToNextListItem expected 'condition' not to be null"); }
            return this.MoveToNextElement(condition);
        }

        private bool MoveToPriorListItem()
        {
            var condition = NavServices.CreateListItemCondition();
            if (condition == null) { throw new Exception("MoveToPriorListItem expected 'condition' not to be null"); }
            return this.MoveToPriorElement(condition);
        }

        #endregion

        #region Region

        /// <summary>
        /// Expands the caret to a single character. If that character has no visible text, it moves
        /// one character forward.
        /// </summary>
        private void MoveRangeToFirstCharacter()
        {
            m_range.ExpandToEnclosingUnit(TextUnit.TextUnit_Character);
            if (!m_range.HasVisibleText())
            {
                m_range.Move(TextUnit.TextUnit_Character, 1);
            }
        }

        /// <summary>
        /// After the shared search has placed the caret at the region's start,
        /// MoveRangeToFirstCharacter turns it into a one-character range. That step runs only when
        /// a region was found.
        /// </summary>
        private bool MoveToNextRegion()
        {
            var condition = NavServices.GetRegionCondition();
            if (condition == null) { throw new Exception("MoveToNextRegion expected 'condition' not to be null"); }
            if (!MoveToNextElement(condition))
            {
                return false;
            }
            MoveRangeToFirstCharacter();
            return true;
        }

        /// <summary>
        /// Backward version of MoveToNextRegion, with the same one-character adjustment after a
        /// successful move.
        /// </summary>
        private bool MoveToPriorRegion()
        {
            var condition = NavServices.GetRegionCondition();
            if (condition == null) { throw new Exception("MoveToPriorRegion expected 'condition' not to be null"); }
            if (!MoveToPriorElement(condition))
            {
                return false;
            }
            MoveRangeToFirstCharacter();
            return true;
        }

        #endregion

        #region IAceQuickNav Not Implemented

        /// <summary>
        /// Returns false for every elementID; no search is made.
        /// </summary>
        public bool MoveToNextElementOfDifferentType(Ace_ElementTypeID elementID)
        {
            return false;
        }

        /// <summary>
        /// Returns false for every elementID, like MoveToNextElementOfDifferentType.
        /// </summary>
        public bool MoveToPriorElementOfDifferentType(Ace_ElementTypeID elementID)
        {
            return false;
        }

        #endregion
    }
}
