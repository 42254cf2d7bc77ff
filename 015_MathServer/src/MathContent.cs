using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using MathCatDotNetAPI;
using MathServer.MathCAT;

namespace MathServer
{
    /// <summary>
    /// The COM class of one expression (MathContentCLSID): the host creates it for the expression it handed to
    /// MathServer last, navigates it by keys and reads the focused item, summaries and braille from it.
    /// </summary>
    [ComVisible(true)]
    [Guid(MathServerCOMGuids.MathContentCLSID)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("MathServer.MathContent")]
    public class MathContent : IMathContent, IMathCatNavigator
    {
        // Virtual-key codes of the navigation keys.
        private const int VK_BACK = 0x08, VK_TAB = 0x09, VK_RETURN = 0x0D, VK_END = 0x23, VK_HOME = 0x24,
            VK_LEFT = 0x25, VK_UP = 0x26, VK_RIGHT = 0x27, VK_DOWN = 0x28;

        private readonly string m_mathML;
        private readonly string m_mathMLForViewer;
        private readonly Element m_root;
        private INavigator m_navigator;
        private int m_brailleCursorPosition;

        public MathContent() : this(Global.CurrentMathML)
        {
        }

        internal MathContent(string mathML)
        {
            m_mathML = mathML;
            m_root = Parse(mathML, out m_mathMLForViewer);
            m_navigator = NavigatorFactory.GetNavigator(m_root);
        }

        /// <summary>Parses MathML into an element tree; also gives the MathML with MathJax highlight offsets.</summary>
        internal static Element Parse(string mathML, out string mathMLWithHighlightOffsets)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(mathML);
            MathJaxHighlightAlgorithm.AddHighlightOffsetAttributes(document);
            mathMLWithHighlightOffsets = document.OuterXml;

            XmlNodeListIterator it = document.ChildNodes;
            Parser<Element> parser = MathMLGrammar.GetParser();
            if (!parser.Match(ref it) || parser.value == null || parser.value.Count != 1)
                throw new System.Exception("The MathML does not follow the MathML grammar.");
            return parser.value[0];
        }

        public MathContentEvents Events => Global.events;

        public int Mode => (int)m_navigator.mode;

        public string MathMLForViewer => m_mathMLForViewer;

        public string GetDescriptionOfFocusedItem() => GetDescriptionOfFocusedItemEx(0);

        public string GetDescriptionOfFocusedItemEx(int flags) => Describe(m_navigator.currentElement, flags);

        public string GetDescriptionInContext() => GetDescriptionInContextEx(0);

        public string GetDescriptionInContextEx(int flags) => Describe(m_navigator.contextElement, flags);

        public string GetSummary()
        {
            switch (m_navigator.mode)
            {
                case NavigationMode.Stack: return Global.Speech.GetStackSummary(m_navigator.currentElement);
                case NavigationMode.LongDivision: return Global.Speech.GetLongDivisionSummary(m_navigator.currentElement);
                case NavigationMode.Table: return Global.Speech.GetTableSummary(m_navigator.currentElement);
                default: return Global.Speech.GetDescriptionForElement(m_root);
            }
        }

        public string GetBraille()
        {
            if (!Global.IsMathCatEnabled)
                return string.Empty;
            MathCat.SetMathML(m_mathML);
            return MathCat.GetBraille(string.Empty);
        }

        public int GetBrailleCursorPosition() => m_brailleCursorPosition;

        public void SetBrailleCursorPosition(int position)
        {
            m_brailleCursorPosition = position;
        }

        // Offsets of the blank cells and line ends, where a braille display may break the line.
        public string GetBrailleBreakableOffsets()
        {
            string braille = GetBraille();
            List<string> offsets = new List<string>();
            for (int i = 0; i < braille.Length; i++)
            {
                if (braille[i] == '\u2800' || braille[i] == '\n')
                    offsets.Add(i.ToString());
            }
            return string.Join(",", offsets);
        }

        // In a table, the coordinates of the focused cell; otherwise the braille of the expression.
        public string GetBrailleSummary()
        {
            if (m_navigator.mode != NavigationMode.Table)
                return GetBraille();
            Element cell = m_navigator.currentElement;
            return string.Format(StringResource.TableCoordinatesFormatForBraille, cell.data.TableRowIndex, cell.data.TableColumnIndex);
        }

        // IMathCatNavigator: the node id is the MathJax highlight offset of the focused element in MathMLForViewer.
        public string CurrentNodeId => m_navigator.currentElement.data.HighlightOffset.ToString();

        public MathCatMathMLInspector MathMLInspector => new MathCatMathMLInspector(m_mathMLForViewer);

        public bool NavigateByKeyPress(int keyCode, bool isShiftKeyPressed, bool isControlKeyPressed,
            bool isAltKeyPressed, bool isMetaKeyPressed)
        {
            return Navigate(keyCode, isControlKeyPressed, isShiftKeyPressed);
        }

        public bool NavigateToStart()
        {
            m_navigator = NavigatorFactory.GetNavigator(m_root);
            return true;
        }

        /// <summary>
        /// Arrows move (with Ctrl: jump), Home/End go to the ends (with Ctrl: first/last), Tab and Shift+Tab go to the
        /// next/prior section, Enter enters a table, Backspace leaves it.
        /// </summary>
        internal bool Navigate(int virtualKey, bool isCtrlPressed, bool isShiftPressed)
        {
            switch (virtualKey)
            {
                case VK_LEFT: return isCtrlPressed ? m_navigator.JumpLeft() : m_navigator.Left();
                case VK_RIGHT: return isCtrlPressed ? m_navigator.JumpRight() : m_navigator.Right();
                case VK_UP: return isCtrlPressed ? m_navigator.JumpUp() : m_navigator.Up();
                case VK_DOWN: return isCtrlPressed ? m_navigator.JumpDown() : m_navigator.Down();
                case VK_HOME: return isCtrlPressed ? m_navigator.First() : m_navigator.Home();
                case VK_END: return isCtrlPressed ? m_navigator.Last() : m_navigator.End();
                case VK_TAB: return isShiftPressed ? m_navigator.PriorSection() : m_navigator.NextSection();
                case VK_RETURN: return m_navigator.Enter();
                case VK_BACK: return m_navigator.Leave();
                default: return false;
            }
        }

        private string Describe(Element element, int flags)
        {
            switch (m_navigator.mode)
            {
                case NavigationMode.Stack:
                case NavigationMode.LongDivision: return Global.Speech.GetStackItemDescription(element, flags);
                case NavigationMode.Table: return Global.Speech.GetTableItemDescription(element, flags);
                default: return Global.Speech.GetDescriptionForElement(element);
            }
        }
    }
}
