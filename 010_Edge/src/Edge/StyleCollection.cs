/*
 * Collects text ranges into a content tree and serializes it on demand, while keeping the accepted
 * ranges so a caller can later move the shared Position to one of them by index. Add works on one
 * range at a time. It builds a parent node from the range's style ID and a child node from its
 * text. It accepts the range only when both exist and the text is not blank. When it accepts, the
 * parent node goes into m_content and the range goes into m_ranges in the same call. AddCaret may
 * run once and places its marker among the style nodes in call order. GetData serializes whatever
 * the root holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interop.Ace;
using WelteRen;
using Microsoft.VisualBasic;
using UIAExtensions;
using Interop.UIAutomation;

using System.Runtime.InteropServices;

namespace Edge
{
    internal class StyleCollection : IAceCollection
    {
        /// <summary>
        /// Required at construction; MoveTo hands the chosen range to it.
        /// </summary>
        private readonly Position m_position;
        /// <summary>
        /// Set by the first AddCaret so that a second call throws.
        /// </summary>
        private bool m_addedCaret;
        /// <summary>
        /// Ranges in the order Add accepted them; MoveTo indexes into this list. The indexes stop
        /// matching m_content.Children once a caret node has been inserted among them.
        /// </summary>
        private readonly List<IUIAutomationTextRange3> m_ranges = new List<IUIAutomationTextRange3>();
        /// <summary>
        /// Root node whose children are the style nodes from Add and at most one caret node.
        /// </summary>
        private readonly WelteRen.Content m_content = new WelteRen.Content();

        public StyleCollection(Position position)
        {
            if (position == null)
            {
                throw new Exception("StyleCollection expected 'position' not to be null");
            }
            m_position = position;
        }

        public byte[] GetData()
        {
            return FatBuffers.CreateFlatBuffer(m_content);
        }

        /// <summary>
        /// Any exception from Position.MoveTo is swallowed and reported as false, the same as an
        /// out-of-range index.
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
            
            // With three stored ranges, only indexes 0 to 2 move; index 3 returns false.
            if (index >= m_ranges.Count)
            {
                return false;
            }

            m_position.MoveTo(m_ranges[index]);
            return true;
        }


        public bool Activate(int index)
        {
            Marshal.ThrowExceptionForHR(unchecked((int)0x80004001));
            return false;
        }

        public void Add(IUIAutomationTextRange3 range)
        {
            if (range == null)
            {
                throw new Exception("Add expected 'range' not to be null");
            }

            var styleId = range.GetStyleID();
            // A range without a style ID is dropped without any change to either list.
            if (styleId == null)
            {
                return;
            }

            var parentContent = ContentGenerator.Create((UIAConstants.UIAStyleID)styleId);
            if (parentContent == null)
            {
                return;
            }

            var content = ContentGenerator.Create(range);
            // Blank text drops the range. For example, "  \t" trims to "" and is skipped, so
            // neither list grows.
            if (!IsValidTextContent(content))
            {
                return;
            }

            // The text node is attached before the parent is appended. Both lists then grow by
            // exactly one, which keeps an index in m_ranges tied to its style node.
            parentContent.Children.Add(content);
            m_ranges.Add(range.CloneOrThrow());
            m_content.Children.Add(parentContent);
        }

        /// <summary>
        /// Inserts the marker after every style node added so far, so calling it before or after
        /// Add changes where it lands in the serialized order.
        /// </summary>
        public void AddCaret()
        {
            if (m_addedCaret)
            {
                throw new Exception("Already added the caret to this collection");
            }

            var content = new WelteRen.Content();
            content.Data = new WelteRen.Caret();

            m_content.Children.Add(content);
            m_addedCaret = true;
        }

        private bool IsValidTextContent(WelteRen.Content content)
        {
            var textObject = GetTextObjectFromContent(content);
            if (textObject == null)
            {
                return false;
            }
        
            // A text node whose Str is null is treated as empty and therefore invalid.
            return IsValidText(textObject.Str ?? "");
        }

        private WelteRen.Text? GetTextObjectFromContent(WelteRen.Content content)
        {
            if (content == null)
            {
                return null;
            }

            if (content.Data == null)
            {
                return null;
            }

            return GetTextObjectFromAny(content.Data);
        }

        private WelteRen.Text? GetTextObjectFromAny(WelteRen.Any any)
        {
            if (any == null)
            {
                return null;
            }

            // Content whose data is not text, such as a caret node, yields null and is rejected by
            // IsValidTextContent.
            if (!any.IsText())
            {
                return null;
            }

            return (WelteRen.Text?) any;
        }

        private bool IsValidText(string s)
        {
            if (s == null)
            {
                return false;
            }
            
            var trimmedString = s.Trim();
            if (trimmedString == null)
            {
                throw new Exception("IsValidTextString expected 'trimmedString' not to be null");
            }

            return trimmedString.Length > 0;
        }
    };
}
