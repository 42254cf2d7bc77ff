/*
 * Moves a navigator's current position through a UI Automation element tree. It can move to the
 * next or prior element of a requested kind, or to the next or prior keyboard-focusable element.
 * An element kind is turned into a UIA condition by three lookup tables, optionally negated, and
 * ANDed with the navigator's own cursor condition to build a filtered tree walker. Forward search
 * walks that filtered view in pre-order and backward search in reverse pre-order. Type moves
 * repeat the step until the navigator accepts a candidate, then move the navigator there, and
 * failures surface as false or Ace_MoveFailed rather than as exceptions.
 */
using System;
using Interop.Ace;
using Interop.UIAutomation;
using UIAConditions;
using UIAConstants;

namespace GenericUIA
{
	public class QuickNav : Find, Interop.Ace.IAceQuickNav
	{
		public QuickNav(IUIAutomationElement element) : base(element) { }

		public bool MoveToNextElement(Ace_ElementTypeID elementID)
		{
			return MoveByDirectionToElement(Direction.Forward, elementID, true);
		}

		public bool MoveToPriorElement(Ace_ElementTypeID elementID)
		{
			return MoveByDirectionToElement(Direction.Back, elementID, true);
		}

		/// <summary>
		/// Different type negates the kind's condition, so the move lands on the nearest element
		/// that does not match it, such as the first non-link after a run of links.
		/// </summary>
		public bool MoveToNextElementOfDifferentType(Ace_ElementTypeID elementID)
		{
			return MoveByDirectionToElement(Direction.Forward, elementID, false);
		}

		public bool MoveToPriorElementOfDifferentType(Ace_ElementTypeID elementID)
		{
			return MoveByDirectionToElement(Direction.Back, elementID, false);
		}

		/// <summary>
		/// Searches from the navigator's current element for the next element whose
		/// IsKeyboardFocusable is true, without the IsWantedElement filter used by type moves.
		/// Ace_MovedFocus means SetFocus was called because the element lacked focus, and
		/// Ace_MovedCursor means it already had focus. Any exception, including one from the walk,
		/// yields Ace_MoveFailed.
		/// </summary>
		public Ace_MoveResult MoveToNextFocusableElement()
		{
			try
			{
				var uiaCondition = new UIACondition( UIAPropertyID.IsKeyboardFocusable, true );

				var element = FindNextElement( uiaCondition.Value, m_elementNavigator.Element );
				if ( element == null )
					return Ace_MoveResult.Ace_MoveFailed;

				// The navigator is moved before focus is changed, so its position follows the
				// found element in both success results.
				m_elementNavigator.MoveToElementAndUpdatePosition( element );

				// CachedHasKeyboardFocus is an integer BOOL read from the cache built during the
				// walk; 0 means the element does not have focus.
				if ( element.CachedHasKeyboardFocus == 0 )
				{
                    element.SetFocus();
					return Ace_MoveResult.Ace_MovedFocus;
				}

				return Ace_MoveResult.Ace_MovedCursor;

            }
			catch ( Exception )
			{
				return Ace_MoveResult.Ace_MoveFailed;
			}
        }

        /// <summary>
        /// Mirror of MoveToNextFocusableElement that uses the reverse-order search and returns the
        /// same result codes.
        /// </summary>
        public Ace_MoveResult MoveToPriorFocusableElement()
        {
            try
            {
                var uiaCondition = new UIACondition( UIAPropertyID.IsKeyboardFocusable, true );

                var element = FindPriorElement( uiaCondition.Value, m_elementNavigator.Element );
                if ( element == null )
                    return Ace_MoveResult.Ace_MoveFailed;

                m_elementNavigator.MoveToElementAndUpdatePosition( element );

                if ( element.CachedHasKeyboardFocus == 0 )
                {
					element.SetFocus();
                    return Ace_MoveResult.Ace_MovedFocus;
                }

                return Ace_MoveResult.Ace_MovedCursor;

            }
            catch ( Exception )
            {
                return Ace_MoveResult.Ace_MoveFailed;
            }
        }


        public byte[] GetElement()
		{
			return GetCurrentElement();
		}

		/// <summary>
		/// Tries the control-type table, then the heading table, then the composite table, and the
		/// first non-null result wins. An ID that none of them know gives null, which makes
		/// MoveByDirectionToElement return false.
		/// </summary>
		protected IUIAutomationCondition GetConditionForElementID(Ace_ElementTypeID elementID)
		{
			UIACondition retValue = GetControlTypeConditionForElementID(elementID);
			if (retValue == null)
				retValue = GetHeadingLevelConditionForElementID(elementID);
			if (retValue == null)
				retValue = GetConditionForComplexType(elementID);
			return retValue?.Value;
		}

