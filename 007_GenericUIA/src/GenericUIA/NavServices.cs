/*
 * Builds the UI Automation conditions used by quick navigation and existence checks, and runs
 * cached searches with them. Builders start from one property condition and add more with
 * UIACondition's |, & and ~ operators. As a result, the form-control condition matches any of four
 * control types, and the region condition matches any of ten ARIA roles or a set of landmark
 * types. Some builders reuse others: the edit condition uses the editable combo box one, and the
 * region condition uses the landmark one. The two search helpers throw on any null argument and
 * differ only in whether the starting element itself can match.
 */
using System;
using System.Collections.Generic;
using Interop.UIAutomation;
using UIAConditions;
using Interop.Ace;
using UIAConstants;
using WinApiWrappers;


namespace GenericUIA
{
    static class NavServices
    {
        private static readonly CUIAutomation m_UIA = new CUIAutomation();

        /// <summary>
        /// Starts from first and ORs in each extra type, so at least one type is always required.
        /// With no extras the params array is empty and the result is a single equality test on
        /// ControlType.
        /// </summary>
        internal static UIACondition
        CreateConditionFromControlType(UIAControlType first, params UIAControlType[] otherControlTypes)
        {
            UIACondition condition = new UIACondition(UIAPropertyID.ControlType, (int)first);
            foreach (UIAControlType controlType in otherControlTypes)
            {
                condition |= new UIACondition(UIAPropertyID.ControlType, (int)controlType);
            }

            return condition;
        }

        internal static UIACondition
        CreateFormControlCondition()
        {
            // Matches buttons, check boxes, combo boxes and radio buttons. Callers such as
            // Existence read the result's Value, which is why a null result is turned into an
            // exception here.
            UIACondition condition = CreateConditionFromControlType(
                UIAControlType.Button, UIAControlType.CheckBox, UIAControlType.ComboBox, UIAControlType.RadioButton);

            if (condition == null)
            {
                throw new System.Exception("CreateFormControlCondition expected 'condition' not to be null");
            }

            return condition;
        }

        /// <summary>
        /// A specific level gives a condition that matches only that heading level. The default
        /// HeadingLevel_None is negated instead, so the condition matches elements that have any
        /// heading level at all.
        /// </summary>
        internal static UIACondition
        CreateHeadingLevelCondition(UIAHeadingLevel level = UIAHeadingLevel.HeadingLevel_None)
        {

            UIACondition headingLevelCondition = new UIACondition(UIAPropertyID.HeadingLevel, level);
            if (headingLevelCondition == null)
            {
                throw new System.Exception("CreateHeadingLevelCondition expected 'condition' not to be null");
            }

            if (level == UIAHeadingLevel.HeadingLevel_None)
            {
                headingLevelCondition = ~headingLevelCondition;
            }

            return headingLevelCondition;
        }

        /// <summary>
        /// An edit target is either an Edit control or a combo box that exposes the text pattern.
        /// Editable combo boxes are therefore included, and combo boxes without a text pattern are
        /// not.
        /// </summary>
        internal static UIACondition
        CreateEditCondition()
        {
            UIACondition editCondition = CreateConditionFromControlType(
                UIAControlType.Edit);

            if (editCondition == null)
            {
                throw new System.Exception("CreateEditCondition expected 'editCondition' not to be null");
            }

            UIACondition editableComboBoxCondition = CreateEditableComboBoxCondition();
            if (editableComboBoxCondition == null)
            {
                throw new System.Exception("CreateEditCondition expected 'editableComboBoxCondition' not to be null");
            }

            UIACondition condition = editCondition | editableComboBoxCondition;
            return condition;
        }

        internal static UIACondition
        CreateEditableComboBoxCondition()
        {
            UIACondition comboBoxCondition = CreateConditionFromControlType(UIAControlType.ComboBox);
            if (comboBoxCondition == null)
            {
                throw new System.Exception("CreateEditableComboBoxCondition expected 'comboBoxCondition' not to be null");
            }
            // Requiring IsTextPatternAvailable splits combo boxes into those exposing the text
            // pattern and those that do not. Only the first group is returned.
            UIACondition textPatternAvailable = new UIACondition(UIAPropertyID.IsTextPatternAvailable, true);
            return comboBoxCondition & textPatternAvailable;
        }

