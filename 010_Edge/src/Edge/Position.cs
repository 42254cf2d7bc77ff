/*
 * Exposes a UI Automation text range as a reading cursor over a text pattern. Initialize, which
 * the constructor and Reset both run, stores the caller's range as the moving cursor. It keeps an
 * unexpanded copy as the focus range, expands the cursor to at least one character and builds a
 * Builder for the pattern. MoveTo moves the cursor onto an element or range and scrolls it into
 * view. The text getters clone the cursor, widen the clone to a unit, build Content through the
 * Builder and serialize it with FatBuffers. Most getters turn exceptions into null, false or an
 * empty rect. The unsupported ones always throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using UIA = Interop.UIAutomation;
using Ace = Interop.Ace;
using WelteRen;
using IAcePosition = Interop.Ace.IAcePosition;
using UIAExtensions;

namespace Edge
{
    public class Position : IAcePosition, Ace.IAceRects
    {

        // HR codes
        private const int E_FAIL = unchecked((int)0x80004005);
        /// <summary>
        /// One static automation object is shared by all instances. It supplies cache requests and
        /// tree walkers.
        /// </summary>
        protected static readonly UIA.CUIAutomation m_UIA = new UIA.CUIAutomation();

        /// <summary>
        /// The moving cursor range. MoveTo changes it in place, and it is protected so derived
        /// types such as Find can read and move it.
        /// </summary>
        protected UIA.IUIAutomationTextRange3 m_range;
        protected UIA.IUIAutomationTextPattern m_textPattern;
        /// <summary>
        /// A copy of the range given to Initialize, taken before it is expanded.
        /// IsWithinFocusElementRange measures the cursor against it.
        /// </summary>
        private UIA.IUIAutomationTextRange3 m_focusRange;
        private Builder m_builder;

        public Position(UIA.IUIAutomationTextRange3 range, UIA.IUIAutomationTextPattern textPattern)
        {
            if (m_UIA == null)
            {
                throw new Exception("Expected m_UIA not to be null");
            }
            Initialize(range, textPattern);
        }

        /// <summary>
        /// MemberNotNull tells the compiler that this helper sets all four fields, so the
        /// constructor passes nullability checks.
        /// </summary>
        [MemberNotNull(nameof(m_range), nameof(m_textPattern), nameof(m_focusRange), nameof(m_builder))]
        private void Initialize(UIA.IUIAutomationTextRange3 range, UIA.IUIAutomationTextPattern textPattern)
        {
            if (range == null)
            {
                throw new Exception("Initialize expected 'range' not to be null");
            }

            if (textPattern == null)
            {
                throw new Exception("Initialize expected 'textPattern' not to be null");
            }

            // The clone is taken before the expansion below. m_range holds the caller's own range
            // object, so that object is expanded too.
            m_focusRange = range.CloneOrThrow();
            m_range = range;

            // Ensure range contains at least one character 
            // Otherwise move to range like homeKey and then range.move(next, caret) does not work as range gets collapsed during the move event.
            m_range.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Character);
            m_textPattern = textPattern;
            m_builder = new Builder(textPattern);
        }

        /// <summary>
        /// All four fields are replaced, including a new Builder for the new pattern.
        /// </summary>
        public void Reset(UIA.IUIAutomationTextRange3 range, UIA.IUIAutomationTextPattern textPattern)
        {
            Initialize(range, textPattern);
        }

        public void MoveTo(UIA.IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("MoveToElement expected 'element' not to be null");
            }

            // Throws if the element has no range in this text pattern. The cursor is then left
            // where it was.
            UIA.IUIAutomationTextRange3 textRange = m_textPattern.RangeFromChildOrThrow(element);
            MoveTo(textRange);
        }

        public void MoveTo(UIA.IUIAutomationTextRange3 range)
        {
            if (range == null)
            {
                throw new Exception("MoveToElement expected 'range' not to be null");
            }

            // MoveToRange copies endpoints into the existing m_range object, so any holder of that
            // reference sees the move.
            m_range.MoveToRange(range);

            // Ensure range contains at least one character
            // Expand range to enclosing unit like home key to prevent menu options of navigate page or single key clicks from getting ignored.
            m_range.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Character);

            // 0 is passed as false for alignToTop.
            m_range.ScrollIntoView(0);
        }

        public Ace.IAceCursor CreateSecondaryCursor()
        {
            // Always throws a COMException, so the null return is never reached.
            Marshal.ThrowExceptionForHR(E_FAIL);
            return null;
        }

        public byte[]? GetCharacter()
        {
            return GetText(UIA.TextUnit.TextUnit_Character);
        }

        public byte[]? GetWord()
        {
            return GetText(UIA.TextUnit.TextUnit_Word);
        }

        /// <summary>
        /// Inside the last item of a list, the line unit is replaced by the full range of the
        /// cursor's enclosing element. If that range can't be obtained, or building from it throws,
        /// the result is null.
        /// </summary>
        public byte[]? GetLine()
        {
            // Check to ensure that the range is not withing last list item.
            if (IsRangeWithinLinkWithinLastListItem(m_range))
            {
                UIA.IUIAutomationTextRange3? textRange = NavServices.GetRangeFromEnclosingElement(m_range);
                if (textRange == null)
                {
                    return null;
                }

                try
                {
                    return GetText(textRange);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

            return GetText(UIA.TextUnit.TextUnit_Line);
        }

        public byte[]? GetCurrentElement()
        {
            // Not supported
            return null;
        }

        public byte[]? GetSentence()
        {
            // Supported on Pages but unsupported for our browsers
            return null;
        }

        public byte[]? GetParagraph()
        {
            return GetText(UIA.TextUnit.TextUnit_Paragraph);
        }

        /// <summary>
        /// Always throws through ThrowExceptionForHR, so the return is never reached.
        /// </summary>
        public byte[]? GetFromBeginningOfLine()
        {
            // Currently unsupported
            Marshal.ThrowExceptionForHR(unchecked((int)0x80004001));
            return null;
        }

        public byte[]? GetToEndOfLine()
        {
            // Currently unsupported
            Marshal.ThrowExceptionForHR(unchecked((int)0x80004001));
            return null;
        }

        public byte[]? GetTextProperties()
        {
            try
            {
                return GetTextPropertiesInternal();
            }
            catch (Exception)
            {
            }
            return null;
        }

        private byte[]? GetTextPropertiesInternal()
        {
            // Working on a clone keeps m_range from being widened.
            UIA.IUIAutomationTextRange3 textRange = m_range.CloneOrThrow();
            textRange.ExpandToEnclosingUnit(Interop.UIAutomation.TextUnit.TextUnit_Character);
            TextProperties? textProperties = ContentGenerator.CreateTextProperties(textRange);
            if (textProperties == null)
            {
                return null;
            }

            return FatBuffers.CreateFlatBuffer(textProperties);
        }

        public bool IsWithinFocusElementRange()
        {
            try
            {
                return IsWithinFocusElementRangeInternal();
            }
            catch (Exception)
            {
            }
            return false;
        }

        private bool IsWithinFocusElementRangeInternal()
        {
            // The test is made against the snapshot taken in Initialize, not against the range
            // after any moves.
            return m_range.IsWithin(m_focusRange);
        }

        private byte[]? GetText(UIA.TextUnit textUnit)
        {
            try
            {
                // A clone that isn't an IUIAutomationTextRange3 is treated like any other failure
                // and yields null.
                if (m_range.Clone() is not UIA.IUIAutomationTextRange3 textRange)
                {
                    throw new Exception("Expected range not to be null");
                }

                // For example, a one-character cursor inside "hello" grows to the whole word for
                // TextUnit_Word. m_range itself does not change.
                textRange.ExpandToEnclosingUnit(textUnit);
                return GetText(textRange);
            }
            catch (Exception)
            {
            }
            return null;
        }

        protected byte[]? GetText(UIA.IUIAutomationTextRange3? range)
        {
            if (range == null)
            {
                throw new Exception("Expected range not to be null");
            }

            // The Builder gets both the widened range and the cursor range m_range.
            Content? content = m_builder.Build(range, m_range);
            if (content == null)
            {
                return null;
            }

            return FatBuffers.CreateFlatBuffer(content);
        }

        public Ace.tagRECT GetRect()
        {
            try
            {
                return m_range.GetRect();
            }
            catch (Exception)
            {
            }

            // On failure a default rect is returned, with every field zero.
            return new Ace.tagRECT();
        }

        private UIA.IUIAutomationElement? GetListItemContainingElement(UIA.IUIAutomationElement? element)
        {
            if (element == null)
            {
                return null;
            }

            // The cache holds SizeOfSet and PositionInSet so IsLastListItemInList can read them
            // without fresh cross-process calls.
            UIA.IUIAutomationCacheRequest request = m_UIA.CreateCacheRequest();
            request.AddProperties(
                new[]
                {
                    UIAConstants.UIAPropertyID.ControlType,
                    UIAConstants.UIAPropertyID.PositionInSet,
                    UIAConstants.UIAPropertyID.SizeOfSet
                });

            UIAConditions.UIACondition? listItemCondition = NavServices.CreateConditionFromControlType(UIAConstants.UIAControlType.ListItem);
            if (listItemCondition == null)
            {
                return null;
            }

            // A walker filtered to list items makes the parent lookup return the nearest list-item
            // ancestor, skipping anything in between.
            UIA.IUIAutomationTreeWalker walker = m_UIA.CreateTreeWalker(listItemCondition.Value);
            UIA.IUIAutomationElement? parentElement = walker?.GetParentElementBuildCache(element, request);

            if (parentElement == null)
            {
                return null;
            }

            // Unless the returned ancestor really reports the ListItem control type, the result is
            // null.
            if (parentElement.CurrentControlType != (int)UIAConstants.UIAControlType.ListItem)
            {
                return null;
            }

            return parentElement;
        }

        private bool IsLastListItemInList(UIA.IUIAutomationElement? listItem)
        {
            if (listItem == null)
            {
                return false;
            }

            // A value that is missing or not an int becomes null through "as int?". For example,
            // SizeOfSet 5 with PositionInSet 5 gives true, and 4 of 5 gives false.
            int? itemCount = listItem.GetCachedPropertyValue((int)UIAConstants.UIAPropertyID.SizeOfSet) as int?;
            int? itemPosition = listItem.GetCachedPropertyValue((int)UIAConstants.UIAPropertyID.PositionInSet) as int?;
            if (itemCount.HasValue && itemPosition.HasValue && (itemCount.Value == itemPosition.Value))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Any missing link gives false: no range, no enclosing element, or no list-item ancestor.
        /// </summary>
        private bool IsRangeWithinLinkWithinLastListItem(UIA.IUIAutomationTextRange3? range)
        {
            if (range == null)
            {
                return false;
            }

            UIA.IUIAutomationElement? element = range.GetEnclosingElement();
            if (element == null)
            {
                return false;
            }

            UIA.IUIAutomationElement? listItemParent = GetListItemContainingElement(element);
            if (listItemParent == null)
            {
                return false;
            }

            return IsLastListItemInList(listItemParent);
        }
    }
}
