/*
 * Bit values selecting row, column or position-only details for stack and table info.
 */
using System;

namespace MathServer
{
    [Flags]
    internal enum StackInfoFlags { None = 0, Column = 1, Row = 2 }

    internal enum TableInfoFlags { None = 0, Column = 1, Row = 2, PositionOnly = 4 }
}