		/// <summary>
		/// The cursor condition is ANDed in so that quick navigation only stops on elements that
		/// also meet the navigator's own filter. Both inputs must be non-null or this throws, and
		/// the callers in this class catch that.
		/// </summary>
		protected IUIAutomationTreeWalker GetQuickNavTreewalker(IUIAutomationCondition condition)
		{
			if (m_elementNavigator.VirtualUIACursorCondition == null)
				throw new Exception("GetQuickNavTreewalker Expected m_VirtualUIACursorCondition not to be null");
			if (condition == null)
				throw new Exception("GetQuickNavTreewalker Expected condition not to be null");

			var quickNavCondition = m_UIA.CreateAndCondition(m_elementNavigator.VirtualUIACursorCondition, condition);
			if (quickNavCondition == null)
				throw new Exception("GetQuickNavTreewalker Expected quickNavCondition not to be null");

			return m_UIA.CreateTreeWalker(quickNavCondition);
		}

		/// <summary>
		/// List and list item use dedicated NavServices builders rather than a plain control-type
		/// condition.
		/// </summary>
		private UIACondition GetControlTypeConditionForElementID(Ace_ElementTypeID elementID)
		{
			switch (elementID)
			{
				case Ace_ElementTypeID.Ace_Element_Button:
					return NavServices.CreateConditionFromControlType(UIAControlType.Button);
				case Ace_ElementTypeID.Ace_Element_Checkbox:
					return NavServices.CreateConditionFromControlType(UIAControlType.CheckBox);
				case Ace_ElementTypeID.Ace_Element_Combobox:
					return NavServices.CreateConditionFromControlType(UIAControlType.ComboBox);
				case Ace_ElementTypeID.Ace_Element_Image:
					return NavServices.CreateConditionFromControlType(UIAControlType.Image);
				case Ace_ElementTypeID.Ace_Element_Link:
					return NavServices.CreateConditionFromControlType(UIAControlType.Hyperlink);
				case Ace_ElementTypeID.Ace_Element_List:
					return NavServices.CreateListCondition();
				case Ace_ElementTypeID.Ace_Element_ListItem:
					return NavServices.CreateListItemCondition();
				case Ace_ElementTypeID.Ace_Element_RadioButton:
					return NavServices.CreateConditionFromControlType(UIAControlType.RadioButton);
				case Ace_ElementTypeID.Ace_Element_TabItem:
					return NavServices.CreateConditionFromControlType(UIAControlType.TabItem);
				case Ace_ElementTypeID.Ace_Element_Table:
					return NavServices.CreateConditionFromControlType(UIAControlType.Table);
				case Ace_ElementTypeID.Ace_Element_Text:
					return NavServices.CreateConditionFromControlType(UIAControlType.Text);
				default:
					break;
			}
			return null;
		}

