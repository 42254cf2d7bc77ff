/*
 * Keeps a list of UI Automation elements alongside a content tree that describes them, so a caller
 * can serialize the tree and then act on an element by its index. Add puts an element in the list
 * and its generated content in the tree at the same time, so each element lines up with its
 * content in order. AddCaret puts one caret marker into the tree at the point reached so far, but
 * not into the element list. MoveTo moves the shared Position onto an element, and Activate clicks
 * it. Both report failure as false.
 */
using System;
using System.Collections.Generic;
using UIA = Interop.UIAutomation;
using IAceCollection = Interop.Ace.IAceCollection;
using WelteRen;
using UIAExtensions;

namespace Edge
{
    internal class ElementCollection : IAceCollection
    {
        public ElementCollection(Position position)
        {
            // A position is required because MoveTo hands every move to it.
            if (position == null)
            {
                throw new Exception("Collection expected 'position' not to be null");
            }
            m_position = position;
        }

        public byte[]? GetData()
        {
            return FatBuffers.CreateFlatBuffer(m_content);
        }

        /// <summary>
        /// Any exception from range lookup or movement is swallowed and reported as false, the same
        /// as a bad index.
        /// </summary>
        public bool MoveTo(int index)
        {
            try
            {
                return MoveToInternal(index);
            }
            catch (Exception)
            {
            }
            return false;
        }

        private bool MoveToInternal(int index)
        {
            if (index < 0)
            {
                return false;
            }

            // Bounds are checked against m_elements, not the content children, so the caret entry
            // can never be reached by index.
            if (index >= m_elements.Count)
            {
                return false;
            }

            m_position.MoveTo(m_elements[index]);
            return true;
        }

        public bool Activate(int index)
        {
            try
            {
                return ActivateInternal(index);
            }
            catch (Exception)
            {
            }
            return false;
        }

        private bool ActivateInternal(int index)
        {
            if (index < 0)
            {
                return false;
            }

            if (index >= m_elements.Count)
            {
                return false;
            }

            m_elements[index].Click();
            return true;
        }

        public void Add(UIA.IUIAutomationElement element)
        {
            if (element == null)
            {
                return;
            }

            // When no content can be generated, the element is dropped from both lists, which
            // keeps them paired.
            Content content = ContentGenerator.Create(element);
            if (content == null)
            {
                return;
            }

            m_elements.Add(element);
            m_content.Children.Add(content);
        }

        public void AddCaret()
        {
            if (m_addedCaret)
            {
                // At most one caret per collection. A second call throws rather than adding a
                // second marker.
                throw new Exception("Already added the caret to this collection");
            }

            Content content = new Content
            {
                Data = new Caret()
            };
            m_content.Children.Add(content);
            m_addedCaret = true;
        }

        private readonly Position m_position;
        private bool m_addedCaret = false;
        private readonly List<UIA.IUIAutomationElement> m_elements = new List<UIA.IUIAutomationElement>();
        private readonly Content m_content = new Content();
    }
}
