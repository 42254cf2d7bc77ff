/*
 * Defines enums describing parsed math elements: their kind, crossout state and simplicity, and
 * whether a description is for the focused item or its context.
 */
using System;
using System.Collections;

namespace MathServer
{
    /// <summary>
    /// Defines an element type.
    /// </summary>
    /// <remarks>
    /// MUST MATCH XSLT TRANSFORM
    /// </remarks>
    public enum ElementType
    {
        /// <summary>
        /// Unknown is fixed at 0 and the rest count up in declaration order, so the numbers the
        /// transform relies on depend on this order; inserting a member shifts every later value.
        /// </summary>
        Unknown = 0,
        Math,
        Row,
        Number,
        Identifier,
        Operator,
        PrefixOperator,
        PostfixOperator,
        Text,
        StringLiteral,
        Glyph,
        Stack,
        StackRow,
        StackGroup,
        StackLine,
        StackCarries,
        StackCarry,
        LongDivision,
        Fraction,
        Numerator,
        Denominator,
        Superscript,
        Subscript,
        SubscriptSuperscript,
        SubscriptSuperscript_Subscript,
        SubscriptSuperscript_Superscript,
        Under,
        Over,
        UnderOver,
        UnderOver_Under,
        UnderOver_Over,
        SquareRoot,
        Root,
        Radical,
        Radicant,
        StackEmptyColumn,
        StackBorrow,
        StackChangedValue,
        Enclose,
        Table,
        TableRow,
        TableCell,
        TableEmptyCell,
        TableCellInNonMstyleSurroundingMath
    }

    public enum Crossout
    {
        NotSet = 0,

        /// <summary>
        /// Crossout
        /// </summary>
        Yes,

        /// <summary>
        /// Cancelled
        /// </summary>
        No
    }

    public enum ElementSimplicity
    {
        Simple,
        Complex,
        SimpleBecomingComplex,
        /// <summary>
        /// Default aliases Simple, so the two compare equal and default(ElementSimplicity) is
        /// Simple.
        /// </summary>
        Default = Simple
    }

    internal enum DescriptionContext
    {
        InContext,
        Focused
    }
}
