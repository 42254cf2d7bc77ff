/*
 * Serves one application's root element to the Ace engine. It lazily creates a single browse
 * cursor of the selected type and discards it when a different type is set, so the next read
 * builds a new cursor. The restriction is stored and applied to the current cursor and to every
 * cursor created later. Focus updates create the cursor if needed and move it to the focused
 * element.
 */
using Interop.Ace;
using Interop.UIAutomation;
using UIAExtensions;

namespace GenericUIA
{
    /// <summary>
    /// The root object the Ace engine creates for an application: hands out the browse cursor of the type it
    /// sets (JAWS, Invisible or Virtual), the caret position, and follows focus changes.
    /// </summary>
    public class Area : IAceArea, IAceTabOrderNavigableArea
    {
        /// <summary>
        /// One UI Automation object shared by every Area.
        /// </summary>
        private static readonly CUIAutomation m_UIA = new CUIAutomation();
        private readonly IUIAutomationCacheRequest m_cacheRequest;
        private readonly IUIAutomationElement m_element;
        private Cursor? m_cursor;
        private Ace_CursorTypes m_cursorType = Ace_CursorTypes.Ace_CursorJawsUIA;
        private Ace_RestrictionTypes m_restrictionType = Ace_RestrictionTypes.Ace_RestrictionAppElement;

        public Area(IUIAutomationElement element)
        {
            // Position reads the cached process id of the element it starts on
            m_cacheRequest = m_UIA.CreateCacheRequest();
            m_cacheRequest.AddProperties([UIAConstants.UIAPropertyID.ProcessId, UIAConstants.UIAPropertyID.ControlType]);
            // BuildUpdatedCache returns a new element carrying the cached process id and control
            // type. CaretPosition compares against that cache.
            m_element = element.BuildUpdatedCache(m_cacheRequest);
        }

        public IAceCursor BrowseCursor => m_cursor ??= CreateCursor();

        public IAcePosition CaretPosition
        {
            get
            {
                // The caret is at the focused element when it belongs to this application
                IUIAutomationElement focused = m_UIA.GetFocusedElementBuildCache(m_cacheRequest);
                // For example, when focus sits in another application's window, the process ids
                // differ and the caret falls back to the root element.
                if (focused == null || focused.CachedProcessId != m_element.CachedProcessId)
                    focused = m_element;
                return new Position(focused);
            }
        }

        public Ace_Providers ProviderID => Ace_Providers.Ace_ProviderGenericUIA;

        public Ace_CursorTypes CursorType
        {
            set
            {
                // Setting the same type keeps the existing cursor and its position. A different
                // type drops the cursor, and the new one starts at the root element.
                if (value == m_cursorType && m_cursor != null)
                    return;
                m_cursorType = value;
                m_cursor = null;
            }
        }

        public Ace_RestrictionTypes CursorRestriction
        {
            set
            {
                m_restrictionType = value;
                if (m_cursor != null)
                    m_cursor.RestrictionType = value;
            }
        }

        private Cursor CreateCursor()
        {
            // Any type other than Invisible or Virtual gets a JAWS cursor.
            Cursor cursor = m_cursorType switch
            {
                Ace_CursorTypes.Ace_CursorInvisibleUIA => new InvisibleCursor(m_element),
                Ace_CursorTypes.Ace_CursorVirtualUIA => new VirtualCursor(m_element),
                _ => new JAWSCursor(m_element),
            };
            cursor.RestrictionType = m_restrictionType;
            return cursor;
        }

        public bool IsInterimFocusChange()
        {
            // With no cursor created yet, there is no interim focus change to report.
            return m_cursor != null && m_cursor.IsInterimFocusChange();
        }

        public void ClearInterimFocusChange()
        {
            m_cursor?.ClearInterimFocusChange();
        }

        public void UpdatePosition(IUIAutomationElement element)
        {
            // Creates the cursor if a focus update arrives before BrowseCursor has ever been read.
            m_cursor ??= CreateCursor();
            m_cursor.ElementNavigator.MoveToElementAndUpdatePosition(element);
        }
    }
}
