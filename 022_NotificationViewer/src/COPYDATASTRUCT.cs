using System;
using System.Runtime.InteropServices;

namespace NotificationViewer
{
    // This struct is defined in the Windows Platform SDK. It is used to send data between processes and threads
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct COPYDATASTRUCT
    {
        public IntPtr   dwData;
        public int      cbData;
        public IntPtr   lpData;
    }
}
