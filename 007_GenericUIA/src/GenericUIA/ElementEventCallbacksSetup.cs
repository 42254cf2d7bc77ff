/*
 * Listens for UI Automation events across the whole desktop and turns the relevant ones into
 * notifications about one current element. SetElementEventCallbacks creates a nested handler that
 * holds this object and the caller's callbacks, then registers it on the root element for property
 * changes, selection, layout invalidation and structure changes. RemoveElementEventCallbacks
 * detaches that handler again. While it is registered, the handler reaches the container's
 * m_elementNavigator to mark cached properties dirty or cached structure possibly invalid. It
 * calls ElementPropertyChanged only when the event's sender is the navigator's current element.
 */
using System;
using Interop.UIAutomation;
using UIAExtensions;
using Interop.Ace;
using System.Runtime.InteropServices;

namespace GenericUIA
{
    public class ElementEventCallbacksSetup : Position, IAceElementEventCallbacksSetup
    {
        /// <summary>
        /// HRESULT passed to Marshal.ThrowExceptionForHR when the callbacks argument is null, which
        /// raises an ArgumentException to the caller.
        /// </summary>
        private const int E_INVALIDARG = unchecked((int)0x80070057);
        /// <summary>
        /// Numeric UI Automation event and control-type ids, written out here because the handler
        /// compares raw ints against them.
        /// </summary>
        private const int UIA_LayoutInvalidatedEventId = 20008;
        private const int UIA_SelectionItem_ElementSelectedEventId = 20012;
        private const int UIA_RadioButtonControlTypeId = 50013;

        /// <summary>
        /// One static automation object shared by every instance and the nested handler;
        /// registration and removal both go through it.
        /// </summary>
        private static readonly CUIAutomation m_UIA = new CUIAutomation();
        /// <summary>
        /// A single object implements all three handler interfaces, so one instance is registered
        /// for every event kind and removed by reference later.
        /// </summary>
        protected class UIAElementChangedEventHandler : IUIAutomationPropertyChangedEventHandler, IUIAutomationEventHandler, IUIAutomationStructureChangedEventHandler
        {
            private ElementEventCallbacksSetup m_elementEventCallbacksSetup = null;
            private IAceElementEventCallbacks m_eventCallbacks = null;

            public UIAElementChangedEventHandler(ElementEventCallbacksSetup container, IAceElementEventCallbacks eventCallbacks)
            {
                if (eventCallbacks == null)
                {
                    throw new Exception("UIAElementChangedEventHandler : eventCallbacks are null");
                }

                m_elementEventCallbacksSetup = container;
                m_eventCallbacks = eventCallbacks;
            }

            public void ReleaseCallbacks()
            {
                // With the callbacks cleared, every handler method returns at its first check, so
                // events still arriving during removal are dropped.
                m_eventCallbacks = null;
            }

            internal void AddListeners(IUIAutomationElement element)
            {
                if (element == null)
                {
                    throw new Exception("UIAElementChangedEventHandler.AddListeners: element is null");
                }

                UIAConstants.UIAPropertyID[] propertyIDs = 
                {
                    UIAConstants.UIAPropertyID.ExpandCollapseExpandCollapseState,
                    UIAConstants.UIAPropertyID.IsEnabled,
                    UIAConstants.UIAPropertyID.Name,
                    UIAConstants.UIAPropertyID.RangeValueValue,
                    UIAConstants.UIAPropertyID.ToggleToggleState,
                    UIAConstants.UIAPropertyID.ValueValue
                };

                // On the root element, TreeScope_Subtree covers the root and everything below it;
                // the null cache request means nothing is prefetched with the events.
                m_UIA.AddPropertyChangedEventHandler(element, TreeScope.TreeScope_Subtree, null, this, propertyIDs);
                m_UIA.AddAutomationEventHandler(UIA_SelectionItem_ElementSelectedEventId, element, TreeScope.TreeScope_Subtree, null, this);
                m_UIA.AddAutomationEventHandler(UIA_LayoutInvalidatedEventId, element, TreeScope.TreeScope_Subtree, null, this);
                // TreeScope_Descendants excludes the root itself from structure-change events.
                m_UIA.AddStructureChangedEventHandler(element, TreeScope.TreeScope_Descendants, null, this);
            }

