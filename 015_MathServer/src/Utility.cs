using System;

namespace MathServer
{
    [Flags]
    internal enum StackInfoFlags { none = 0, Column = 1, Row = 2 }

    internal enum TableInfoFlags { none = 0, Column = 1, Row = 2, PositionOnly = 4 }
}
