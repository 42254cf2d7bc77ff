using System;
using System.Collections.Generic;
using UIA = Interop.UIAutomation;
using UIAExtensions;

namespace Edge
{
    internal static class NavServices
    {
        // AutomationContext properties
        private static UIA.CUIAutomation m_UIA = new UIA.CUIAutomation();
        private static bool IsPDFReaderProcess(int processID)
        {
            var proc = System.Diagnostics.Process.GetProcessById(processID);
            return proc.ProcessName.Contains("MicrosoftPdfReader");
        }

        internal static UIA.IUIAutomationElement? GetFurthestAncestor(UIA.IUIAutomationElement? element)
        {
            if (element == null)
            {
                return null;
            }

            UIA.IUIAutomationCacheRequest request = m_UIA.CreateCacheRequest();
            request.AddProperty(UIAConstants.UIAPropertyID.FrameworkId);
            request.AddProperty(UIAConstants.UIAPropertyID.AutomationId);
            request.AddProperty(UIAConstants.UIAPropertyID.ProcessId);

            // Use max count for failsafe in unlikely event that tree walk enters infinite loop
            for (int i = 0; i < 100; i++)
            {
                UIA.IUIAutomationElement? parentElement = m_UIA.RawViewWalker.GetParentElementBuildCache(element, request);

                if (parentElement == null)
                {
                    return element;
                }

                // PDF document enclosed by "MicrosoftEdge" window
                if (!IsPDFReaderProcess(parentElement.CachedProcessId)
                    && string.Compare(parentElement.CachedFrameworkId, "MicrosoftEdge") != 0)
                {
                    return element;
                }

                // PDF document enclosed by out-of-process iframe
                if (IsPDFReaderProcess(parentElement.CachedProcessId) &&
                    (string.Compare(parentElement.CachedAutomationId, "Microsoft.Windows.PDF.DocumentView") != 0)
                    && (string.Compare(parentElement.CachedAutomationId, "Windows.PDF.Controls.PageView") != 0))
                {
                    return element;
                }

                element = parentElement;
            }

            return element;
        }

        internal static UIA.IUIAutomationElementArray? GetDescendants(UIA.IUIAutomationElement? element, UIA.IUIAutomationCondition? condition,
            UIA.IUIAutomationCacheRequest? cacheRequest)
        {
            if (element == null)
            {
                throw new Exception("GetDescendantsOfType expected 'element' not to be null");
            }

            if (condition == null)
            {
                throw new Exception("GetDescendants expected 'condition' not to be null");
            }

            if (cacheRequest == null)
            {
                throw new Exception("GetDescendants expected 'cacheRequest' not to be null");
            }

            return element.FindAllBuildCache(UIA.TreeScope.TreeScope_Descendants, condition, cacheRequest);
        }

        internal static UIAConditions.UIACondition? CreateConditionFromControlType(
            UIAConstants.UIAControlType first, params UIAConstants.UIAControlType[] otherControlTypes)
        {
            UIAConditions.UIACondition condition = new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.ControlType, (int)first);

            foreach (UIAConstants.UIAControlType type in otherControlTypes)
            {
                condition |= new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.ControlType, (int)type);
            }

