/*
 * Moves a cursor through a UI Automation element tree in document order and tracks which container
 * elements the virtual cursor is inside. The constructor builds one cache request, a chain of
 * conditions and three tree walkers from them. Navigation walks go through the Get*Element
 * helpers, which pick the scan or virtual walker by cursor type and, when asked, push or pop
 * entries on the Containers stack. The Search*InTree methods chain those helpers into forward and
 * reverse pre-order steps, bounded by an optional restriction element. The public Navigate*,
 * FindElement and FindRootElement methods loop those steps, keep only elements that pass
 * IsWantedElement, then update m_element and the shared Position.
 */
using Interop.UIAutomation;
using Interop.Ace;

using UIAExtensions;
using System.Diagnostics.CodeAnalysis;

namespace GenericUIA
{
    /// <summary>
    /// Holds one current element plus everything needed to move it. Callers switch cursor and
    /// restriction type through the properties, navigate with the public methods, and flag stale
    /// caches through the Mark* methods before calling RefreshElement.
    /// </summary>
    public class ElementNavigator
    {
        /// <summary>
        /// The cursor position. It is null only if a caller assigns null through Element. In that
        /// case most navigation methods return false or null, and RefreshElement reseeds it from
        /// the focused element.
        /// </summary>
        private IUIAutomationElement? m_element;

        /// <summary>
        /// Built once in the constructor and passed to every *BuildCache walker call, so each
        /// element handed out by navigation already carries the properties and patterns listed in
        /// CreateCacheRequest.
        /// </summary>
        private IUIAutomationCacheRequest m_CacheRequest;
        /// <summary>
        /// Exposed read-only so other code can fetch elements carrying the same cached data this
        /// class reads.
        /// </summary>
        public IUIAutomationCacheRequest CacheRequest => m_CacheRequest;

        /// <summary>
        /// Stack of entered containers for the virtual cursor. The CursorType setter creates it
        /// when the type becomes Ace_CursorVirtualUIA and sets it to null for any other type, so
        /// every container helper checks it for null first.
        /// </summary>
        private Containers? m_VirtualCursorContainers;

        /// <summary>
        /// Building blocks for the walker conditions below. All are created in CreateConditions,
        /// which depends on m_PositionContainer already being set because the process condition
        /// reads its ProcessID.
        /// </summary>
        private IUIAutomationCondition m_IsNotContentCondition;
        private IUIAutomationCondition m_IsContentCondition;
        private IUIAutomationCondition m_processIdCondition;
        private IUIAutomationCondition m_IsNotOffscreenCondition;
        private IUIAutomationCondition m_scanCursorCondition;

        /// <summary>
        /// Process-and-content filter without the offscreen test, so the virtual cursor also
        /// reaches elements that are scrolled out of view.
        /// </summary>
        private IUIAutomationCondition m_VirtualUIACursorCondition;
        public IUIAutomationCondition VirtualUIACursorCondition => m_VirtualUIACursorCondition;

        /// <summary>
        /// Matches the control types that can act as a list, grid, table, group or tree container.
        /// It is combined with the scan condition into m_RestrictionContainerCondition, which
        /// SetRestrictionType uses to find the enclosing container.
        /// </summary>
        private IUIAutomationCondition m_ControlTypeContainerCondition;
        private IUIAutomationCondition m_RestrictionContainerCondition;

        /// <summary>
        /// The Jaws and invisible cursor types walk with m_scanCursorTreeWalker, and the virtual
        /// cursor walks with m_VirtualUIACursorTreeWalker. m_RestrictionContainerTreeWalker is used
        /// only to normalize the current element to its enclosing container.
        /// </summary>
        private IUIAutomationTreeWalker m_scanCursorTreeWalker;
        private IUIAutomationTreeWalker m_VirtualUIACursorTreeWalker;
        private IUIAutomationTreeWalker m_RestrictionContainerTreeWalker;



        /// <summary>
        /// One UI Automation client object shared by all navigators in the process, so timeout
        /// changes made by NavTimeoutSetter affect every instance while they last.
        /// </summary>
        private static readonly CUIAutomation8 m_UIA = new();


        /// <summary>
        /// Cap applied to the UIA transaction and connection timeouts for the length of a
        /// navigation, so a provider that does not answer makes a single call give up after 100 ms
        /// instead of stalling the walk.
        /// </summary>
        private const uint maxNavTimeout = 100; // 100 milliseconds
        /// <summary>
        /// Transaction timeout captured by NavTimeoutSetter. It only has meaning between that call
        /// and the matching ResetNavTimeoutSetter.
        /// </summary>
        private uint m_savedTimeout;

        /// <summary>
        /// Callers pair this with ResetNavTimeoutSetter in a try/finally, as the Navigate* methods
        /// do. Calling it twice without a reset in between would capture 100 ms as the saved value.
        /// </summary>
        public void NavTimeoutSetter()
        {
            m_savedTimeout = m_UIA.TransactionTimeout;
            m_UIA.TransactionTimeout = maxNavTimeout;
            m_UIA.ConnectionTimeout = maxNavTimeout;
        }

        public void ResetNavTimeoutSetter()
        {
            // Writes the value captured by NavTimeoutSetter back into both timeouts, so it has to
            // run after that call.
            m_UIA.TransactionTimeout = m_savedTimeout;
            m_UIA.ConnectionTimeout = m_savedTimeout;
        }

        /// <summary>
        /// Chooses the walker, and whether container tracking applies, in every Get*Element helper.
        /// Cursor types not handled in those switches make every walk return null.
        /// </summary>
        private Ace_CursorTypes m_cursorType;
        /// <summary>
        /// App-wide by default, meaning no restriction element bounds the walks.
        /// </summary>
        private Ace_RestrictionTypes m_restrictionType = Ace_RestrictionTypes.Ace_RestrictionAppElement;

        /// <summary>
        /// The element navigation will not walk past. It is null when the restriction is app-wide
        /// or when setting a narrower restriction did not find an element.
        /// </summary>
        private IUIAutomationElement? m_restrictionElement;

        /// <summary>
        /// Tracks how far the cached data of m_element can be trusted. The Mark* methods raise it,
        /// and RefreshElement or MoveToElementAndUpdatePosition bring it back to Refreshed.
        /// </summary>
        private enum CacheState {
            /// <summary>
            /// Cached properties of m_element match the provider as of the last BuildUpdatedCache.
            /// </summary>
            Refreshed,
            PropertyOutOfSync,              // cache is dirty only for property changed events, it is cheaper to refresh with BuildUpdatedCache
            StructurePossiblyInvalid        // cache is dirty for events like element removed or added, invalidate and force a traverse on the element tree to find the valid element
        }
        private CacheState m_CacheState;

        /// <summary>
        /// Shared position holder. Its ProcessID scopes the walker conditions, and
        /// UpdatePositionInfo(0) is called on it after each change of m_element.
        /// </summary>
        private Position m_PositionContainer;

