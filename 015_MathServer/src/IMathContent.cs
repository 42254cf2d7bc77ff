/*
 * Declares the COM-visible contract for one piece of math content. It covers speech descriptions
 * of the focused item or of its context, a summary, and braille text with a readable and settable
 * cursor position. It also exposes the mode, an events object, and the MathML shown in a viewer.
 */
using System;
using System.Runtime.InteropServices;
using MathCatDotNetAPI;
using MathCatDotNetAPI.Enums;
using MathCatDotNetAPI.Errors;
using MathServer.MathCAT;

namespace MathServer
{
    [Guid(MathServerCOMGuids.IMathContentGUID)]
    [ComVisible(true)]
    public interface IMathContent
    {
        MathContentEvents Events { get; }

        int Mode { get; }

        string GetDescriptionOfFocusedItem();

        string GetDescriptionOfFocusedItemEx(int flags);

        string GetDescriptionInContext();

        string GetDescriptionInContextEx(int flags);

        string GetSummary();

        string GetBraille();

        int GetBrailleCursorPosition();

        void SetBrailleCursorPosition(int position);

        string GetBrailleBreakableOffsets();

        string GetBrailleSummary();

        string MathMLForViewer { get; }
    }
}
