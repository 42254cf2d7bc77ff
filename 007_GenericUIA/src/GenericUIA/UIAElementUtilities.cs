/*
 * Turns a UI Automation element into one readable string and answers small questions about
 * elements: value, selection, visibility, on-screen point, list size and grid size. GetElementText
 * hands the element to ElementTextBuilder, which tries three sources in order: landmark text, then
 * list or table container text, then the element's own value, name and help text. Apart from the
 * list-item and child searches, which query the live tree, and the ScrollIntoView and
 * GetClickablePoint calls, the helpers read cached properties and patterns. The elements passed in
 * must therefore come from a request that cached them. One shared CUIAutomation object builds the
 * search conditions for GetListItemCount and HasChildren.
 */
using Interop.UIAutomation;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static UIAExtensions.UIAExtensions;

namespace GenericUIA
{
    /// <summary>
    /// ContainerStatus enum provides information about what kind of object that the
    /// GetElementText should return. This allows us to return texts like "list with 15 elements".
    /// </summary>
    enum ContainerStatus
    {
        /// <summary>
        /// Plain text for the element itself; GetListContainerText and GetTableContainerText return
        /// an empty string for it.
        /// </summary>
        NoContainer,
        /// <summary>
        /// Asks for the opening description of a container, with its size, such as the item count
        /// of a list.
        /// </summary>
        ContainerStart,
        /// <summary>
        /// Asks for the closing description of a container; no size is included.
        /// </summary>
        ContainerEnd
    }

    /// <summary>
    /// UIAElementUtilities class provides useful utilities related to UIAutomation elements.
    /// </summary>
    static class UIAElementUtilities 
    {
        /// <summary>
        /// A single shared automation object, used here only to create the conditions for the child
        /// searches in GetListItemCount and HasChildren.
        /// </summary>
        static CUIAutomation m_UIA = new CUIAutomation();

        /// <summary>
        /// GetElementText method fetches information from the properties of the given element and
        /// returns a string containing all the information combined. If the indicateContainer
        /// is ContainerStart or ContainerEnd, string describing the container (list, table etc.)
        /// will be returned.
        /// </summary>
        internal static string GetElementText(IUIAutomationElement element, ContainerStatus indicateContainer = ContainerStatus.NoContainer, int nestingLevel = 0)
        {
            return new ElementTextBuilder(element, indicateContainer, nestingLevel).ToString();
        }

        /// <summary>
        /// Builds the text for one element in a single ToString call; m_result holds the partial
        /// text and is rewritten by each helper step in turn.
        /// </summary>
        internal class ElementTextBuilder
        {
            private readonly IUIAutomationElement m_element;
            private ContainerStatus m_containerStatus;
            private int m_nestingLevel;
            private string m_result = string.Empty;

            public ElementTextBuilder(IUIAutomationElement element, ContainerStatus containerType, int nestingLevel)
            {
                m_element = element;
                m_containerStatus = containerType;
                m_nestingLevel = nestingLevel;
            }

            /// <summary>
            /// Checks sources in priority order and returns the first non-empty one. A landmark or
            /// container whose text comes out empty falls through to the ordinary element text, so
            /// a Custom landmark or an unsupported container still gets a description. Returns null
            /// for a null element.
            /// </summary>
            public override string ToString()
            {
                if (m_element == null)
                    return null;

                // Landmarks are checked first, so a landmark that is also a list is described by
                // its landmark text.
                if (IsLandmark(m_element))
                {
                    m_result = GetLandmarkText(m_element, m_containerStatus);
                    if (!IsEmpty(m_result))
                        return m_result;
                }

                // Only List and Table control types produce container text; all others give an
                // empty string and fall through.
                if (m_containerStatus != ContainerStatus.NoContainer)
                {
                    m_result = GetContainerText();
                    if (!IsEmpty(m_result))
                        return m_result;
                }

                //the most likely scenario: this object is not a container, but some kind of object in the document
                string textFromValueProperty = GetElementValue(m_element);
                // A non-empty value replaces the name entirely; in that case help text is not
                // used.
                if (IsNotEmpty(textFromValueProperty))
                {
                    m_result = textFromValueProperty;
                }
                else
                {
                    // combine name, help text and value. A control type at the end of the name
                    // is removed; the control type alone is used only when nothing else is left.
                    m_result = m_element.CachedName;
                    // The order matters: the control type is stripped before the help text is
                    // compared, and the empty check after the last step is what brings back the
                    // control type. Example: name "Save button" with control type "button", empty
                    // help text and no value becomes "Save ", then "Save  ", and Trim gives
                    // "Save".
                    RemoveTrailingControlType();
                    UseOrAppendHelpText();
                    AppendValueWhenNeeded();
                    if (m_result == "")
                        m_result = m_element.CachedLocalizedControlType;
                }

                // remove the trailing and leading whitespaces
                return m_result.Trim();
            }