        /// <summary>
        /// Order matters here. The position container must be stored before CreateConditions reads
        /// its ProcessID, the cache request must exist before the first BuildUpdatedCache, and the
        /// conditions must exist before CreateTreeWalkers. The cursor type stays at its default and
        /// no container stack exists until CursorType is assigned.
        /// </summary>
        public ElementNavigator(IUIAutomationElement element, Position positionContainer)
        {
            #pragma warning disable IDE0270
            // Every factory result during construction is checked in this explicit way, so
            // construction throws an exception naming the missing object rather than leaving a
            // null field behind the MemberNotNull promises.
            if(m_UIA == null)
            {
                throw new System.Exception("Expected m_UIA not to be null");
            }

            m_element = element;

            m_PositionContainer = positionContainer;

            CreateCacheRequest();
            // Replaces the passed element with one carrying the requested cache, so Cached* reads
            // on the starting element work before any navigation.
            m_element = m_element.BuildUpdatedCache(m_CacheRequest);
            m_CacheState = CacheState.Refreshed;

            CreateConditions();
            CreateTreeWalkers();
        }

        /// <summary>
        /// MemberNotNull lets nullable analysis in the constructor treat m_CacheRequest as assigned
        /// after this call.
        /// </summary>
        [MemberNotNull(nameof(m_CacheRequest))]
        private void CreateCacheRequest()
        {
            m_CacheRequest = m_UIA.CreateCacheRequest();

            if(m_CacheRequest == null)
			{
                throw new System.Exception("Expected m_CacheRequest not to be null");
            }

            // Every Cached* read and GetCachedPropertyValue call in this class depends on its
            // property being listed here. That covers name, help text, focusability, control type,
            // offscreen state, bounding rectangle and landmark type. UIA reports an error when a
            // property that was not requested is read from the cache.
            UIAConstants.UIAPropertyID[] arrayProperties = [
                UIAConstants.UIAPropertyID.AriaProperties,
                UIAConstants.UIAPropertyID.AutomationId,
                UIAConstants.UIAPropertyID.BoundingRectangle,
                UIAConstants.UIAPropertyID.ClassName,
                UIAConstants.UIAPropertyID.ClickablePoint,
                UIAConstants.UIAPropertyID.ControlType,
                UIAConstants.UIAPropertyID.FrameworkId,
                UIAConstants.UIAPropertyID.GridColumnCount,
                UIAConstants.UIAPropertyID.GridRowCount,
                UIAConstants.UIAPropertyID.GridItemColumn,
                UIAConstants.UIAPropertyID.GridItemColumnSpan,
                UIAConstants.UIAPropertyID.GridItemRow,
                UIAConstants.UIAPropertyID.GridItemRowSpan,
                UIAConstants.UIAPropertyID.HasKeyboardFocus,
                UIAConstants.UIAPropertyID.HeadingLevel,
                UIAConstants.UIAPropertyID.HelpText,
                UIAConstants.UIAPropertyID.IsContentElement,
                UIAConstants.UIAPropertyID.IsControlElement,
                UIAConstants.UIAPropertyID.IsEnabled,
                UIAConstants.UIAPropertyID.IsInvokePatternAvailable,
                UIAConstants.UIAPropertyID.IsKeyboardFocusable,
                UIAConstants.UIAPropertyID.IsOffscreen,
                UIAConstants.UIAPropertyID.IsPassword,
                UIAConstants.UIAPropertyID.IsScrollItemPatternAvailable,
                UIAConstants.UIAPropertyID.IsSelectionItemPatternAvailable,
                UIAConstants.UIAPropertyID.IsSelectionPatternAvailable,
                UIAConstants.UIAPropertyID.IsTextChildPatternAvailable,
                UIAConstants.UIAPropertyID.IsTextEditPatternAvailable,
                UIAConstants.UIAPropertyID.IsTextPatternAvailable,
                UIAConstants.UIAPropertyID.IsTextPattern2Available,
                UIAConstants.UIAPropertyID.IsTogglePatternAvailable,
                UIAConstants.UIAPropertyID.IsValuePatternAvailable,
                UIAConstants.UIAPropertyID.LandmarkType,
                UIAConstants.UIAPropertyID.Level,
                UIAConstants.UIAPropertyID.LocalizedControlType,
                UIAConstants.UIAPropertyID.LocalizedLandmarkType,
                UIAConstants.UIAPropertyID.Name,
                UIAConstants.UIAPropertyID.NativeWindowHandle,     // needed for Firefox - Firefox doesn't have a FrameworkId property so instead we will use the Native Window Handle
                UIAConstants.UIAPropertyID.PositionInSet,
                UIAConstants.UIAPropertyID.ProcessId,
                UIAConstants.UIAPropertyID.ProviderDescription,    // needed for Firefox - Firefox uses this property on the descendent presentation elements to communicate Grid information
                UIAConstants.UIAPropertyID.SelectionItemIsSelected,
                UIAConstants.UIAPropertyID.SizeOfSet,
                UIAConstants.UIAPropertyID.ToggleToggleState,
                UIAConstants.UIAPropertyID.ValueValue
            ];
            m_CacheRequest.AddProperties(arrayProperties);

            // Patterns requested alongside the properties, so elements returned by the walkers
            // also carry these pattern objects in their cache.
            UIAConstants.UIAPatternID[] arrayPatterns =
            [
                UIAConstants.UIAPatternID.Grid,
                UIAConstants.UIAPatternID.GridItem,
                UIAConstants.UIAPatternID.ScrollItem,
                UIAConstants.UIAPatternID.SelectionItem,
                UIAConstants.UIAPatternID.Text,
                UIAConstants.UIAPatternID.TextChild,
                UIAConstants.UIAPatternID.TextEdit,
                UIAConstants.UIAPatternID.TextPattern2Id,
                UIAConstants.UIAPatternID.Toggle,
                UIAConstants.UIAPatternID.Value
            ];
            m_CacheRequest.AddPatterns(arrayPatterns);
        }

