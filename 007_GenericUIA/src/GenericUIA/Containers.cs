/*
 * Tracks the containers (lists, data grids, tables and landmarks) around the virtual cursor as a
 * stack, outermost first. Build recomputes the stack by walking raw-view parents, and Push and Pop
 * adjust it as the cursor enters and leaves containers. Whether a container is the top of the
 * stack decides whether it reports its start or its end. The nesting level counts enclosing
 * containers of the same control type. CachedControlType is read from cache, so elements passed in
 * need a cache that includes it.
 */
using System.Collections.Generic;
using Interop.UIAutomation;
using UIAExtensions;

namespace GenericUIA
{
    /// <summary>
    /// The stack of containers (lists, tables, landmarks) the virtual cursor is inside. A container on top of
    /// the stack has been entered and its end comes next; any other container is at its start.
    /// </summary>
    internal class Containers
    {
        /// <summary>
        /// One UI Automation object shared by every instance.
        /// </summary>
        private static readonly CUIAutomation m_UIA = new CUIAutomation();
        private readonly IUIAutomationCacheRequest m_cacheRequest;
        private readonly List<IUIAutomationElement> m_stack = new();

        public Containers(IUIAutomationElement? element)
        {
            // The control type, which the container test reads from cache, is cached with each
            // parent together with the landmark type.
            m_cacheRequest = m_UIA.CreateCacheRequest();
            m_cacheRequest.AddProperties([UIAConstants.UIAPropertyID.ControlType, UIAConstants.UIAPropertyID.LandmarkType]);
        }

        // Rebuilds the stack from the containers that enclose the element, outermost first.
        public void Build(IUIAutomationElement? element)
        {
            m_stack.Clear();
            if (element == null)
                return;

            IUIAutomationTreeWalker walker = m_UIA.RawViewWalker;
            // Inserting at index 0 keeps the outermost container first. For example, a table
            // inside a list inside a landmark gives [landmark, list, table].
            IUIAutomationElement? parent = walker.GetParentElementBuildCache(element, m_cacheRequest);
            while (parent != null)
            {
                if (IsElementATypeOfContainer(parent))
                    m_stack.Insert(0, parent);
                parent = walker.GetParentElementBuildCache(parent, m_cacheRequest);
            }
        }

        public void Push(IUIAutomationElement? element)
        {
            // A null element is ignored.
            if (element != null)
                m_stack.Add(element);
        }

        public void Pop()
        {
            // Popping an empty stack does nothing.
            if (m_stack.Count > 0)
                m_stack.RemoveAt(m_stack.Count - 1);
        }

        public bool IsElementATypeOfContainer(IUIAutomationElement? element)
        {
            if (element == null)
                return false;

            switch ((UIAConstants.UIAControlType)element.CachedControlType)
            {
                case UIAConstants.UIAControlType.List:
                case UIAConstants.UIAControlType.DataGrid:
                case UIAConstants.UIAControlType.Table:
                    return true;
            }
            return UIAElementUtilities.IsLandmark(element);
        }

        public bool IsTheTopContainer(IUIAutomationElement? element)
        {
            // CompareElements returns nonzero for the same element. An empty stack has no top.
            return element != null && m_stack.Count > 0 && m_UIA.CompareElements(m_stack[m_stack.Count - 1], element) != 0;
        }

        public ContainerStatus GetContainerStatus(IUIAutomationElement? element)
        {
            if (!IsElementATypeOfContainer(element))
                return ContainerStatus.NoContainer;

            // For example, a list that has not yet been entered reports ContainerStart. After it
            // is pushed, the same list reports ContainerEnd.
            return IsTheTopContainer(element) ? ContainerStatus.ContainerEnd : ContainerStatus.ContainerStart;
        }

        // How many containers of the element's own control type enclose it (0 = not nested).
        public int GetContainerNestingLevel(IUIAutomationElement element)
        {
            int level = 0;
            // A top-of-stack element is in the stack itself and is left out so it does not count
            // itself. For example, with the stack [list A, table, list B] and list B as the
            // element, count is 2 and the level is 1. A list not yet pushed compares all three
            // entries and gets level 2.
            int count = IsTheTopContainer(element) ? m_stack.Count - 1 : m_stack.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_stack[i].CachedControlType == element.CachedControlType)
                    level++;
            }
            return level;
        }
    }
}
