/*
 * Declares the dispatch-only COM interface that reports navigation outcomes to a client, along
 * with the delegate type used for content updates. Each method has a fixed DispId, numbered 1 to
 * 60 without gaps and grouped by area: subequations and mode changes, stacked arithmetic, long
 * division, tables, equation leaves, and common events. Most areas pair an On... event for a move
 * that happened with a No... or AlreadyOn... event for a move that could not happen.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.XPath;
using MathCatDotNetAPI;
using MathCatDotNetAPI.Enums;
using MathCatDotNetAPI.Errors;
using MathServer.MathCAT;

namespace MathServer
{
    /// <summary>
    /// Takes no arguments, so listeners learn only that an update happened and must obtain the new
    /// state some other way.
    /// </summary>
    public delegate void ContentUpdatedHandler();

    /// <summary>
    /// Late-bound clients call these methods by DispId, so renumbering or reusing an id breaks
    /// them; a new event needs the next unused number.
    /// </summary>
    [Guid(MathServerCOMGuids.IMathContentEventSinkGUID)]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMathContentEventSink
    {
        // CtrlDown,CtrlPlus,CtrlHome,CtrlMinus,CtrlEnd

        [DispId(1)]
        void OnNextSubequation();

        [DispId(2)]
        void OnPriorSubequation();

        [DispId(3)]
        void OnParentSubequation();

        [DispId(4)]
        void OnFirstChildSubequation();

        /// <summary>
        /// The No... events report that the requested subequation move found no target, matching
        /// the On... events above.
        /// </summary>
        [DispId(5)]
        void NoNextSubequation();

        [DispId(6)]
        void NoPriorSubequation();

        [DispId(7)]
        void NoParentSubequation();

        [DispId(8)]
        void NoFirstChildSubequation();

        /// <summary>
        /// Passes the new mode as a plain int rather than an enum type.
        /// </summary>
        [DispId(9)]
        void OnNavigationModeChanged(int newMode);

        [DispId(10)]
        void OnStackNextRow();

        [DispId(11)]
        void OnStackPriorRow();

        [DispId(12)]
        void NoStackNextRow();

        [DispId(13)]
        void NoStackPriorRow();

        [DispId(14)]
        void OnStackPriorColumn();

        [DispId(15)]
        void OnStackNextColumn();

        [DispId(16)]
        void NoStackPriorColumn();

        [DispId(17)]
        void NoStackNextColumn();

        [DispId(18)]
        void OnStackJumpNextColumn();

        [DispId(19)]
        void OnStackJumpPriorColumn();

        [DispId(20)]
        void OnStackFirstColumn();

        [DispId(21)]
        void OnStackLastColumn();

        [DispId(22)]
        void OnStackFirst();

        [DispId(23)]
        void OnStackLast();

        /// <summary>
        /// AlreadyOn... events mean focus already sits at the requested extreme, such as the first
        /// column, rather than finding no neighbour.
        /// </summary>
        [DispId(24)]
        void AlreadyOnStackFirstColumn();

        [DispId(25)]
        void AlreadyOnStackLastColumn();

        [DispId(26)]
        void AlreadyOnStackFirst();

        [DispId(27)]
        void AlreadyOnStackLast();

        /// <summary>
        /// Long division has this single event for a section change, with no failure counterpart.
        /// </summary>
        [DispId(28)]
        void OnLongDivisionSectionChange();

        // Table Navigation

        [DispId(29)]
        void OnTableNextRow();

        [DispId(30)]
        void OnTablePriorRow();

        [DispId(31)]
        void NoTableNextRow();

        [DispId(32)]
        void NoTablePriorRow();

        [DispId(33)]
        void OnTablePriorColumn();

        [DispId(34)]
        void OnTableNextColumn();

        [DispId(35)]
        void NoTablePriorColumn();

        [DispId(36)]
        void NoTableNextColumn();

        [DispId(37)]
        void OnTableJumpUp();

        [DispId(38)]
        void OnTableJumpDown();

        [DispId(39)]
        void OnTableFirstColumn();

        [DispId(40)]
        void OnTableLastColumn();

        [DispId(41)]
        void OnTableFirst();

        [DispId(42)]
        void OnTableLast();

        [DispId(43)]
        void AlreadyOnTableFirstColumn();

        [DispId(44)]
        void AlreadyOnTableLastColumn();

        [DispId(45)]
        void AlreadyOnTableFirst();

        [DispId(46)]
        void AlreadyOnTableLast();

        // Equation Navigation
        //  NOTE: This mode doest not navigate between table cell content.

        [DispId(47)]
        void OnNextEquationLeafElement();

        [DispId(48)]
        void OnPriorEquationLeafElement();

        [DispId(49)]
        void OnFirstEquationElement();

        [DispId(50)]
        void OnLastEquationElement();

        [DispId(51)]
        void OnFirstEquationLeafElement();

        [DispId(52)]
        void OnLastEquationLeafElement();

        [DispId(53)]
        void AlreadyOnFirstEquationElement();

        [DispId(54)]
        void AlreadyOnLastEquationElement();

        [DispId(55)]
        void AlreadyOnFirstEquationLeafElement();

        [DispId(56)]
        void AlreadyOnLastEquationLeafElement();

        [DispId(57)]
        void NoTableNavigationInEquationMode();

        // Common Navigation Events

        [DispId(58)]
        void OnJumpedToElement();

        [DispId(59)]
        void NotInTable();

        /// <summary>
        /// This is the only event with an argument besides the mode change: the text that describes
        /// the navigation.
        /// </summary>
        [DispId(60)]
        void OnNavigationText(string navigationText);
    }
}