            /// <summary>
            /// Removes the localized control type only when it is the exact ending of the name and
            /// not the whole name. For "Save button" the match is at 5, which equals 11 - 6, so
            /// "Save " remains. For the name "button" the match is at 0 and the name is kept.
            /// </summary>
            private void RemoveTrailingControlType()
            {
                string controlType = m_element.CachedLocalizedControlType;
                int index = m_result.LastIndexOf(controlType, StringComparison.CurrentCultureIgnoreCase);
                if (index > 0 && index == m_result.Length - controlType.Length)
                    m_result = m_result.Substring(0, index);
            }

            /// <summary>
            /// If the help text already contains the current text, it replaces it, so the same
            /// words are not read twice. Otherwise it is appended after a space. Example: "Save"
            /// with help "Save the file" gives "Save the file". An empty current text is contained
            /// in any help text, so the help text alone is used.
            /// </summary>
            private void UseOrAppendHelpText() {
                string helpText = m_element.CachedHelpText;
                m_result = helpText.Contains(m_result) ? helpText : m_result + " " + helpText;
            }

            /// <summary>
            /// Appends whatever GetElementValue returns; a null result adds nothing to the string.
            /// </summary>
            private void AppendValueWhenNeeded()
            {
                m_result += GetElementValue(m_element);
            }

            /// <summary>
            /// The cached control type id is cast to the enum to pick the list or table formatter,
            /// which then receive the builder's status and nesting level.
            /// </summary>
            private string GetContainerText() {
                switch ((UIAConstants.UIAControlType)m_element.CachedControlType)
                {
                    case UIAConstants.UIAControlType.List:
                        return GetListContainerText(m_element, m_containerStatus, m_nestingLevel);

                    case UIAConstants.UIAControlType.Table:
                        return GetTableContainerText(m_element, m_containerStatus, m_nestingLevel);

                    default:
                        return "";
                }
            }

        }
        /// <summary>
        /// Returns null when the element is null or has no Value pattern; otherwise returns the
        /// cached value, which may also be null if no pattern object is returned.
        /// </summary>
        internal static string GetElementValue(IUIAutomationElement element)
        {
            if (element == null || !IsValuePatternAvailable(element))
                return null;

            IUIAutomationValuePattern valuePattern = GetValuePattern(element);

            return valuePattern?.CachedValue;
        }

