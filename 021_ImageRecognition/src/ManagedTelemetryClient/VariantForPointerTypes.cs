/*
 * Lays out a VARIANT-shaped struct in declaration order: a 16-bit type tag, three reserved 16-bit
 * words, then two pointer-sized data fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ManagedTelemetryClient
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VariantForPointerTypes
    {
        public ushort vt;
        public ushort wReserved1;
        public ushort wReserved2;
        public ushort wReserved3;
        /// <summary>
        /// With the 8-byte header, the struct takes 16 bytes on 32-bit processes and 24 bytes on
        /// 64-bit ones.
        /// </summary>
        public System.IntPtr data1;
        public System.IntPtr data2;
    };
}
