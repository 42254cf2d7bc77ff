/*
 * Holds HRESULT error codes as int constants so they can be compared with the int error codes that
 * COM calls report.
 */
namespace ImageRecognition
{
    public class COMError
    {
        /// <summary>
        /// The values are above int.MaxValue, so unchecked casts store each one as a negative int
        /// with the same bit pattern.
        /// </summary>
        public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
        public const int RPC_E_DISCONNECTED = unchecked((int)0x80010108);
        public const int E_NOINTERFACE = unchecked((int)0x80004002);
        public const int E_UNAVAILABLE = unchecked((int)0x800706BA);
        public const int E_JAWS_LOCATION_1000 = unchecked((int)0x847F1000);
        public const int E_JAWS_LOCATION_1001 = unchecked((int)0x847F1001);
        public const int E_JAWS_LOCATION_1002 = unchecked((int)0x847F1002);
        public const int E_JAWS_LOCATION_1003 = unchecked((int)0x847F1003);
        public const int E_JAWS_LOCATION_1004 = unchecked((int)0x847F1004);
    }
}