		/// <summary>
		/// Promises nullable analysis that every condition field is set once this method returns
		/// without throwing.
		/// </summary>
		[MemberNotNull(new[] {  nameof(m_IsNotContentCondition),
                                nameof(m_IsContentCondition),
                                nameof(m_IsNotOffscreenCondition),
                                nameof(m_processIdCondition),
                                nameof(m_VirtualUIACursorCondition),
                                nameof(m_scanCursorCondition),
                                nameof(m_ControlTypeContainerCondition),
                                nameof(m_RestrictionContainerCondition)
                   })]
        private void CreateConditions()
        {
		    // The equality test against false is built first and then negated below. The negated
		    // form is the one combined into the walker conditions.
		    m_IsNotContentCondition = m_UIA.CreatePropertyCondition((int) UIAConstants.UIAPropertyID.IsContentElement, false);

            if(m_IsNotContentCondition == null)
			{
                throw new System.Exception("Expected m_IsNotContentCondition not to be null");
            }

            // Matches elements whose IsContentElement is not false, that is, content elements.
            m_IsContentCondition = m_UIA.CreateNotCondition(m_IsNotContentCondition);

            if(m_IsContentCondition == null)
			{
                throw new System.Exception("Expected m_IsContentCondition not to be null");
            }

            m_IsNotOffscreenCondition = m_UIA.CreatePropertyCondition((int) UIAConstants.UIAPropertyID.IsOffscreen, false);
            if(m_IsNotOffscreenCondition == null)
            {
                throw new System.Exception("Expected m_IsNotOffscreenCondition not to be null");
            }

            // Limits every walker condition to elements owned by the process recorded in the
            // position container, so walks stay inside that application.
            m_processIdCondition = m_UIA.CreatePropertyCondition((int) UIAConstants.UIAPropertyID.ProcessId, m_PositionContainer.ProcessID);
            if(m_processIdCondition == null)
            {
                throw new System.Exception("Expected m_processIdCondition not to be null");
            }

            // scan mode condition is content + not offscreen + additional conditions which we will filter on later e.g. text pattern presence, bounding rect validity 
            // this is done because we can filter out redundant elements which are offscreen
            m_VirtualUIACursorCondition = m_UIA.CreateAndCondition(m_processIdCondition, m_IsContentCondition);
            if(m_VirtualUIACursorCondition == null)
            {
                throw new System.Exception("Expected m_VirtualUIACursorCondition not to be null");
            }

            // Scan condition is process AND content AND not offscreen, so the Jaws and invisible
            // cursors never land on elements reported as offscreen.
            m_scanCursorCondition = m_UIA.CreateAndCondition(m_VirtualUIACursorCondition, m_IsNotOffscreenCondition);
            if(m_scanCursorCondition == null)
            {
                throw new System.Exception("Expected m_scanCursorCondition not to be null");
            }

            // Used to find the container for elements like list item or grid item
            m_ControlTypeContainerCondition = NavServices.CreateConditionFromControlType(
                UIAConstants.UIAControlType.DataGrid,
                UIAConstants.UIAControlType.Group,
                UIAConstants.UIAControlType.List,
                UIAConstants.UIAControlType.Table,
                UIAConstants.UIAControlType.Tree
            ).Value;
            // The NavServices result has already been unwrapped with .Value before this check
            // runs.
            if(m_ControlTypeContainerCondition == null)
            {
                throw new System.Exception("Expected m_ControlTypeContainerCondition not to be null");
            }

            // Restriction container candidates are onscreen, in-process content elements that also
            // match one of the container control types.
            m_RestrictionContainerCondition = m_UIA.CreateAndCondition(m_scanCursorCondition, m_ControlTypeContainerCondition);
            if(m_RestrictionContainerCondition == null)
            {
                throw new System.Exception("Expected m_RestrictionContainerCondition not to be null");
            }
        }

        /// <summary>
        /// Promises nullable analysis that all three walkers are set once this method returns
        /// without throwing.
        /// </summary>
        [MemberNotNull(new[] {  nameof(m_VirtualUIACursorTreeWalker),
                                nameof(m_scanCursorTreeWalker),
                                nameof(m_RestrictionContainerTreeWalker)
                   })]
        private void CreateTreeWalkers()
        {
            // A condition-based walker skips elements that fail its condition but still presents
            // their descendants, so filtered-out wrappers do not hide the content inside them.
            m_VirtualUIACursorTreeWalker = m_UIA.CreateTreeWalker(m_VirtualUIACursorCondition);
            if(m_VirtualUIACursorTreeWalker == null)
            {
                throw new System.Exception("Expected m_VirtualUIACursorTreeWalker not to be null");
            }

            m_scanCursorTreeWalker = m_UIA.CreateTreeWalker(m_scanCursorCondition);
            if(m_scanCursorTreeWalker == null)
            {
                throw new System.Exception("Expected m_scanCursorTreeWalker not to be null");
            }

            m_RestrictionContainerTreeWalker = m_UIA.CreateTreeWalker(m_RestrictionContainerCondition);
            if(m_RestrictionContainerTreeWalker == null)
            {
                throw new System.Exception("Expected m_RestrictionContainerTreeWalker not to be null");
            }

            #pragma warning restore IDE0270
        }

        /// <summary>
        /// Switching to the virtual cursor builds the container stack from the current element.
        /// Switching to any other type discards the stack.
        /// </summary>
        public Ace_CursorTypes CursorType
        {
            get => m_cursorType;
            set {
                m_cursorType = value;
                if(m_cursorType == Ace_CursorTypes.Ace_CursorVirtualUIA)
                {
                    // The Containers object is created only once and reused on later switches back
                    // to the virtual cursor. Build then repopulates it for m_element.
                    if(m_VirtualCursorContainers == null)
                    {
                        m_VirtualCursorContainers = new Containers(m_element);
                    }
                    m_VirtualCursorContainers.Build(m_element);
                } else {
                    // With the stack gone, GetContainerStatusForElement reports NoContainer and
                    // GetContainerNestingLevel reports 0.
                    m_VirtualCursorContainers = null;
                }
            }
        }

