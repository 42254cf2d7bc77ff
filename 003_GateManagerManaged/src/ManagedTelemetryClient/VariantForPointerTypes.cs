/*
 * VARIANT-style layout: a type tag, three reserved words and two pointer-sized payloads.
 */
namespace ManagedTelemetryClient
{
    public struct VariantForPointerTypes
    {
        public ushort vt;
        public ushort wReserved1;
        public ushort wReserved2;
        public ushort wReserved3;
        public nint data1;
        public nint data2;
    }
}
