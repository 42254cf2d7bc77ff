/*
 * Answers whether a kind of element is present for the cursor by building a UI Automation
 * condition and testing whether anything matches it. ElementExists joins the element-type
 * condition with the navigator's virtual cursor condition and searches the subtree of the
 * navigator's root element. The form control, heading and region checks pass a NavServices
 * condition to the inherited quick-navigation walker lookup. Every method turns a missing
 * condition, a missing root or any exception into false, so false covers both an absent element
 * and a lookup that failed.
 */
using System;
using Interop.Ace;
using Interop.UIAutomation;


namespace GenericUIA
{
    public class Existence : Cursor, IAceExistence
    {
        public Existence(IUIAutomationElement element) : base(element)
        {
        }

        /// <summary>
        /// Returns true only when some element matches both the requested type and the virtual
        /// cursor condition. If either condition is null the method returns false rather than
        /// searching with a looser condition.
        /// </summary>
        public bool ElementExists(Ace_ElementTypeID elementID)
        {
            try
            {
                IUIAutomationCondition condition = this.GetConditionForElementID(elementID);
                if (condition == null)
                {
                    return false;
                }

                if (m_elementNavigator.VirtualUIACursorCondition == null)
                {
                    return false;
                }

                // Joining the two conditions with AND restricts the match to the virtual subtree,
                // so an element of the right type outside that subtree does not count.
                IUIAutomationCondition conditionOnVirtualSubtree = Position.m_UIA.CreateAndCondition(m_elementNavigator.VirtualUIACursorCondition, condition);
                if (conditionOnVirtualSubtree == null)
                {
                    return false;
                }

                IUIAutomationElement rootElement = m_elementNavigator.FindRootElement();
                if (rootElement == null)
                {
                    return false;
                }
                
                // TreeScope_Subtree includes the root itself, so the root element alone can
                // satisfy the query.
                IUIAutomationElement foundElement = rootElement.FindFirst(TreeScope.TreeScope_Subtree, conditionOnVirtualSubtree);
                return foundElement != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool FormControlExists()
        {
            try
            {
                UIAConditions.UIACondition condition = NavServices.CreateFormControlCondition();
                if (condition == null)
                {
                    return false;
                }

                // The returned walker is only checked against null: a non-null result counts as at
                // least one form control being reachable.
                var quickNavQuery = this.GetQuickNavTreewalker(condition.Value);
                return quickNavQuery != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool HeadingExists()
        {
            try
            {
                // With its default level this condition is negated, so it matches any element
                // whose heading level is not HeadingLevel_None, which means headings of every
                // level.
                UIAConditions.UIACondition condition = NavServices.CreateHeadingLevelCondition();
                if (condition == null)
                {
                    return false;
                }

                var quickNavQuery = this.GetQuickNavTreewalker(condition.Value);
                return quickNavQuery != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool RegionExists()
        {
            try
            {
                UIAConditions.UIACondition condition = NavServices.CreateRegionCondition();
                if (condition == null)
                {
                    return false;
                }

                var quickNavQuery = this.GetQuickNavTreewalker(condition.Value);
                return quickNavQuery != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