        /// <summary>
        /// Returns true when the requested restriction is now in force. Any previous restriction
        /// element is cleared first, so a failed call does not keep an old bound.
        /// </summary>
        public bool SetRestrictionType(Ace_RestrictionTypes RestrictionType)
        {
            m_restrictionElement = null;
            m_restrictionType = RestrictionType;

            switch (RestrictionType)
            {
                case Ace_RestrictionTypes.Ace_RestrictionAppElement:
                    // do nothing
                    break;
                case Ace_RestrictionTypes.Ace_RestrictionContainerElement:
                    if(m_element == null)
                    {
                        // With no current element the restriction element stays null, so no bound
                        // applies even though the requested type was stored.
                        return false;
                    }
                    // NormalizeElement on the restriction walker yields m_element itself if it
                    // matches, otherwise its nearest matching ancestor. For example, a list item
                    // inside an onscreen List gets that List as its bound.
                    IUIAutomationElement? restrictionElement = m_RestrictionContainerTreeWalker.NormalizeElementBuildCache(m_element, m_CacheRequest);
                    if(restrictionElement != null)
                    {
                        m_restrictionElement = restrictionElement;
                        m_restrictionType = Ace_RestrictionTypes.Ace_RestrictionContainerElement;
                    } else {
                        // No enclosing container was found, so the restriction falls back to
                        // app-wide and the call reports failure.
                        m_restrictionType = Ace_RestrictionTypes.Ace_RestrictionAppElement;
                        return false;
                    }
                    break;
                case Ace_RestrictionTypes.Ace_RestrictionElement:
                    if(m_element == null) {
                        return false;
                    }

                    // The current element itself becomes the bound, so forward searches stay
                    // within its subtree and backward searches stop once they reach it.
                    m_restrictionElement = m_element;
                    m_restrictionType = Ace_RestrictionTypes.Ace_RestrictionElement;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when either side is null, so with no restriction element no walk is cut
        /// short here. CompareElements gives a nonzero value when both refer to the same element.
        /// </summary>
        private bool IsElementEqualRestrictionElement(IUIAutomationElement? element = null)
        {
            if(element == null || m_restrictionElement == null)
            {
                return false;
            }

            return m_UIA.CompareElements(element, m_restrictionElement) != 0;
        }

        public Ace_RestrictionTypes RestrictionType
        {
            get => m_restrictionType;
            // The setter discards the result of SetRestrictionType. Callers that need to know
            // whether a container was found must call the method instead.
            set => SetRestrictionType(value);
        }

        /// <summary>
        /// Walks backward from m_element with SearchPreviousElementInTree, without container
        /// updates, until it returns null. It keeps the last wanted element seen, which is the
        /// earliest one in document order before the restriction bound or the top of the walker
        /// tree.
        /// </summary>
        private IUIAutomationElement? SearchFirstElementInTree(IUIAutomationElement element)
        {
            if(m_element == null)
            {
                return null;
            }

            IUIAutomationElement? firstElement = null;

            IUIAutomationElement? searchElement;
            // Reverse pre-order. For a parent P with children A (holding A1) and B, starting at B
            // the steps are A1, then A, then P, and so on upward.
            searchElement = SearchPreviousElementInTree(m_element);

            while(searchElement != null) {
                if(IsWantedElement(searchElement)) {
                        firstElement = searchElement;
                }
                searchElement = SearchPreviousElementInTree(searchElement);
            }

            return firstElement;
        }

        /// <summary>
        /// Returns false without moving when no wanted element precedes the current one. On success
        /// the move rebuilds the cache, containers and position. Timeouts stay capped for the whole
        /// scan and are restored in finally even if a UIA call throws.
        /// </summary>
        public bool NavigateToFirstElement()
        {
            NavTimeoutSetter();
            try {
                // SearchFirstElementInTree returns null for a null m_element, so the
                // null-forgiving operator never reaches a walker call with null.
                IUIAutomationElement? element = SearchFirstElementInTree(m_element!);
                if(element == null) {
                    return false;
                }
                _ = MoveToElementAndUpdatePosition(element);
                return true;
            } finally {
                ResetNavTimeoutSetter();
            }
        }

        /// <summary>
        /// Forward pre-order walk from m_element that keeps the last wanted element. That is the
        /// final one before the restriction bound or the end of the walker tree.
        /// </summary>
        private IUIAutomationElement? SearchLastElementInTree(IUIAutomationElement element) {

            if(m_element == null)
            {
                return null;
            }

            IUIAutomationElement? lastElement = null;

            IUIAutomationElement? searchElement;
            searchElement = SearchNextElementInTree(m_element);

            while(searchElement != null) {
                if(IsWantedElement(searchElement)) {
                        lastElement = searchElement;
                }
                searchElement = SearchNextElementInTree(searchElement);
            }

            return lastElement;
        }

        /// <summary>
        /// Mirror of NavigateToFirstElement. It scans to the end of the reachable tree under capped
        /// timeouts and moves only if something wanted was found.
        /// </summary>
        public bool NavigateToLastElement()
        {
            NavTimeoutSetter();
            try {
                IUIAutomationElement? element = SearchLastElementInTree(m_element!);
                if(element == null) {
                    return false;
                }
                _ = MoveToElementAndUpdatePosition(element);
                return true;
            } finally {
                ResetNavTimeoutSetter();
            }
        }

     // ContainerEnd elements are sentinels in C++ LCA. They are synthetic (not wanted by IsWantedElement filter)
     // but must be returned by tree-walking functions so that LCA can insert A11y_MisMatched/A11y_Matched
     // events at container boundaries. ShouldUpdateContainers gates this — it is false for tree navigation
     // (delta nodes) where sentinels should be skipped by the caller.
        private bool ShouldReturnElementAsEndOfContainer(IUIAutomationElement? element, bool ShouldUpdateContainers) {
            if (!ShouldUpdateContainers) return false;
            // Callers that pass false for tree navigation never get a ContainerEnd element
            // returned early as a sentinel.
            return GetContainerStatusForElement(element) == ContainerStatus.ContainerEnd;
        }

        /// <summary>
        /// One forward pre-order step: the first child, else the next sibling, else the next
        /// sibling of the nearest ancestor that has one. With P holding A (child A1) and B,
        /// starting from A1 there is no child or sibling, so the climb reaches A and returns B.
        /// With container updates on, an ancestor in ContainerEnd state is returned itself instead
        /// of continuing.
        /// </summary>
        private IUIAutomationElement? SearchNextElementInTree(IUIAutomationElement element, bool ShouldUpdateContainers = false) {

            // Status of the starting element. It is also passed to the sibling and parent calls
            // below, even after the climb has moved to ancestors.
            ContainerStatus containerStatus = GetContainerStatusForElement(element);

            // if in ContainerEnd status, skip element's children since they have already been seen
            if(!ShouldUpdateContainers || containerStatus != ContainerStatus.ContainerEnd) {
                // Children are tried before the restriction check, so the restriction element's
                // own subtree stays reachable.
                IUIAutomationElement? childElement = GetFirstChildElement(element, containerStatus, ShouldUpdateContainers);
                if(childElement != null) {
                    return childElement;
                }
            }

            // if at the restriction element, no more searches can be done
            if(IsElementEqualRestrictionElement(element)) {
                // The restriction element's subtree is exhausted at this point, so the walk stops
                // instead of moving on to its siblings.
                return null;
            }

            IUIAutomationElement? siblingElement = GetNextSiblingElement(element, containerStatus, ShouldUpdateContainers);
            if(siblingElement != null) {
                return siblingElement;
            }

            // Climb until some ancestor has a next sibling. Each parent step may pop the container
            // stack when updates are on.
            IUIAutomationElement? parentElement = GetParentElement(element, MoveDirection.Next, containerStatus, ShouldUpdateContainers);
            while(parentElement != null) {

                if(ShouldReturnElementAsEndOfContainer(parentElement, ShouldUpdateContainers)) {
                    return parentElement;
                }

                // if at the restriction element, no more searches can be done
                if(IsElementEqualRestrictionElement(parentElement)) {
                    // Climbing onto the restriction element means its whole subtree has been
                    // covered.
                    return null;
                }

                siblingElement = GetNextSiblingElement(parentElement, containerStatus, ShouldUpdateContainers);
                if(siblingElement != null) {
                    return siblingElement;
                }
                parentElement = GetParentElement(parentElement, MoveDirection.Next, containerStatus, ShouldUpdateContainers);
            }

            return null;
        }

        /// <summary>
        /// Steps forward with container updates until an element passes IsWantedElement. The walk
        /// adjusts the container stack step by step, so the found element is stored directly rather
        /// than through MoveToElementAndUpdatePosition, which would rebuild the stack.
        /// </summary>
        public bool NavigateToNextElement() {

            if(m_element == null) {
                return false;
            }

            NavTimeoutSetter();
            try {
                IUIAutomationElement? searchElement = SearchNextElementInTree(m_element, true);

                while(searchElement != null) {
                    if(IsWantedElement(searchElement)) {
                        // The walker call already built the cache for this element, so its Cached*
                        // values are current. The cache state flag is left as it was.
                        m_element = searchElement;

                        // Update position after m_element has been updated
                        m_PositionContainer.UpdatePositionInfo(0);

                        return true;
                    } else {
                        searchElement = SearchNextElementInTree(searchElement, true);
                    }
                }

                // Nothing wanted lies ahead, so m_element stays where it is. If it is a container
                // type and not already on top of the stack, it is pushed.
                SetContainerEndStatusIfApplicable();

                return false;
            } finally {
                ResetNavTimeoutSetter();
            }
        }

        /// <summary>
        /// One reverse pre-order step: the deepest last descendant of the previous sibling, or the
        /// parent when there is no previous sibling. With container updates on, a ContainerEnd
        /// element is re-entered from its last child. The descent stops at, and returns, the first
        /// element on its path whose status is ContainerEnd.
        /// </summary>
        private IUIAutomationElement? SearchPreviousElementInTree(IUIAutomationElement element, bool ShouldUpdateContainers = false) {
            // if at the restriction element, no more searches can be done
            if(IsElementEqualRestrictionElement(element)) {
                return null;
            }

            IUIAutomationElement? lastElementSearched = null;
            ContainerStatus containerStatus = GetContainerStatusForElement(element);

            // if in ContainerEnd status, search the element's last child
            if(ShouldUpdateContainers && containerStatus == ContainerStatus.ContainerEnd) {
                // Re-entering from the last child lets reverse navigation visit a container's
                // contents after reaching its end marker.
                lastElementSearched = GetLastChildElement(element, ShouldUpdateContainers);
            } else {
                lastElementSearched = GetPreviousSiblingElement(element, ShouldUpdateContainers);
            }

            IUIAutomationElement? lastChildElement = lastElementSearched;
            while(lastChildElement != null) {
                if(ShouldReturnElementAsEndOfContainer(lastChildElement, ShouldUpdateContainers)) {
                    return lastElementSearched; // lastElementSearched was set to the lastSibling, not the return value, lastChildElement, ContainerEnd sentinel
                }

                // Keeps descending through last children, so lastElementSearched ends at the
                // deepest one reached.
                lastChildElement = GetLastChildElement(lastChildElement, ShouldUpdateContainers);
                if(lastChildElement != null) {
                    lastElementSearched = lastChildElement;
                }
            }

            // done going up the previous siblings, get the element's parent
            if(lastElementSearched == null) {
                // Status is read again just before the parent step, after any stack changes made
                // by the sibling and child calls above.
                containerStatus = GetContainerStatusForElement(element);
                lastElementSearched = GetParentElement(element, MoveDirection.Previous, containerStatus, ShouldUpdateContainers);
            }

            return lastElementSearched;
        }

        /// <summary>
        /// Reverse counterpart of NavigateToNextElement, with the same direct assignment of
        /// m_element. Unlike the forward version, nothing is pushed when the walk finds no wanted
        /// element.
        /// </summary>
        public bool NavigateToPriorElement() {
            if(m_element == null) {
                return false;
            }

            NavTimeoutSetter();
            try {
                IUIAutomationElement? searchElement = SearchPreviousElementInTree(m_element, true);

                while(searchElement != null) {

                    if(IsWantedElement(searchElement)) {
                        m_element = searchElement;

                        // Update position after m_element has been updated
                        m_PositionContainer.UpdatePositionInfo(0);

                        return true;
                    } else {
                        searchElement = SearchPreviousElementInTree(searchElement, true);
                    }
                }

                return false;
            } finally {
                ResetNavTimeoutSetter();
            }
        }

        /// <summary>
        /// Container bookkeeping happens only for the virtual cursor, and only when
        /// ShouldUpdateContainers is set. The filters, FindElement and FindRootElement pass false,
        /// so inspecting the tree never changes the stack.
        /// </summary>
        private IUIAutomationElement? GetFirstChildElement(IUIAutomationElement element, ContainerStatus elementContainerStatus = ContainerStatus.NoContainer, bool ShouldUpdateContainers = false) {
            switch(m_cursorType)
            {
                // Jaws and invisible cursors share the scan walker, so both skip offscreen
                // elements.
                case Ace_CursorTypes.Ace_CursorJawsUIA:
                case Ace_CursorTypes.Ace_CursorInvisibleUIA:
                    if(m_scanCursorTreeWalker != null)
                    {
                        return m_scanCursorTreeWalker.GetFirstChildElementBuildCache(element, m_CacheRequest);
                    }
                    break;
                case Ace_CursorTypes.Ace_CursorVirtualUIA:
                    {
                        if(m_VirtualUIACursorTreeWalker != null)
                        {
                            IUIAutomationElement? childElement = m_VirtualUIACursorTreeWalker.GetFirstChildElementBuildCache(element, m_CacheRequest);
                            // if true, it will get pushed when we search the child element
                            if(childElement != null & ShouldUpdateContainers && elementContainerStatus == ContainerStatus.ContainerStart && m_VirtualCursorContainers != null) {
                                // A ContainerStart element is pushed as it is entered, and only if
                                // it actually has a child in the walker view.
                                m_VirtualCursorContainers.Push(element);
                            }
                            return childElement;
                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Used by the reverse walk to descend to the deepest last element.
        /// </summary>
        private IUIAutomationElement? GetLastChildElement(IUIAutomationElement element, bool ShouldUpdateContainers = false) {
            switch(m_cursorType)
            {
                case Ace_CursorTypes.Ace_CursorJawsUIA:
                case Ace_CursorTypes.Ace_CursorInvisibleUIA:
                    if(m_scanCursorTreeWalker != null)
                    {
                        return m_scanCursorTreeWalker.GetLastChildElementBuildCache(element, m_CacheRequest);
                    }
                    break;
                case Ace_CursorTypes.Ace_CursorVirtualUIA:
                    {
                        if(m_VirtualUIACursorTreeWalker != null)
                        {
                            IUIAutomationElement? lastChildElement = m_VirtualUIACursorTreeWalker.GetLastChildElementBuildCache(element, m_CacheRequest);
                            if(lastChildElement != null & ShouldUpdateContainers && m_VirtualCursorContainers != null && m_VirtualCursorContainers.IsElementATypeOfContainer(lastChildElement)) {
                                // In reverse order a container is reached through its end first,
                                // so any container-type last child is pushed as soon as it is
                                // found.
                                m_VirtualCursorContainers.Push(lastChildElement);
                            }
                            return lastChildElement;
                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Used by the forward walk. Popping here happens only when the move really leaves a
        /// ContainerEnd element for a sibling.
        /// </summary>
        private IUIAutomationElement? GetNextSiblingElement(IUIAutomationElement element, ContainerStatus elementContainerStatus = ContainerStatus.NoContainer, bool ShouldUpdateContainers = false) {
            switch(m_cursorType)
            {
                case Ace_CursorTypes.Ace_CursorJawsUIA:
                case Ace_CursorTypes.Ace_CursorInvisibleUIA:
                    if(m_scanCursorTreeWalker != null)
                    {
                        return m_scanCursorTreeWalker.GetNextSiblingElementBuildCache(element, m_CacheRequest);
                    }
                    break;
                case Ace_CursorTypes.Ace_CursorVirtualUIA:
                    {
                        if(m_VirtualUIACursorTreeWalker != null)
                        {
                            IUIAutomationElement? siblingElement = m_VirtualUIACursorTreeWalker.GetNextSiblingElementBuildCache(element, m_CacheRequest);
                            if(siblingElement != null & ShouldUpdateContainers && elementContainerStatus == ContainerStatus.ContainerEnd && m_VirtualCursorContainers != null) {
                                // Because we already visited the container's children, so we remove it from the stack by marking it as visited
                                // We use pop instead of PopThroughContainer since we don't always visit all of the container's children
                                // and PopThroughContainer assumes the container is a sibling of the element or a descendent, not a sibling of a parent of the element
                                m_VirtualCursorContainers.Pop();
                            }
                            return siblingElement;
                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Used by the reverse walk to step back one element at a time.
        /// </summary>
        private IUIAutomationElement? GetPreviousSiblingElement(IUIAutomationElement element, bool ShouldUpdateContainers = false) {
            switch(m_cursorType)
            {
                case Ace_CursorTypes.Ace_CursorJawsUIA:
                case Ace_CursorTypes.Ace_CursorInvisibleUIA:
                    if(m_scanCursorTreeWalker != null)
                    {
                        return m_scanCursorTreeWalker.GetPreviousSiblingElementBuildCache(element, m_CacheRequest);
                    }
                    break;
                case Ace_CursorTypes.Ace_CursorVirtualUIA:
                    {
                        if(m_VirtualUIACursorTreeWalker != null)
                        {
                            IUIAutomationElement? previousSiblingElement = m_VirtualUIACursorTreeWalker.GetPreviousSiblingElementBuildCache(element, m_CacheRequest);
                            // A container-type previous sibling is pushed, because the reverse
                            // walk is about to enter it from its end.
                            if(previousSiblingElement != null & ShouldUpdateContainers && m_VirtualCursorContainers != null && m_VirtualCursorContainers.IsElementATypeOfContainer(previousSiblingElement)) {
                                m_VirtualCursorContainers.Push(previousSiblingElement);
                            }
                            return previousSiblingElement;
                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Returns the walker parent. With container updates on, the stack is popped when moving
        /// forward out of the top container, or when moving backward onto the top container.
        /// </summary>
        private IUIAutomationElement? GetParentElement(IUIAutomationElement element, MoveDirection direction = MoveDirection.Next, ContainerStatus elementContainerStatus = ContainerStatus.NoContainer, bool ShouldUpdateContainers = false) {
            switch(m_cursorType)
            {
                case Ace_CursorTypes.Ace_CursorJawsUIA:
                case Ace_CursorTypes.Ace_CursorInvisibleUIA:
                    if(m_scanCursorTreeWalker != null)
                    {
                            return m_scanCursorTreeWalker.GetParentElementBuildCache(element, m_CacheRequest);
                    }
                    break;
                case Ace_CursorTypes.Ace_CursorVirtualUIA:
                {
                        if(m_VirtualUIACursorTreeWalker != null)
                        {
                            IUIAutomationElement? parentElement = m_VirtualUIACursorTreeWalker.GetParentElementBuildCache(element, m_CacheRequest);
                            // Without a parent, or without updates, the stack is left untouched.
                            if(parentElement == null || ShouldUpdateContainers == false) {
                                return parentElement;
                            }

                            if(direction == MoveDirection.Next && m_VirtualCursorContainers != null && m_VirtualCursorContainers.IsTheTopContainer(element)) {
                                // Since we've gone through every element of the container, we pop the container from the stack.
                                // This is required for correct transited containers calculation
                                m_VirtualCursorContainers.Pop();
                            }

                            if(direction == MoveDirection.Previous && m_VirtualCursorContainers != null && m_VirtualCursorContainers.IsTheTopContainer(parentElement)) {
                                // This is needed because we can get to the container through matched end or through parent
                                // If we navigate normally, we will eventually see the container end status and it will pop there through the
                                // normal logic But if we get there through parent(we will return the container's parent after seeing the end status),
                                // this will be our only chance to pop the container from the stack
                                m_VirtualCursorContainers.Pop();
                            }
                            return parentElement;

                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// An element counts when it has something to present and no filter rejects it. That means
        /// a text pattern, a non-empty name or help text, keyboard focusability, or, for the
        /// virtual cursor only, a list, grid, table or landmark role. For example, an unnamed,
        /// unfocusable pane without a text pattern is skipped, while the same pane with a name
        /// passes unless a filter drops it.
        /// </summary>
        public bool IsWantedElement(IUIAutomationElement element)
        {
            return ((HasTextPattern(element)
                        || element.CachedName.IsNotEmpty()
                        || element.CachedHelpText.IsNotEmpty()
                        || element.CachedIsKeyboardFocusable != 0
                        || HasAceVirtualCursor(element)
                    )
                    && !ShouldFilterElement(element));
        }

        /// <summary>
        /// Gives the virtual cursor stops on structural elements that may have no name or text of
        /// their own.
        /// </summary>
        private bool HasAceVirtualCursor(IUIAutomationElement element)
        {
            if (m_cursorType != Ace_CursorTypes.Ace_CursorVirtualUIA)
            {
                return false;
            }

            // Keep in sync with Interop.UIAutomation.UIAControlType constants
            switch ((UIAConstants.UIAControlType)element.CachedControlType)
			{
				case UIAConstants.UIAControlType.List:
					return true;
				case UIAConstants.UIAControlType.DataGrid:
					return true;
				case UIAConstants.UIAControlType.Table:
					return true;
			}

			// LandmarkType comes from the cache. A missing or non-integer value counts as 0 and
			// fails the test.
			if ((element.GetCachedPropertyValue((int) UIAConstants.UIAPropertyID.LandmarkType) as int? ?? 0) != 0)
			{
				return true;
			}

			return false;
        }

        private bool HasTextPattern(IUIAutomationElement element)
        {
            // Any non-null result from FindTextPattern counts as having a text pattern.
            IUIAutomationTextPattern? textPattern = element.FindTextPattern();
            return textPattern != null;
        }

        /// <summary>
        /// Uses the walker parent for the current cursor type, with no container updates. So
        /// "parent" means the nearest ancestor that this walker would visit, not necessarily the
        /// raw parent.
        /// </summary>
        private bool ShouldFilterElementWithNameDuplicateOfParent(IUIAutomationElement element)
        {
            IUIAutomationElement? parentElement = GetParentElement(element, MoveDirection.Next, ContainerStatus.NoContainer, false);
            if(parentElement == null) {
                return false;
            }

            // Names are compared after trimming and lowercasing both sides.
            if(element.CachedName.Trim().ToLower() != parentElement.CachedName.Trim().ToLower()) {
                // Different names: the child is dropped when the parent's lowercased name contains
                // the child's trimmed, lowercased name and the child has no valid rectangle, such
                // as a rect-less "save" under "Save file". An empty child name is contained in any
                // parent name, so an empty-named child without a valid rectangle is dropped too.
                return parentElement.CachedName.ToLower().Contains(element.CachedName.Trim().ToLower()) && !UIAElementUtilities.HasValidRect(element);
            } else {
                // Same names: only Text children of the listed control types are dropped. For
                // example, a Text "OK" inside a Button "OK" is skipped, leaving the button to
                // carry the name.
                if((UIAConstants.UIAControlType)element.CachedControlType == UIAConstants.UIAControlType.Text)
                {
                    switch((UIAConstants.UIAControlType)parentElement.CachedControlType)
                    {
                        case UIAConstants.UIAControlType.Button:
                        case UIAConstants.UIAControlType.CheckBox:
                        case UIAConstants.UIAControlType.Edit:
                        case UIAConstants.UIAControlType.Hyperlink:
                        case UIAConstants.UIAControlType.ListItem:
                        case UIAConstants.UIAControlType.RadioButton:
                        case UIAConstants.UIAControlType.TabItem:
                        case UIAConstants.UIAControlType.Text:
                        case UIAConstants.UIAControlType.Group:
                            return true;
                    }
                }
            }
            return false;
        }

        private bool ShouldFilterCustomElement(IUIAutomationElement element)
        {
            // Precondition: ShouldFilterElement dispatches here only for Custom elements, so any
            // other type is a usage error.
            if((UIAConstants.UIAControlType)element.CachedControlType != UIAConstants.UIAControlType.Custom)
            {
                throw new System.Exception("ShouldFilterCustomElement Expected element.CachedControlType to be UIAControlType.Custom");
            }

            // Landmarks are always kept, even when offscreen.
            if(UIAElementUtilities.IsLandmark(element))
            {
                return false;
            }

            // Offscreen custom elements are dropped. Only the virtual walker can reach them, since
            // the scan condition already excludes offscreen elements.
            if(element.CachedIsOffscreen != 0) {
                return true;
            }
            return false;
        }

        private bool ShouldFilterListItemElement(IUIAutomationElement element)
        {
            if((UIAConstants.UIAControlType)element.CachedControlType != UIAConstants.UIAControlType.ListItem)
            {
                throw new System.Exception("ShouldFilterListItemElement Expected element.CachedControlType to be UIAControlType.ListItem");
            }

            // Walks every direct child through the walker, without touching the container stack.
            IUIAutomationElement? childElement = GetFirstChildElement(element, ContainerStatus.NoContainer, false);

            for(; childElement != null; childElement = GetNextSiblingElement(childElement, ContainerStatus.NoContainer, false))
            {
                // Example: a ListItem "Delete" holding a Button "Delete" is skipped, while the
                // button itself stays reachable.
                if(element.CachedName.Trim().ToLower() == childElement.CachedName.Trim().ToLower())
                {
                    switch((UIAConstants.UIAControlType)childElement.CachedControlType)
                    {
                        case UIAConstants.UIAControlType.Button:
                        case UIAConstants.UIAControlType.RadioButton:
                            return true;
                    }
                }
            }

            return false;
        }

        private bool ShouldFilterListElement(IUIAutomationElement element)
        {
            if((UIAConstants.UIAControlType)element.CachedControlType != UIAConstants.UIAControlType.List)
            {
                throw new System.Exception("ShouldFilterListElement Expected element.CachedControlType to be UIAControlType.List");
            }

            if(UIAElementUtilities.IsLandmark(element))
            {
                return false;
            }

            // A list with no children is dropped unless it is a landmark.
            if(!UIAElementUtilities.HasChildren(element))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null counts as filtered. The name-duplicate check runs first for every control type,
        /// then the per-type rules.
        /// </summary>
        private bool ShouldFilterElement(IUIAutomationElement? element)
        {
            if(element == null) {
                return true;
            }

            if(ShouldFilterElementWithNameDuplicateOfParent(element)) {
                return true;
            }

            // Each per-type helper throws when handed the wrong control type, so this switch is
            // their only valid entry point.
            switch((UIAConstants.UIAControlType)element.CachedControlType)
            {
                case UIAConstants.UIAControlType.ListItem:
                    return ShouldFilterListItemElement(element);
                case UIAConstants.UIAControlType.List:
                    return ShouldFilterListElement(element);
                case UIAConstants.UIAControlType.Custom:
                    return ShouldFilterCustomElement(element);
            }
            return false;
        }

        /// <summary>
        /// Assigning here replaces the cursor without refreshing its cache, rebuilding containers,
        /// updating the position or changing the cache state. MoveToElementAndUpdatePosition does
        /// all of those.
        /// </summary>
        public IUIAutomationElement? Element
        {
            get => m_element;
            set => m_element = value;
        }

        /// <summary>
        /// Searches in one direction from the current element for a wanted element whose text
        /// contains searchString. Case-insensitive matching lowercases both sides. The walk passes
        /// no container updates, and unlike the Navigate* methods it does not cap the UIA timeouts.
        /// </summary>
        public bool FindElement(string? searchString, bool searchNext, bool caseSensitive)
        {
            if(searchString == null || m_element == null) {
                return false;
            }

            // Rejected up front because Contains with an empty string is true for every text, so
            // the first wanted element with any text would match.
            if(searchString.IsEmpty()){
                return false;
            }

            IUIAutomationElement? foundElement = null;

            foundElement = searchNext ? SearchNextElementInTree(m_element, false) : SearchPreviousElementInTree(m_element, false);

            while(foundElement != null)
            {
                if(IsWantedElement(foundElement))
                {
                    string? elementText = UIAElementUtilities.GetElementText(foundElement);

                    // Wanted elements without text are passed over and the walk continues.
                    if(elementText != null)
                    {
                        if(caseSensitive ? elementText.Contains(searchString) : elementText.ToLower().Contains(searchString.ToLower()))
                        {
                            // Only update the element once UIA provides a match - otherwise the run away process will prevent us from navigating back to
                            // the last currently focused element
                            _ = MoveToElementAndUpdatePosition(foundElement);
                            return true;
                        }
                    }
                }
                foundElement = searchNext ? SearchNextElementInTree(foundElement, false) : SearchPreviousElementInTree(foundElement, false);
            }

            return false;
        }

        /// <summary>
        /// Climbs walker parents without container updates and returns the topmost one reached. It
        /// returns m_element itself when there is no walker parent, and m_element is not changed.
        /// </summary>
        public IUIAutomationElement? FindRootElement()
        {

            if(m_element == null) {
                return null;
            }

            NavTimeoutSetter();
            try {
                IUIAutomationElement rootElement = m_element;
                IUIAutomationElement? parentElement = GetParentElement(m_element, MoveDirection.Next, ContainerStatus.NoContainer, false);
                while(parentElement != null) {
                    rootElement = parentElement;
                    parentElement = GetParentElement(parentElement, MoveDirection.Next, ContainerStatus.NoContainer, false);
                }

                return rootElement;
            } finally {
                ResetNavTimeoutSetter();
            }
        }

        /// <summary>
        /// Repopulates the stack for the current element, and only for the virtual cursor after
        /// CursorType has created the stack.
        /// </summary>
        public void RefreshVirtualCursorContainers()
        {
            if(m_cursorType != Ace_CursorTypes.Ace_CursorVirtualUIA || m_VirtualCursorContainers == null) {
                return;
            }
            m_VirtualCursorContainers.Build(m_element);
        }

        /// <summary>
        /// NoContainer whenever the virtual cursor is not active or its stack does not exist. The
        /// walk helpers rely on this so the other cursor types never take a container branch.
        /// </summary>
        internal ContainerStatus GetContainerStatusForElement(IUIAutomationElement? element)
        {
            if(m_cursorType != Ace_CursorTypes.Ace_CursorVirtualUIA || m_VirtualCursorContainers == null)
            {
                return ContainerStatus.NoContainer;
            }
            return m_VirtualCursorContainers.GetContainerStatus(element);
        }

        /// <summary>
        /// 0 under the same conditions in which GetContainerStatusForElement reports NoContainer.
        /// </summary>
        internal int GetContainerNestingLevel(IUIAutomationElement element) {
            if(m_cursorType != Ace_CursorTypes.Ace_CursorVirtualUIA || m_VirtualCursorContainers == null) {
                return 0;
            }
            return m_VirtualCursorContainers.GetContainerNestingLevel(element);
        }

        /// <summary>
        /// Returns false and leaves everything unchanged for null, which callers may pass straight
        /// from a UIA lookup.
        /// </summary>
        public bool MoveToElementAndUpdatePosition(IUIAutomationElement? element)
        {
            if(element == null) {
                return false;
            }

            // The cache is rebuilt first so the container stack and position are computed from
            // fresh cached data.
            m_element = element.BuildUpdatedCache(m_CacheRequest);

            // Called after we update m_element with a new element
            RefreshVirtualCursorContainers();

            // Called after m_element has been updated
            m_PositionContainer.UpdatePositionInfo(0);

            MarkCacheStateAsRefreshed();

            return true;
        }

        /// <summary>
        /// Runs only after a forward navigation found nothing. It marks the current element as an
        /// entered container when it is one and is not already on top.
        /// </summary>
        private void SetContainerEndStatusIfApplicable()
        {
            if(m_cursorType != Ace_CursorTypes.Ace_CursorVirtualUIA) {
                return;
            }

            if(m_VirtualCursorContainers != null && m_VirtualCursorContainers.IsElementATypeOfContainer(m_element) && !m_VirtualCursorContainers.IsTheTopContainer(m_element)) {
                m_VirtualCursorContainers.Push(m_element);
            }
        }

        /// <summary>
        /// RefreshElement will only rebuild the cache of the same element for this state.
        /// </summary>
        public void MarkCachedPropertiesAsDirty()
        {
            m_CacheState = CacheState.PropertyOutOfSync;
        }

        /// <summary>
        /// RefreshElement clears this state without rebuilding unless the element turns out to be
        /// orphaned, in which case it relocates the cursor.
        /// </summary>
        public void MarkCachedStructureAsPossiblyInvalid()
        {
            m_CacheState = CacheState.StructurePossiblyInvalid;
        }

        /// <summary>
        /// True for either dirty state.
        /// </summary>
        public bool IsCacheDirty()
        {
            return m_CacheState != CacheState.Refreshed;
        }

        private void MarkCacheStateAsRefreshed()
        {
            m_CacheState = CacheState.Refreshed;
        }


        /// <summary>
        /// Brings m_element back in line with the live tree. With no element it adopts the focused
        /// one. If the element has lost its parent, it is replaced by whatever lies at the centre
        /// of its old rectangle or, failing that, the focused element. Otherwise only a
        /// property-dirty cache is rebuilt. A lookup that returns null leaves m_element and the
        /// cache state as they were.
        /// </summary>
        public void RefreshElement() {

            IUIAutomationElement? element = null;

            if(m_element == null)
            {
                element = m_UIA.GetFocusedElementBuildCache(m_CacheRequest);
                if(element == null)
                {
                    return;
                }
                _ = MoveToElementAndUpdatePosition(element);
                return;
            }

            // If the element is orphaned, then we have to repopulate the cache to find the valid element
            if(IsElementOrphaned())
            {
                if(UIAElementUtilities.HasValidRect(m_element)) {
                    var boundingRectangle = m_element.CachedBoundingRectangle;
                    // The old rectangle is read from the client-side cache, so it remains
                    // available after the element has been detached.
                    if(UIAElementUtilities.IsRectVisible(boundingRectangle)) {
                        Interop.UIAutomation.tagPOINT clickPoint = new();
                        // Integer midpoint of the cached rectangle. For example, left 100, right
                        // 301, top 40 and bottom 60 give (200, 50).
                        clickPoint.x = (boundingRectangle.left + boundingRectangle.right) / 2;
                        clickPoint.y = (boundingRectangle.top + boundingRectangle.bottom) / 2;
                        element = m_UIA.ElementFromPointBuildCache(clickPoint, m_CacheRequest);
                        // A null hit-test result makes the move return false, leaving m_element as
                        // it was and the state unchanged.
                        _ = MoveToElementAndUpdatePosition(element);
                        return;
                    }
                }

                // Fallback when the old rectangle is missing or not visible.
                element = m_UIA.GetFocusedElementBuildCache(m_CacheRequest);

                if(element == null)
                {
                    return;
                }

                _ = MoveToElementAndUpdatePosition(element);
                return;
            }

            // StructurePossiblyInvalid on an element that is still attached is simply cleared,
            // without a rebuild.
            if(m_CacheState == CacheState.PropertyOutOfSync) {
                m_element = m_element.BuildUpdatedCache(m_CacheRequest);
            }
            MarkCacheStateAsRefreshed();
        }

        /// <summary>
        /// Asks the raw view, which includes every element, for the parent of the current element.
        /// No parent means the element has been detached. Any UIA exception counts as not orphaned,
        /// so RefreshElement falls through to its cache-state handling.
        /// </summary>
        private bool IsElementOrphaned()
        {
            if(m_element == null) {
                return false;
            }

            try {
                IUIAutomationTreeWalker treeWalker = m_UIA.RawViewWalker;
                // The raw view condition matches every element, so normalizing yields the element
                // itself for the parent query.
                IUIAutomationElement normalizedElement = treeWalker.NormalizeElement(m_element);

                bool isElementOrphaned = treeWalker.GetParentElement(normalizedElement) == null;

                return isElementOrphaned;
            } catch (System.Exception) {
                return false;
            }
        }
    }
}
