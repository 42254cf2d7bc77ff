/*
 * Builds the list of one element type for the cursor's application. It searches the root's
 * descendants in a single query for elements of that type or for the cursor's own element. It then
 * walks the results in tree order and inserts the caret marker at the cursor's place. Any failure,
 * a type with no condition or a missing root yields null.
 */
using System;
using Interop.Ace;
using Interop.UIAutomation;

namespace GenericUIA
{
    /// <summary>
    /// Element lists (IAceCollections): every wanted element of a type in the application, in tree order,
    /// with the caret marker at the cursor's place.
    /// </summary>
    public class Collections : Existence, IAceCollections
    {
        /// <summary>
        /// UI Automation's RuntimeId property, used to match the cursor's element by identity.
        /// </summary>
        private const int UIA_RuntimeIdPropertyId = 30000;

        public Collections(IUIAutomationElement element) : base(element)
        {
        }

        public IAceCollection GetElementCollection(Ace_ElementTypeID elementID)
        {
            try
            {
                return GetElementCollectionInternal(elementID);
            }
            catch (Exception)
            {
                // Exceptions from UI Automation calls end the request with null, the same as an
                // unsupported type.
                return null;
            }
        }

        private IAceCollection GetElementCollectionInternal(Ace_ElementTypeID elementID)
        {
            IUIAutomationCondition condition = GetConditionForElementID(elementID);
            if (condition == null)
                return null;

            IUIAutomationElement current = m_elementNavigator.Element;
            IUIAutomationElement root = m_elementNavigator.FindRootElement();
            if (current == null || root == null)
                return null;

            // The cursor's element is searched with the matches so that the caret lands at its place in tree order
            IUIAutomationCondition typeCondition = m_UIA.CreateAndCondition(m_elementNavigator.VirtualUIACursorCondition, condition);
            // Adds the cursor's element to the search even when it is not of the requested type,
            // so its tree position is known.
            IUIAutomationCondition currentCondition = m_UIA.CreatePropertyCondition(UIA_RuntimeIdPropertyId, current.GetRuntimeId());
            IUIAutomationElementArray results = NavServices.GetDescendants(root, m_UIA.CreateOrCondition(typeCondition, currentCondition), m_elementNavigator.CacheRequest);
            if (results == null)
                return null;

            // Tells apart a cursor element that belongs in the list from one present only for the
            // caret.
            bool currentMatches = current.FindFirst(TreeScope.TreeScope_Element, typeCondition) != null;
            var elementCollection = new ElementCollection(this);
            bool caretAdded = false;
            for (int i = 0; i < results.Length; i++)
            {
                IUIAutomationElement element = results.GetElement(i);
                // CompareElements returns nonzero for the same element, so the caret goes at the
                // first result that is the cursor's element. For example, results A, Cur, B give
                // A, caret, Cur, B if Cur matches the type, and A, caret, B if it does not.
                if (!caretAdded && m_UIA.CompareElements(element, current) != 0)
                {
                    elementCollection.AddCaret();
                    caretAdded = true;
                    if (!currentMatches)
                        continue;
                }
                // Matches, including the cursor's own element, still pass the navigator's
                // wanted-element filter.
                if (m_elementNavigator.IsWantedElement(element))
                    elementCollection.Add(element);
            }
            // If the cursor's element was not among the results, the caret goes at the end.
            if (!caretAdded)
                elementCollection.AddCaret();

            return elementCollection;
        }
    }
}
