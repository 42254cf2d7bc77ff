/*
 * Builds an indexed list of UI Automation elements alongside a content tree that is serialised for
 * the caller. The caller can move the shared position to an entry or click it by index. Add keeps
 * the element list and the content children in step by adding to both or neither, while AddCaret
 * adds a content child only. MoveTo and Activate index the element list and return false for
 * out-of-range indices or any exception.
 */
using Interop.Ace;
using System;
using WelteRen;
using System.Collections.Generic;
using UIAExtensions;
using UIAConstants;

namespace GenericUIA
{
    internal class ElementCollection : IAceCollection
    {
        readonly Position m_position;
        readonly List<Interop.UIAutomation.IUIAutomationElement> m_elements = new();
        readonly Content m_content = new();
        bool m_addedCaret = false;

        /// <summary>
        /// The position is required because MoveTo writes the chosen element into it, so a null
        /// argument throws at construction.
        /// </summary>
        public ElementCollection(Position position)
        {
            if (position == null)
                throw new Exception("Collection expected 'position' not to be null");

            m_position = position;
        }
        public byte[] GetData()
        {
            try
            {
                // Any exception during serialisation results in null rather than a byte array.
                return FatBuffers.CreateFlatBuffer(m_content);
            }
            catch (Exception) { }

            return null;
        }

        public bool MoveTo(int index)
        {
            try
            {
                return MoveToInternal(index);
            }
            catch (Exception) { }
            return false;
        }
        private bool MoveToInternal(int index)
        {
            if (index < 0)
                return false;

            if (index >= m_elements.Count)
                return false;

            // Setting the navigator's element and resetting to offset 0 places the shared cursor
            // at the start of the chosen element.
            m_position.ElementNavigator.Element = m_elements[index];
            m_position.UpdatePositionInfo(0);

			return true;
        }
        public bool Activate(int index)
        {
            try
            {
                return ActivateInternal(index);
            }
            catch (Exception) { }
            return false;
        }
        private bool ActivateInternal(int index)
        {
            if (index < 0)
                return false;

            if (index >= m_elements.Count)
                return false;

            m_elements[index].Click();
            return true;
        }

        public void Add(Interop.UIAutomation.IUIAutomationElement element)
        {
            if (element == null)
                return;

            Content content = ContentGenerator.Create(element);
            // Elements for which no content is generated are skipped, so they get no index.
            if (content == null)
                return;

            m_elements.Add(element);
            m_content.Children.Add(content);
        }

        public void AddCaret()
        {
            if (m_addedCaret)
                throw new Exception("Already added the caret to this collection");

            // The caret entry has content but no matching element, so content children added after
            // it sit one index ahead of their element.
            Content content = new()
            {
                Data = new Caret(),
            };

            m_content.Children.Add(content);
        }
    }
}