        /// <summary>
        /// Maps the four handled landmark types (Form, Main, Navigation, Search) to a start, end or
        /// plain landmark string chosen by status. Any other type, including Custom, returns an
        /// empty string, so ToString goes on to other text sources.
        /// </summary>
        internal static string GetLandmarkText(IUIAutomationElement element, ContainerStatus status)
        {
            // The assumptions written here are based on observations, there aren't any official documents
            // telling if the properties are always given a specific value or not. Because of this, the try-catch
            // block is needed since the assumed value types can be wrong and cause an exception.
            try
            {
                // Elements that do not implement IUIAutomationElement7 get an empty string before
                // any landmark property is read.
                var element7 = element as IUIAutomationElement7;

                // if the element doesn't have ILandmark aspect, it will always be given the
                // placeholder value (as specified in the documents)
                if (element7 == null)
                    return "";

                // landmark type id was given
                object landmarkType = element.GetCachedPropertyValue((int)UIAConstants.UIAPropertyID.LandmarkType);

                // all the types basically do same thing, Landmark, MainLandmark, NavigationLandmark and SearchLandmark
                if (landmarkType is int)
                {
                    // Only an int property value is matched; any other value type skips the switch
                    // and ends at the final empty-string return.
                    switch ((int)landmarkType)
                    {
                        case (int)UIAConstants.UIALandmarkType.Form:
                            switch (status)
                            {
                                case ContainerStatus.ContainerStart:
                                    return LocalizedStrings.FormRegionStart;

                                case ContainerStatus.ContainerEnd:
                                    return LocalizedStrings.FormRegionEnd;

                                default:
                                    return LocalizedStrings.FormLandmark;
                            }
                        case (int)UIAConstants.UIALandmarkType.Main:
                            switch (status)
                            {
                                case ContainerStatus.ContainerStart:
                                    return LocalizedStrings.MainRegionStart;

                                case ContainerStatus.ContainerEnd:
                                    return LocalizedStrings.MainRegionEnd;

                                default:
                                    return LocalizedStrings.MainLandmark;
                            }
                        case (int)UIAConstants.UIALandmarkType.Navigation:
                            switch (status)
                            {
                                case ContainerStatus.ContainerStart:
                                    return LocalizedStrings.NavigationRegionStart;

                                case ContainerStatus.ContainerEnd:
                                    return LocalizedStrings.NavigationRegionEnd;

                                default:
                                    return LocalizedStrings.NavigationLandmark;
                            }
                        case (int)UIAConstants.UIALandmarkType.Search:
                            switch (status)
                            {
                                case ContainerStatus.ContainerStart:
                                    return LocalizedStrings.SearchRegionStart;

                                case ContainerStatus.ContainerEnd:
                                    return LocalizedStrings.SearchRegionEnd;

                                default:
                                    return LocalizedStrings.SearchLandmark;
                            }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while reading or casting the landmark value gives an empty string,
                // so ToString moves on.
                return "";
            }

            return "";
        }

        /// <summary>
        /// Describes a list as it is entered or left. An end gets the plain or nested end text,
        /// with the nesting level passed to the nested format. A start gets the list name, if any,
        /// followed by a space, then the item count. Example: name "Files", 15 items, level 0 gives
        /// "Files " followed by ListStart formatted with 15. With zero items the size text is
        /// replaced by the localized control type.
        /// </summary>
        internal static string GetListContainerText(IUIAutomationElement element, ContainerStatus status, int nestingLevel)
        {
            if (status == ContainerStatus.NoContainer)
                return "";

            if (status == ContainerStatus.ContainerEnd)
            {
                if (nestingLevel == 0)
                    return LocalizedStrings.ListEnd;
                else
                    return string.Format(LocalizedStrings.NestedListEnd, nestingLevel);
            }

            // A null or empty name is still passed to string.Format below, where a null argument
            // formats as empty text.
            string listName = element.CachedName;

            // name isn't mandatory
            if (!IsEmpty(listName)) {
                listName = string.Format("{0} ", listName);
            }

            // Counts only direct ListItem children, so items inside nested lists are not counted.
            int elementCount = GetListItemCount(element);

            if (elementCount == 0)
                return string.Format("{0}{1}", listName, element.CachedLocalizedControlType);

            string nestedWithSize = "";

            if (nestingLevel == 0)
                nestedWithSize = string.Format(LocalizedStrings.ListStart, elementCount);
            else
                nestedWithSize = string.Format(LocalizedStrings.NestedListStart, elementCount, nestingLevel);

            return string.Format("{0}{1}", listName, nestedWithSize);
        }

        /// <summary>
        /// Describes a table as it is entered or left. The start texts receive the column count
        /// before the row count, plus the nesting level for nested tables. Without a Grid pattern
        /// both counts stay 0.
        /// </summary>
        internal static string GetTableContainerText(IUIAutomationElement element, ContainerStatus status, int nestingLevel)
        {
            if (status == ContainerStatus.NoContainer)
                return "";

            if (status == ContainerStatus.ContainerEnd)
            {
                if (nestingLevel == 0)
                    return LocalizedStrings.TableEnd;
                else
                    return string.Format(LocalizedStrings.NestedTableEnd, nestingLevel);
            }

            int rowCount = 0;
            int columnCount = 0;

            GetGridRowAndColumnCount(element, ref rowCount, ref columnCount);

            if (nestingLevel == 0)
                return string.Format(LocalizedStrings.TableStart, columnCount, rowCount);
            else
                return string.Format(LocalizedStrings.NestedTableStart, columnCount, rowCount, nestingLevel);
        }

        /// <summary>
        /// Throws on a null element, unlike most helpers here. An element without a SelectionItem
        /// pattern counts as not selected.
        /// </summary>
        internal static bool IsElementSelected(IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception("IsToggled expected 'element' not to be null");

            var selection = element.GetCachedPattern((int)UIAConstants.UIAPatternID.SelectionItem) as IUIAutomationSelectionItemPattern;
            if (selection == null)
                return false;

            // The cached flag is an integer BOOL; any non-zero value means selected.
            return selection.CachedIsSelected != 0;
        }

        /// <summary>
        /// Visible here means only that the cached offscreen flag is zero; the bounding rectangle
        /// is not checked.
        /// </summary>
        internal static bool IsElementVisible(IUIAutomationElement element)
        {
            if (element == null)
                return false;

            // object visibility can be determined with UIA_IsOffscreenPropertyId
            // -> if property value returns FALSE, it means that the element is visible
            if (element.CachedIsOffscreen == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns without action when the element is null or has no cached ScrollItem pattern.
        /// </summary>
        internal static void ScrollElementIntoView(IUIAutomationElement element)
        {
            if (element == null)
                return;

            IUIAutomationScrollItemPattern scrollItem = GetCachedPattern(element, UIAConstants.UIAPatternID.ScrollItem);
            if (scrollItem == null)
                return;

            scrollItem.ScrollIntoView();
        }

        /// <summary>
        /// GetElementPoint method fetches clickable points or center of the bounding rectangle 
        /// of the current element and returns it in ptUIA object.
        /// </summary>
        internal static bool GetElementPoint(IUIAutomationElement element, out tagPOINT ptUIA)
        {
            // The out point must be assigned before the early returns; (-1, -1) is what callers
            // get on every failure path.
            ptUIA.x = -1;
            ptUIA.y = -1;

            if (element == null)
                return false;

            try
            {
                if (!HasValidRect(element))
                    return false;

                // When the element reports no clickable point (a zero result), the center of the
                // cached bounding rectangle is used instead. Example: left 100, right 300, top 50,
                // bottom 90 gives (200, 70).
                if (element.GetClickablePoint(out ptUIA) == 0)
                {
                    ptUIA.x = (element.CachedBoundingRectangle.right + element.CachedBoundingRectangle.left) / 2;
                    ptUIA.y = (element.CachedBoundingRectangle.top + element.CachedBoundingRectangle.bottom) / 2;
                }
            }
            catch (COMException)
            {
                // A COM failure from the clickable-point call or a property read returns false,
                // leaving the point as it was last set.
                return false;
            }

            return true;
        }

        internal static IUIAutomationTextPattern GetTextPattern(IUIAutomationElement element)
        {
            if (element == null)
                return null;

            return FindTextPattern(element);
        }

        /// <summary>
        /// Queries the live tree rather than the cache, building a new ListItem condition on each
        /// call. A null result array counts as zero items.
        /// </summary>
        internal static int GetListItemCount(IUIAutomationElement element)
        {
            IUIAutomationCondition condition = m_UIA.CreatePropertyCondition((int)UIAConstants.UIAPropertyID.ControlType, (int)UIAConstants.UIAControlType.ListItem);
            if (condition == null)
                throw new Exception("GetListItemCount expected 'condition' not to be null");

            IUIAutomationElementArray elementArray = element.FindAll(TreeScope.TreeScope_Children, condition);

            if (elementArray == null)
                return 0;

            return elementArray.Length;
        }

        /// <summary>
        /// Returns false and leaves both counts unchanged when the element has no cached Grid
        /// pattern; callers therefore preset the counts.
        /// </summary>
        internal static bool GetGridRowAndColumnCount(IUIAutomationElement element, ref int rowCount, ref int columnCount)
        {
            var grid = GetCachedPattern(element, UIAConstants.UIAPatternID.Grid) as IUIAutomationGridPattern;
            if (grid == null)
                return false;

            rowCount = grid.CachedRowCount;
            columnCount = grid.CachedColumnCount;

            return true;
        }

        internal static bool HasValidRect(IUIAutomationElement element)
        {
            if (element == null)
                return false;

            return IsRectVisible(element.CachedBoundingRectangle);
        }

        /// <summary>
        /// Requires a non-negative top-left corner and a positive width and height. A rectangle
        /// starting at left -5, or one with right equal to left, is rejected even if part of it
        /// lies on screen.
        /// </summary>
        internal static bool IsRectVisible(tagRECT rect)
        {
            return rect.left >= 0 && rect.right > rect.left && rect.top >= 0 && rect.bottom > rect.top;
        }

        /// <summary>
        /// A property value that is not an int becomes null and falls to the default case. Custom
        /// counts as a landmark here, although GetLandmarkText gives no text for it.
        /// </summary>
        internal static bool IsLandmark(IUIAutomationElement element)
        {
            if (element == null)
                return false;

            UIAConstants.UIALandmarkType? type = (UIAConstants.UIALandmarkType?)(element.GetCachedPropertyValue((int)UIAConstants.UIAPropertyID.LandmarkType) as int?);

            switch (type)
            {
                case UIAConstants.UIALandmarkType.Form:
                case UIAConstants.UIALandmarkType.Main:
                case UIAConstants.UIALandmarkType.Navigation:
                case UIAConstants.UIALandmarkType.Search:
                case UIAConstants.UIALandmarkType.Custom:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The raw view condition matches any element, so one direct child of any kind in the raw
        /// view makes this true.
        /// </summary>
        internal static bool HasChildren(IUIAutomationElement element)
        {
            IUIAutomationCondition condition = m_UIA.RawViewCondition;
            if (condition == null)
                throw new Exception("HasChildren expected 'condition' not to be null");

            return element.FindFirst(TreeScope.TreeScope_Children, condition) != null;
        }
    }
}
