// Stands in for MathCatDotNetAPI.MathCat, the .NET wrapper of the MathCAT engine (github.com/NSoiffer/MathCAT):
// it holds one MathML expression and its preferences and writes the expression in Nemeth or UEB braille.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MathCatDotNetAPI.Enums;
using MathCatDotNetAPI.Errors;

namespace MathCatDotNetAPI
{
    public static class MathCat
    {
        private static XmlDocument s_math;
        private static readonly Dictionary<string, string> s_preferences = new() { ["BrailleCode"] = nameof(BrailleCode.Nemeth) };

        /// <summary>Sets the expression; returns it as MathCAT holds it.</summary>
        public static string SetMathML(string mathML)
        {
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(mathML);
            }
            catch (XmlException e)
            {
                throw new MathCatException("MathML is not well formed: " + e.Message);
            }
            if (doc.DocumentElement.LocalName != "math")
                throw new MathCatException("MathML must have a <math> root element.");
            s_math = doc;
            // This stub returns the parsed input unchanged, while MathCAT canonicalizes the MathML
            // and adds an id to each element, so GetBraille here only finds ids that the input
            // itself already has.
            return doc.OuterXml;
        }

        public static void SetPreference(string name, string value)
        {
            if (name == "BrailleCode" && (!Enum.TryParse(value, out BrailleCode code) || !Enum.IsDefined(code)))
                throw new MathCatException($"Unknown braille code '{value}'.");
            s_preferences[name] = value;
        }

        public static string GetPreference(string name)
        {
            return s_preferences.TryGetValue(name, out string value) ? value : string.Empty;
        }

