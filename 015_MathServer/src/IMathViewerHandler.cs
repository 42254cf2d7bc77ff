/*
 * Lets a math viewer forward key presses with modifier states, refresh highlighting and react to
 * closing.
 */
using System.Windows;
using System.Windows.Input;
using MathServer.MathCAT;

namespace MathServer
{
    internal interface IMathViewerHandler
    {
        void ParseKeyPress(object sender, KeyEventArgs e, bool isCtrlPressed, bool isShiftPressed, bool isAltPressed);

        void HighlightCurrentElement();

        void OnClose();
    }
}