        internal static UIACondition
        CreateComboBoxCondition()
        {
            return CreateConditionFromControlType(UIAControlType.ComboBox);
        }

        internal static UIACondition
        CreateListCondition()
        {
            return CreateConditionFromControlType(UIAControlType.List);
        }

        internal static UIACondition
        CreateListItemCondition()
        {
            return CreateConditionFromControlType(UIAControlType.ListItem);
        }
        internal static UIACondition
        CreateConditionForLandmarkType()
        {
            UIACondition condition = new UIACondition(UIAPropertyID.LandmarkType, UIALandmarkType.Custom);
            // Walks the enum from Form through Search inclusive and ORs each value onto the Custom
            // seed. Because this relies on the enum ordering, any value declared between Form and
            // Search is included as well.
            for (UIALandmarkType landmarkType = UIALandmarkType.Form; landmarkType <= UIALandmarkType.Search; landmarkType++)
            {
                condition |= new UIACondition(UIAPropertyID.LandmarkType, landmarkType);
            }
            return condition;
        }


        internal static UIACondition CreateRegionCondition()
        {
            // Matches an element whose ARIA role is any of the listed names, or one whose landmark
            // type comes from CreateConditionForLandmarkType. A region found either way counts.
            return new UIACondition(UIAPropertyID.AriaRole, "region")
                | new UIACondition(UIAPropertyID.AriaRole, "banner")
                | new UIACondition(UIAPropertyID.AriaRole, "complementary")
                | new UIACondition(UIAPropertyID.AriaRole, "contentinfo")
                | new UIACondition(UIAPropertyID.AriaRole, "form")
                | new UIACondition(UIAPropertyID.AriaRole, "main")
                | new UIACondition(UIAPropertyID.AriaRole, "navigation")
                | new UIACondition(UIAPropertyID.AriaRole, "search")
                | new UIACondition(UIAPropertyID.AriaRole, "application")
                | new UIACondition(UIAPropertyID.AriaRole, "article")

                | CreateConditionForLandmarkType();
        }
        
        internal static IUIAutomationElementArray GetDescendants(IUIAutomationElement element,
            IUIAutomationCondition condition,
            IUIAutomationCacheRequest cacheRequest)
        {
            if (element == null)
            {
                throw new System.Exception("GetDescendantsOfType expected 'element' not to be null");
            }

            if (condition == null)
            {
                throw new System.Exception("GetDescendants expected 'condition' not to be null");
            }

            if (cacheRequest == null)
            {
                throw new System.Exception("GetDescendants expected 'cacheRequest' not to be null");
            }

            // TreeScope_Descendants excludes element itself. The cache request makes each returned
            // element carry cached properties, so callers can read Cached values without another
            // query to the provider.
            IUIAutomationElementArray children = element.FindAllBuildCache(TreeScope.TreeScope_Descendants, condition, cacheRequest);
            return children;

        }

        internal static IUIAutomationElementArray GetAllMatching(IUIAutomationElement element,
            IUIAutomationCondition condition,
            IUIAutomationCacheRequest cacheRequest)
        {
             if (element == null)
            {
                throw new System.Exception("GetAllMatching expected 'element' not to be null");
            }

            if (condition == null)
            {
                throw new System.Exception("GetDescendants expected 'condition' not to be null");
            }

            if (cacheRequest == null)
            {
                throw new System.Exception("GetDescendants expected 'cacheRequest' not to be null");
            }

            // TreeScope_Subtree includes element itself, which is the only difference from
            // GetDescendants.
            IUIAutomationElementArray children = element.FindAllBuildCache(TreeScope.TreeScope_Subtree, condition, cacheRequest);
            return children;
        }

    }

}