        /// <summary>Braille of the expression, or of the node whose id is given.</summary>
        public static string GetBraille(string navigationId)
        {
            if (s_math == null)
                throw new MathCatException("No MathML has been set.");
            XmlNode node = string.IsNullOrEmpty(navigationId)
                ? s_math.DocumentElement
                : s_math.SelectSingleNode($"//*[@id='{navigationId}']") ?? throw new MathCatException($"No node with id '{navigationId}'.");
            var writer = new BrailleWriter(Enum.Parse<BrailleCode>(s_preferences["BrailleCode"]));
            writer.Write(node);
            return writer.ToString();
        }
    }

    internal class BrailleWriter
    {
        private const string Blank = "\u2800";
        private const string Letters = "⠁⠃⠉⠙⠑⠋⠛⠓⠊⠚⠅⠇⠍⠝⠕⠏⠟⠗⠎⠞⠥⠧⠺⠭⠽⠵";
        private const string NemethDigits = "⠴⠂⠆⠒⠲⠢⠖⠶⠦⠔";   // 0-9, lower cells
        private const string UebDigits = "⠚⠁⠃⠉⠙⠑⠋⠛⠓⠊";      // 0-9, letters a-j

        private static readonly Dictionary<string, string> NemethOperators = new()
        {
            ["+"] = "⠬", ["-"] = "⠤", ["\u2212"] = "⠤", ["="] = "⠀⠨⠅⠀", ["×"] = "⠈⠡", ["⋅"] = "⠡", ["÷"] = "⠨⠌",
            ["("] = "⠷", [")"] = "⠾", ["["] = "⠈⠷", ["]"] = "⠈⠾", ["{"] = "⠨⠷", ["}"] = "⠨⠾", [","] = "⠠⠀",
            ["<"] = "⠀⠐⠅⠀", [">"] = "⠀⠨⠂⠀", ["±"] = "⠬⠤", ["/"] = "⠸⠌", ["!"] = "⠯",
        };
        private static readonly Dictionary<string, string> UebOperators = new()
        {
            ["+"] = "⠐⠖", ["-"] = "⠐⠤", ["\u2212"] = "⠐⠤", ["="] = "⠀⠐⠶⠀", ["×"] = "⠐⠦", ["⋅"] = "⠐⠲", ["÷"] = "⠐⠌",
            ["("] = "⠐⠣", [")"] = "⠐⠜", ["["] = "⠨⠣", ["]"] = "⠨⠜", ["{"] = "⠸⠣", ["}"] = "⠸⠜", [","] = "⠂",
            ["<"] = "⠀⠈⠣⠀", [">"] = "⠀⠈⠜⠀", ["±"] = "⠸⠖", ["/"] = "⠸⠌", ["!"] = "⠖",
        };

        private readonly BrailleCode m_code;
        private readonly StringBuilder m_out = new();

        public BrailleWriter(BrailleCode code)
        {
            m_code = code;
        }

        public override string ToString()
        {
            return m_out.ToString().Trim('\u2800', '\n');
        }

        private bool Nemeth => m_code == BrailleCode.Nemeth;

        public void Write(XmlNode node)
        {
            switch (node.LocalName)
            {
                case "mn": WriteNumber(node.InnerText.Trim()); break;
                case "mi":
                case "mtext":
                case "ms": WriteText(node.InnerText.Trim()); break;
                case "mo": WriteOperator(node.InnerText.Trim()); break;
                case "mspace":
                case "none": m_out.Append(Blank); break;
                case "mphantom": break;
                case "mfrac":
                    m_out.Append(Nemeth ? "⠹" : "⠷"); Write(Child(node, 0));
                    m_out.Append(Nemeth ? "⠌" : "⠨⠌"); Write(Child(node, 1));
                    m_out.Append(Nemeth ? "⠼" : "⠾");
                    break;
                case "msqrt":
                    m_out.Append(Nemeth ? "⠜" : "⠩"); WriteChildren(node); m_out.Append(Nemeth ? "⠻" : "⠬");
                    break;
                case "mroot":
                    m_out.Append(Nemeth ? "⠣" : "⠔⠣"); Write(Child(node, 1)); m_out.Append(Nemeth ? "⠜" : "⠜⠩");
                    Write(Child(node, 0)); m_out.Append(Nemeth ? "⠻" : "⠬");
                    break;
                case "msup": Write(Child(node, 0)); WriteScript(Child(node, 1), Nemeth ? "⠘" : "⠔"); break;
                case "msub": Write(Child(node, 0)); WriteScript(Child(node, 1), Nemeth ? "⠰" : "⠢"); break;
                case "msubsup":
                    Write(Child(node, 0)); WriteScript(Child(node, 1), Nemeth ? "⠰" : "⠢"); WriteScript(Child(node, 2), Nemeth ? "⠘" : "⠔");
                    break;
                case "mfenced":
                    WriteOperator(node.Attributes?["open"]?.Value ?? "(");
                    string separators = node.Attributes?["separators"]?.Value ?? ",";
                    int index = 0;
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.NodeType != XmlNodeType.Element) continue;
                        if (index > 0 && separators.Length > 0) WriteOperator(separators[Math.Min(index, separators.Length) - 1].ToString());
                        Write(child);
                        index++;
                    }
                    WriteOperator(node.Attributes?["close"]?.Value ?? ")");
                    break;
                case "mtable":
                case "mstack":
                case "mlongdiv":
                case "msgroup":
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.NodeType != XmlNodeType.Element) continue;
                        Write(child);
                        if (child.LocalName != "msgroup") m_out.Append('\n');
                    }
                    break;
                case "mtr":
                case "mlabeledtr":
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.NodeType != XmlNodeType.Element) continue;
                        Write(child);
                        m_out.Append(Blank);
                    }
                    break;
                case "msline": m_out.Append("⠒⠒⠒⠒"); break;
                // Elements not listed here, such as munder, mover and menclose, only write their
                // children in order with no indicator for the under or over script or the
                // enclosure, whereas MathCAT's braille rules mark them.
                default: WriteChildren(node); break;   // math, mrow, mstyle, mtd, msrow, mscarries, menclose, munder, mover, ...
            }
        }

        private static XmlNode Child(XmlNode node, int index)
        {
            int found = 0;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element) continue;
                if (found++ == index) return child;
            }
            throw new MathCatException($"<{node.LocalName}> needs {index + 1} children.");
        }

        private void WriteChildren(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element) Write(child);
            }
        }

        private void WriteScript(XmlNode script, string indicator)
        {
            if (Nemeth)
            {
                m_out.Append(indicator); Write(script); m_out.Append('⠐');   // baseline indicator
            }
            else
            {
                m_out.Append(indicator).Append('⠣'); Write(script); m_out.Append('⠜');
            }
        }

        private void WriteNumber(string number)
        {
            bool numeric = false;
            foreach (char c in number)
            {
                if (char.IsDigit(c))
                {
                    // Nemeth: numeric indicator at the start or after a blank; UEB: before each run of digits
                    if (!numeric && (!Nemeth || m_out.Length == 0 || m_out[^1] == '\u2800' || m_out[^1] == '\n'))
                        m_out.Append('⠼');
                    m_out.Append((Nemeth ? NemethDigits : UebDigits)[c - '0']);
                    numeric = true;
                }
                else if (c == '.')
                {
                    m_out.Append(Nemeth ? "⠨" : "⠲");
                }
                else
                {
                    WriteText(c.ToString());
                    numeric = false;
                }
            }
        }

        private void WriteText(string text)
        {
            foreach (char c in text)
            {
                if (c >= 'a' && c <= 'z') m_out.Append(Letters[c - 'a']);
                else if (c >= 'A' && c <= 'Z') m_out.Append('⠠').Append(Letters[c - 'A']);
                else if (char.IsWhiteSpace(c)) m_out.Append(Blank);
                else if (char.IsDigit(c)) WriteNumber(c.ToString());
                else m_out.Append(c);
            }
        }

        private void WriteOperator(string op)
        {
            if (op.Length == 1 && op[0] >= '\u2061' && op[0] <= '\u2064')
                return;   // invisible function application, times, separator, plus
            var table = Nemeth ? NemethOperators : UebOperators;
            if (table.TryGetValue(op, out string braille)) m_out.Append(braille);
            else WriteText(op);
        }
    }
}
