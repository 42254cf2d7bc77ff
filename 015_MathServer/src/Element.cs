using System.Collections;
using System.Collections.Generic;

namespace MathServer
{

    public class Element: IAddChildren<Element>, IEnumerable
	{

        public Element()
        {
        }

		public Element(ElementType t, string s)
		{
			type = t;
			text = s;
		}

		public Element(ElementType t, char c)
		{
			type = t;
			text = "" + c;
		}

		public void AddChild(Element child)
		{
            if (child == null)
            {
                // This happens when MathJax encounters an unknown element.  The unknown element
                // is ignored, meaning it's not added to the stack of open tags.  When a matching
                // end tag is encountered for the unknown element, then child will be null since
                // there isn't a matching open tag element of the same type.
                return; 
            }
			m_children.Add(child);
            child.m_parent = this;
            if (child.data.ElementSimplicity != ElementSimplicity.Default)
            {
                data.ElementSimplicity = ElementSimplicity.Complex;
            }
		}

        public void AddChildToFront(Element child)
        {
            if (child == null)
            {
                return; 
            }
            m_children.Insert(0, child);
            child.m_parent = this;
            if (child.data.ElementSimplicity != ElementSimplicity.Default)
            {
                data.ElementSimplicity = ElementSimplicity.Complex;
            }
        }

		public int childCount
		{
			get
			{
				return m_children.Count;
			}
		}

		public Element this[int childIndex]
		{
			get
			{
				return m_children[childIndex];
			}
		}

        public IEnumerator GetEnumerator()
        {
            return m_children.GetEnumerator();
        }

        public void RemoveChild(int childIndex)
        {
            m_children.RemoveAt(childIndex);
        }

        public void RemoveAllChildren() 
        {
            m_children.Clear();
        }

        public Element parent
        {
            get
            {
                return m_parent;
            }
        }

        public Element root
        {
            get
            {
                if (m_parent == null)  // If we're at the top...
                {
                    return this;
                }
                return m_parent.root;
            }
        }

		public override string ToString()
		{
            var s = "Element: ";
            s += " " + type.ToString();
            if (text != null && text.Length > 0)
            {
                s += " " + text;
            }
            return s;
		}

		public ElementType type;
		public string text;
        public ElementData data = new ElementData();
        private Element m_parent = null;
		private List<Element> m_children = new();
	}
}
