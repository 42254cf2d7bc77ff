/*
 * Converts between an ACE navigation location, which is a screen point plus a text offset, and the
 * element held by the element navigator. GetLocation reports the current element's point together
 * with the current text position offset. SetLocation goes the other way: it resolves the point to
 * an element through GetElementAtPoint, checks it with the navigator's IsWantedElement, makes it
 * current and then updates position info with the received offset. GetElementAtPoint only
 * hit-tests points that fall inside the root element's bounding rectangle.
 */
using Interop.Ace;
using Interop.UIAutomation;
using System;
using System.Linq;
using WinApiWrappers;

namespace GenericUIA
{
    public class Location : Actions, IAceLocation // Interop.Ace.IAceLocation interface
    {
        public Location(IUIAutomationElement element) : base(element)
        {
        }

        public AceNavLocation GetLocation()
        {
            // The point starts at (0,0), so if GetElementPoint fails the location still carries
            // the offset but has zero coordinates.
            AceNavLocation location = default(AceNavLocation);
            location.data.locAsPointAndOffset.ptLocation.x = 0;
            location.data.locAsPointAndOffset.ptLocation.y = 0;
            location.data.locAsPointAndOffset.offset = this.m_textPosition.Offset;
            location.type = __MIDL___MIDL_itf_AceProxy_0000_0004_0002.LocationAsPointAndOffset_Type;

            Interop.UIAutomation.tagPOINT elementPoint;
            if (UIAElementUtilities.GetElementPoint(m_elementNavigator.Element, out elementPoint))
            {
                location.data.locAsPointAndOffset.ptLocation.x = elementPoint.x;
                location.data.locAsPointAndOffset.ptLocation.y = elementPoint.y;
            }
            return location;
        }

        ////////////////////////////////////////////////////////////////////////////////
        // GetApplicationRect()
        // Returns the bounding rect of the root element, or an empty rect if there is none.

        private Interop.UIAutomation.tagRECT GetApplicationRect()
        {
            // An all-zero rectangle is returned when there is no current element or no root
            // element, and IsTagRectEmpty reads it as "no rectangle".
            Interop.UIAutomation.tagRECT rect = default(Interop.UIAutomation.tagRECT);
            rect.bottom = 0;
            rect.top = 0;
            rect.left = 0;
            rect.right = 0;

            if (this.m_elementNavigator.Element == null)
            {
                return rect;
            }

            Interop.UIAutomation.IUIAutomationElement parent = this.m_elementNavigator.FindRootElement();
            if (parent == null)
            {
                return rect;
            }

            // This reads the root's cached bounding rectangle rather than querying it live.
            rect = parent.CachedBoundingRectangle;
            return rect;
        }

        private bool IsTagRectEmpty(Interop.UIAutomation.tagRECT rect)
        {
            // Only an exactly all-zero rectangle counts as empty; a rectangle at the origin with
            // nonzero size does not.
            return rect.bottom == 0 && rect.top == 0 && rect.left == 0 && rect.right == 0;
        }

        bool IsPointInRect(Interop.UIAutomation.tagPOINT pt, Interop.UIAutomation.tagRECT rect)
        {
            // Edges are inclusive: for left=0, right=100, top=0, bottom=50, the point (100,50) is
            // inside and (101,50) is not.
            return ((pt.x >= rect.left) && (pt.x <= rect.right) && (pt.y <= rect.bottom) && (pt.y >= rect.top));
        }

        private IUIAutomationElement GetFirstFocusableDescendant(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("GetFirstClickableDescendant expected 'element' not to be null");
            }

            UIAConditions.UIACondition focusableCondition = new UIAConditions.UIACondition(UIAConstants.UIAPropertyID.IsKeyboardFocusable, true);
            IUIAutomationCondition condition = focusableCondition.Value;

            // Searches descendants only, not the element itself, caching with the navigator's
            // cache request; the result can be null when nothing is focusable.
            return element.FindFirstBuildCache(TreeScope.TreeScope_Descendants, condition, this.m_elementNavigator.CacheRequest);

        }

        private IUIAutomationElement GetElementAtPoint(Interop.UIAutomation.tagPOINT pt)
        {
            try
            {
                Interop.UIAutomation.tagRECT rect = GetApplicationRect();
                // For example, a point outside the application's rectangle, or an unknown
                // rectangle, skips hit-testing and falls back to the current element.
                if (!IsTagRectEmpty(rect) && IsPointInRect(pt, rect))
                {
                    return Position.m_UIA.ElementFromPointBuildCache(pt, this.m_elementNavigator.CacheRequest);
                }

                // In WebKit applications
                // - Clicking on several elements returns the whole document which yields the wrong caret position.
                // - Empty headings cannot not be clicked on.
                // - WebKit may return elements from Firefox!

                Interop.UIAutomation.IUIAutomationElement element = this.m_elementNavigator.Element;
                // 50032 is the window control type, as the comment says; a window is swapped for
                // its first keyboard-focusable descendant.
                if (element.CachedControlType == 50032) // Window control type
                {
                    element = GetFirstFocusableDescendant(element);
                }

                return element;
            }
            catch (System.Exception)
            {
                // Any failure, including a null current element or the exception from
                // GetFirstFocusableDescendant, yields null, so SetLocation leaves the navigator
                // unchanged.
                return null;
            }
        }

        public void SetLocation(AceNavLocation location)
        {
            // This is a Point location
            switch (location.type)
            {
                case __MIDL___MIDL_itf_AceProxy_0000_0004_0002.LocationAsPointAndOffset_Type:
                    {
                        // Get the element at the desired point in the Application
                        Interop.Ace.tagPOINT targetPointAce = location.data.locAsPointAndOffset.ptLocation;
                        Interop.UIAutomation.tagPOINT targetPointUIA;
                        // The ACE and UIA point structs are distinct types, so the coordinates are
                        // copied field by field.
                        targetPointUIA.x = targetPointAce.x;
                        targetPointUIA.y = targetPointAce.y;

                        Interop.UIAutomation.IUIAutomationElement clickableElement = GetElementAtPoint(targetPointUIA);
                        if (clickableElement == null)
                        {
                            return;
                        }

                        // If the element found matches the criteria, update ElementNavigator
                        // otherwise leave the cursor where it is!
                        if (!this.m_elementNavigator.IsWantedElement(clickableElement))
                        {
                            return;
                        }

                        // The element is assigned before UpdatePositionInfo runs, so the offset is
                        // applied once the navigator points at the new element.
                        this.m_elementNavigator.Element = clickableElement;

                        // Update the caret range using the received offset as the new starting point.
                        this.UpdatePositionInfo(location.data.locAsPointAndOffset.offset);
                        break;
                    }

                // Location types other than point-and-offset are ignored and change nothing.
                default:
                    {
                        break;
                    }
            }
        }
    }
}
