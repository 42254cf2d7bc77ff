/*
 * Declares LoadTypeLibEx, which loads a type library from a file, registers it or not depending on
 * REGKIND, and returns an HRESULT.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MathServer
{
    // Type-library loading (the API lives in oleaut32.dll).
    internal static class User32
    {
        public enum REGKIND
        {
            REGKIND_DEFAULT = 0,
            REGKIND_REGISTER = 1,
            REGKIND_NONE = 2
        }

        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode)]
        public static extern int LoadTypeLibEx(string szFile, REGKIND regkind, out ITypeLib pptlib);
    }
}