            return condition;
        }

        internal static UIAConditions.UIACondition? CreateFormControlCondition()
        {
            // Form Control: Button|CheckBox|ComboBox|Edit|List|RadioButton
            UIAConditions.UIACondition condition = CreateConditionFromControlType(UIAConstants.UIAControlType.Button,
                UIAConstants.UIAControlType.CheckBox,
                UIAConstants.UIAControlType.ComboBox,
                UIAConstants.UIAControlType.Edit,
                UIAConstants.UIAControlType.RadioButton);

            if (condition == null)
            {
                throw new Exception("CreateFormControlCondition expected 'condition' not to be null");
            }

            // Query list controls separately because lists are only form controls if they have the isSelectionPatternAvailable property as true.
            // Otherwise, they just contain combo boxes or list boxes (whose descendants we want to avoid).
            condition |=
                CreateConditionFromControlType(UIAConstants.UIAControlType.List) &
                new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsSelectionPatternAvailable, true);
            return condition;
        }

        private enum Enum_StyleIds
        {
            STYLE_ID_HEADING_LEVEL1 = 70001,
            STYLE_ID_HEADING_LEVEL2,
            STYLE_ID_HEADING_LEVEL3,
            STYLE_ID_HEADING_LEVEL4,
            STYLE_ID_HEADING_LEVEL5,
            STYLE_ID_HEADING_LEVEL6,
        };

        internal static bool IsHeadingStyle(UIAConstants.UIAStyleID styleID)
        {
            return ((int)styleID >= (int)Enum_StyleIds.STYLE_ID_HEADING_LEVEL1 && (int)styleID <= (int)Enum_StyleIds.STYLE_ID_HEADING_LEVEL6);
        }

        internal static UIAConditions.UIACondition CreateListCondition()
        {
            return CreateConditionFromControlType(UIAConstants.UIAControlType.List) &
                new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsSelectionPatternAvailable, false);
        }

        internal static UIAConditions.UIACondition CreateListItemCondition()
        {
            // Note: For the case of a "static" LI element that is part of a list, the 'IsSelectionPatternAvailable' condition check will result in false since static elements do not support selection status.
            return CreateConditionFromControlType(UIAConstants.UIAControlType.ListItem) &
                new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsSelectionItemPatternAvailable, false);
        }

        internal static UIAConditions.UIACondition CreateConditionForLandmarkType()
        {
            
            UIAConditions.UIACondition condition = new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.LandmarkType, UIAConstants.UIALandmarkType.Custom);
            for (UIAConstants.UIALandmarkType i = UIAConstants.UIALandmarkType.Form; i <= UIAConstants.UIALandmarkType.Search; i++)
            {
                condition |= new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.LandmarkType, i);
            }

            return condition;
        }

        internal static UIAConditions.UIACondition GetRegionCondition()
        {
            return new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "region")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "banner")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "complementary")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "contentinfo")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "form")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "main")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "navigation")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "search")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "application")
                | new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.AriaRole, "article")
                | CreateConditionForLandmarkType();
        }

        internal static UIA.IUIAutomationCacheRequest CreateCacheRequest()
        {
            return m_UIA.CreateCacheRequest();
        }

        // Locates the enclosing tree up until we fall off a limit of 100 parent elements, 
        // or the element has an explicit control type of tree.
        // This supports nested trees, which may not be enclosed directly by another tree.
        internal static UIA.IUIAutomationElement? GetEnclosingTree(UIA.IUIAutomationElement? element)
        {
            if (element == null)
            {
                return null;
            }

            if (element.CurrentControlType == (int)UIAConstants.UIAControlType.Tree)
            {
                return element;
            }

            UIA.IUIAutomationCacheRequest request = m_UIA.CreateCacheRequest();
            request.AddProperty(UIAConstants.UIAPropertyID.ControlType);
            // Use max count for failsafe in unlikely event that tree walk enters infinite loop
            for (int i = 0; i < 100; i++)
            {
                UIA.IUIAutomationElement? parentElement = m_UIA.RawViewWalker.GetParentElementBuildCache(element, request);

                if (parentElement == null)
                {
                    return null;
                }

                if (parentElement.CachedControlType == (int)UIAConstants.UIAControlType.Tree)
                {
                    return parentElement;
                }

                element = parentElement;
            }

            return element;
        }

        internal static UIAConditions.UIACondition CreateTreeCondition()
        {
            return CreateConditionFromControlType(UIAConstants.UIAControlType.Tree);
        }

        internal static UIAConditions.UIACondition CreateTreeItemCondition()
        {
            return CreateConditionFromControlType(UIAConstants.UIAControlType.TreeItem);
        }

        // For trees: Consideration, maybe this list isn't compatible in future if various ARIA roles were converted to ControlType by UIAutomation Core
        // but it seems they were, but then only converted back (or the current ControlType was NOT converted to ARIA role when it exists)
        // So far no indication it's an issue, so continuing to rely on the original ControlType property
        internal static UIAConditions.UIACondition CreateSelectedOrFocusedCondition()
        {

            // Condition based on internal testing recommendation for checking if an item is selected or focused.
            return new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.HasKeyboardFocus, true) |
                new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsSelectionItemPatternAvailable, true);
        }

        internal static UIA.IUIAutomationTextRange3 RangeFromChildOrThrow(UIA.IUIAutomationTextPattern textPattern, UIA.IUIAutomationElement element)
        {
            return textPattern.RangeFromChildOrThrow(element);
        }

        internal static UIA.IUIAutomationTextRange3? GetRangeFromEnclosingElement(UIA.IUIAutomationTextRange3? range)
        {
            try
            {
                UIA.IUIAutomationElement element = range.GetEnclosingElementOrThrow();
                return element.FindTextPatternOrThrow().RangeFromChildOrThrow(element);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
