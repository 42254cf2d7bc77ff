/*
 * Text search for the cursor. FindText turns a direction into a forward or backward flag, and
 * FindElementString hands the search to the inherited element navigator, returning false if it
 * throws.
 */
using System;
using Interop.Ace;
using Interop.UIAutomation;


namespace GenericUIA
{
    public class Find : Location, IAceFind
    {
        public Find(IUIAutomationElement element) : base(element)
        {
        }

        public bool FindText(string searchText, Ace_Direction direction, bool caceSensitive)
        {
            switch (direction)
            {
                case Ace_Direction.Ace_Direction_Forward:
                    return FindElementString(searchText, true, caceSensitive);

                case Ace_Direction.Ace_Direction_Backward:
                    return FindElementString(searchText, false, caceSensitive);
            }

            // Any direction other than forward or backward is reported as not found, without
            // searching.
            return false;
        }

        public bool FindElementString(string searchString, bool searchNext, bool caseSensitive)
        {
            try
            {
                return m_elementNavigator.FindElement(searchString, searchNext, caseSensitive);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