            public void HandlePropertyChangedEvent(IUIAutomationElement sender, int propertyID, object newValue)
            {
                if (m_eventCallbacks == null)
                {
                    return;
                }

                if (m_elementEventCallbacksSetup.m_elementNavigator.Element == null)
                {
                    return;
                }

                try
                {
                    // CompareElements returns nonzero for the same element, so a result of 0 means
                    // the sender is some other element and the event is ignored.
                    if (m_UIA.CompareElements(sender, m_elementEventCallbacksSetup.m_elementNavigator.Element) == 0)
                    {
                        return;
                    }

                    // The cache is dirtied before the notification so a callback that reads
                    // properties gets current values.
                    m_elementEventCallbacksSetup.m_elementNavigator.MarkCachedPropertiesAsDirty();
                    m_eventCallbacks.ElementPropertyChanged();
                }
                catch (Exception)
                {
                }
            }

            public void HandleAutomationEvent(IUIAutomationElement sender, int eventID)
            {
                if (m_eventCallbacks == null)
                {
                    return;
                }

                // Layout invalidation from any element dirties the cache. It is tested before the
                // current-element check and never raises a callback.
                if (eventID == UIA_LayoutInvalidatedEventId)
                {
                    m_elementEventCallbacksSetup.m_elementNavigator.MarkCachedPropertiesAsDirty();
                    return;
                }

                if (m_elementEventCallbacksSetup.m_elementNavigator.Element == null)
                {
                    return;
                }

                try
                {
                    if (m_UIA.CompareElements(sender, m_elementEventCallbacksSetup.m_elementNavigator.Element) == 0)
                    {
                        return;
                    }

                    // Only an ElementSelected event raised by a radio button leads to a
                    // notification. For example, selecting the current element when it is a list
                    // item only returns here.
                    if (eventID == UIA_SelectionItem_ElementSelectedEventId &&
                        sender.CurrentControlType == UIA_RadioButtonControlTypeId)
                    {
                        m_elementEventCallbacksSetup.m_elementNavigator.MarkCachedPropertiesAsDirty();
                        m_eventCallbacks.ElementPropertyChanged();
                    }
                }
                catch (Exception)
                {
                }
            }

            public void HandleStructureChangedEvent(IUIAutomationElement sender, StructureChangeType changeType, Array runtimeId)
            {
                if (m_eventCallbacks == null)
                {
                    return;
                }

                // Any structure change under the root flags the cached structure, without
                // comparing the sender and without notifying the callbacks.
                m_elementEventCallbacksSetup.m_elementNavigator.MarkCachedStructureAsPossiblyInvalid();
            }
        }

        private UIAElementChangedEventHandler m_ChangeEventHandler = null;

        public ElementEventCallbacksSetup(IUIAutomationElement element) : base(element)
        {
        }

        public void SetElementEventCallbacks(IAceElementEventCallbacks eventCallbacks)
        {
            if (eventCallbacks == null)
            {
                Marshal.ThrowExceptionForHR(E_INVALIDARG);
                return;
            }

            // Only one handler exists per object, so a later call keeps the first callbacks and
            // ignores the new ones.
            if (m_ChangeEventHandler != null)
            {
                return;
            }

            // Failures here are swallowed, so the caller sees no error. If AddListeners throws
            // after the handler is assigned, later calls return at the check above.
            try
            {
                IUIAutomationElement element = m_UIA.GetRootElement();
                if (element == null)
                {
                    throw new Exception("SetElementEventCallbacks: rootElement is null");
                }

                m_ChangeEventHandler = new UIAElementChangedEventHandler(this, eventCallbacks);
                m_ChangeEventHandler.AddListeners(element);
            }
            catch (Exception)
            {
            }
        }

        public void RemoveElementEventCallbacks()
        {
            if (m_ChangeEventHandler != null)
            {
                // Callbacks are released before unregistering so that events racing with removal
                // do nothing.
                m_ChangeEventHandler.ReleaseCallbacks();

                try
                {
                    IUIAutomationElement element = m_UIA.GetRootElement();
                    // Removal passes the root element and the same handler instance that were used
                    // for registration.
                    m_UIA.RemovePropertyChangedEventHandler(element, m_ChangeEventHandler);
                    m_UIA.RemoveAutomationEventHandler(UIA_SelectionItem_ElementSelectedEventId, element, m_ChangeEventHandler);
                    m_UIA.RemoveAutomationEventHandler(UIA_LayoutInvalidatedEventId, element, m_ChangeEventHandler);
                    m_UIA.RemoveStructureChangedEventHandler(element, m_ChangeEventHandler);
                }
                catch (Exception)
                {
                }
            }

            // The field is cleared even when removal threw, which lets a later
            // SetElementEventCallbacks register a new handler.
            m_ChangeEventHandler = null;
        }
    }
}
