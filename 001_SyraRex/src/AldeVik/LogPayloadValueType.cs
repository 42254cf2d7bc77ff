/*
 * Byte-backed enumeration of seventeen value kinds with fixed codes: Null, string, boolean, each
 * integer width, floating, decimal, DateTime, Guid and char.
 */
using System;

namespace AldeVik
{
    internal enum LogPayloadValueType : byte
    {
        Null = 0,
        String = 1,
        Boolean = 2,
        Byte = 3,
        SByte = 4,
        Int16 = 5,
        UInt16 = 6,
        Int32 = 7,
        UInt32 = 8,
        Int64 = 9,
        UInt64 = 10,
        Single = 11,
        Double = 12,
        Decimal = 13,
        DateTime = 14,
        Guid = 15,
        Char = 16
    }
}
