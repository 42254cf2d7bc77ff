using MathServer.MathCAT;

namespace MathServer
{
    public interface IMathCatNavigator
    {
        // Current node identifier
        string CurrentNodeId { get; }

        // Interface to get MathML inspector (and XML document) to get MathML
        MathCatMathMLInspector MathMLInspector { get; }

        // Navigate with the input keys, used to improve MathCAT performance with PowerPoint
        bool NavigateByKeyPress(int keyCode, bool isShiftKeyPressed, bool isControlKeyPressed,
            bool isAltKeyPressed, bool isMetaKeyPressed);

        // Navigate to the start of the expression
        bool NavigateToStart();
    }
}
