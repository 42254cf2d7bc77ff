// Stands in for MathServer.MathCAT.MathCatMathMLInspector of the MathCAT integration: the MathML document MathCAT holds.
using System.Xml;

namespace MathServer.MathCAT
{
    public class MathCatMathMLInspector
    {
        public MathCatMathMLInspector(string mathML)
        {
            Document = new XmlDocument();
            Document.LoadXml(mathML);
        }

        public XmlDocument Document { get; }
    }
}