		private UIACondition GetHeadingLevelConditionForElementID(Ace_ElementTypeID elementID)
		{
			switch (elementID)
			{
				case Ace_ElementTypeID.Ace_Element_Heading:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel_None);
				case Ace_ElementTypeID.Ace_Element_Heading1:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel1);
				case Ace_ElementTypeID.Ace_Element_Heading2:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel2);
				case Ace_ElementTypeID.Ace_Element_Heading3:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel3);
				case Ace_ElementTypeID.Ace_Element_Heading4:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel4);
				case Ace_ElementTypeID.Ace_Element_Heading5:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel5);
				case Ace_ElementTypeID.Ace_Element_Heading6:
					return NavServices.CreateHeadingLevelCondition(UIAHeadingLevel.HeadingLevel6);
				default:
					break;
			}
			return null;
		}

		private UIACondition GetConditionForComplexType(Ace_ElementTypeID elementID)
		{
			switch (elementID)
			{
				case Ace_ElementTypeID.Ace_Element_Edit:
					return NavServices.CreateEditCondition();
				case Ace_ElementTypeID.Ace_Element_FormControls:
					return NavServices.CreateFormControlCondition();
				case Ace_ElementTypeID.Ace_Element_Region:
					return NavServices.CreateRegionCondition();
				default:
					break;
			}
			return null;
		}

		/// <summary>
		/// A null condition from an unknown ID, or a failed NOT, yields false, and any exception
		/// thrown during the search is turned into false.
		/// </summary>
		private bool MoveByDirectionToElement(Direction direction, Ace_ElementTypeID elementID, bool ofSameType)
		{
			try
			{
				var condition = GetConditionForElementID(elementID);
				if (condition == null)
					return false;
				if (!ofSameType)
					condition = m_UIA.CreateNotCondition(condition);
				if (condition == null)
					return false;
				// Direction is only compared here; its numeric values are not used.
				return direction == Direction.Forward ? MoveToNextInstance(condition) : MoveToPriorInstance(condition);
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Each candidate becomes the start of the next search, so elements the navigator rejects
		/// through IsWantedElement are stepped over one by one. The loop stops when an accepted
		/// element is found or the walk runs off the end of the tree, and the navigator is left
		/// unchanged when nothing is found.
		/// </summary>
		private bool MoveToNextInstance(IUIAutomationCondition condition)
		{
			if (condition == null)
				throw new Exception("MoveToNextInstance expected 'condition' not to be null");

			var element = m_elementNavigator.Element;
			bool found = false;
			while (element != null && !found)
			{
				element = FindNextElement(condition, element);
				if (element != null)
					found = m_elementNavigator.IsWantedElement(element);
			}
			if (element == null)
				return false;
			m_elementNavigator.MoveToElementAndUpdatePosition(element);
			return true;
		}

		/// <summary>
		/// Returns the next element in pre-order over the filtered view: the first child, else the
		/// next sibling, else the next sibling of the nearest ancestor that has one. For example,
		/// from a leaf whose parent has no later sibling but whose grandparent does, the
		/// grandparent's next sibling is returned. Null means the end of the tree was reached.
		/// </summary>
		private IUIAutomationElement FindNextElement(IUIAutomationCondition condition, IUIAutomationElement startFromElement)
		{
			var treeWalker = GetQuickNavTreewalker(condition);
			if (treeWalker == null)
				throw new Exception("FindNextElement Expected treewalker not to be null");
			
			IUIAutomationElement firstChild = null;
			IUIAutomationElement nextSibling = null;
			IUIAutomationElement ancestor = null;

			// Children are tried first so that a matching element nested inside the start element
			// is found before anything after it.
			firstChild = treeWalker.GetFirstChildElementBuildCache(startFromElement, m_elementNavigator.CacheRequest);
			if (firstChild != null)
				return firstChild;

			nextSibling = treeWalker.GetNextSiblingElementBuildCache(startFromElement, m_elementNavigator.CacheRequest);
			if (nextSibling != null)
				return nextSibling;

			ancestor = treeWalker.GetParentElementBuildCache(startFromElement, m_elementNavigator.CacheRequest);
			while (ancestor != null)
			{
				nextSibling = treeWalker.GetNextSiblingElementBuildCache(ancestor, m_elementNavigator.CacheRequest);
				if (nextSibling != null)
					return nextSibling;
				ancestor = treeWalker.GetParentElementBuildCache(ancestor, m_elementNavigator.CacheRequest);
			}
			return null;
		}

		/// <summary>
		/// Same loop as MoveToNextInstance, but stepping backward.
		/// </summary>
		private bool MoveToPriorInstance(IUIAutomationCondition condition)
		{
			if (condition == null)
				throw new Exception("MoveToPriorInstance expected 'condition' not to be null");

			var element = m_elementNavigator.Element;
			bool found = false;
			while (element != null && !found)
			{
				element = FindPriorElement(condition, element);
				if (element != null)
					found = m_elementNavigator.IsWantedElement(element);
			}
			if (element == null)
				return false;
			m_elementNavigator.MoveToElementAndUpdatePosition(element);
			return true;
		}

		/// <summary>
		/// Returns the previous element in pre-order: the deepest last descendant of the previous
		/// sibling, or the parent when there is no previous sibling, or null when neither exists.
		/// </summary>
		private IUIAutomationElement FindPriorElement(IUIAutomationCondition condition, IUIAutomationElement startFromElement)
		{
			var treeWalker = GetQuickNavTreewalker(condition);
			if (treeWalker == null)
				throw new Exception("FindPriorElement Expected treewalker not to be null");

			IUIAutomationElement priorSibling = null;
			IUIAutomationElement lastChild = null;
			IUIAutomationElement parent = null;

			// See if a prior sibling has a child. If so, find it's last child's
			// child recursively. If there is no prior sibling, return the parent.
			priorSibling = treeWalker.GetPreviousSiblingElementBuildCache(startFromElement, m_elementNavigator.CacheRequest);
			if (priorSibling != null)
			{
				lastChild = treeWalker.GetLastChildElementBuildCache(priorSibling, m_elementNavigator.CacheRequest);
				// Descends through last children down to a leaf. A previous sibling P whose last
				// child C has a last child D yields D.
				while (lastChild != null)
				{
					priorSibling = lastChild;
					lastChild = treeWalker.GetLastChildElementBuildCache(priorSibling, m_elementNavigator.CacheRequest);
				}
				return priorSibling;
			}
			// The parent is the right answer for reverse pre-order because a parent comes before
			// all of its children.
			parent = treeWalker.GetParentElementBuildCache(startFromElement, m_elementNavigator.CacheRequest);
			if (parent == null)
				return null;
			return parent;
		}

		private enum Direction
		{ Forward = 1, Back = -1 };
	}
}
