/*
 * Mirrors the native VARIANT layout: a 16-bit type tag, three reserved words, then two
 * pointer-sized payload slots.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedTelemetryClient
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VariantForPointerTypes
    {
        public UInt16 vt;
        public UInt16 wReserved1;
        public UInt16 wReserved2;
        public UInt16 wReserved3;
        public IntPtr data1;
        public IntPtr data2;
    }
}
