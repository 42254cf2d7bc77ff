// The rest of ManagedCOMUtil that the repo lacks (its ComServerBase.cs holds only the interop declarations):
// the out-of-process COM server base (one server per machine by a named mutex, class object registration, message
// loop, lock count) and the class factory base. COM registration and the message loop are Windows-only.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ManagedCOMUtil
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        public int x;
        public int y;
    }

    internal abstract class ComServerBase : IDisposable
    {
        private const uint WM_QUIT = 0x0012;

        private int _lockCount;
        private uint _mainThreadId;
        private uint _cookie;

        protected abstract Guid GetCLSID();

        protected abstract IClassFactory GetClassFactory();

        protected abstract string GetServerMutexName();

        protected abstract string GetServerStartedEventName();

        /// <summary>
        /// Registers the class factory, signals the started event and runs the message loop until Exit (or the last
        /// Unlock). Returns at once when another server already runs.
        /// </summary>
        public void Run()
        {
            using var serverMutex = new Mutex(true, GetServerMutexName(), out bool isOnlyServer);
            if (!isOnlyServer)
            {
                return;
            }

            _mainThreadId = GetCurrentThreadId();
            var clsid = GetCLSID();
            Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, GetClassFactory(), CLSCTX.LOCAL_SERVER, REGCLS.MULTIPLEUSE | REGCLS.SUSPENDED, out _cookie));
            try
            {
                Marshal.ThrowExceptionForHR(CoResumeClassObjects());
                using (var started = new EventWaitHandle(false, EventResetMode.ManualReset, GetServerStartedEventName()))
                {
                    started.Set();
                }

                while (GetMessage(out MSG msg, IntPtr.Zero, 0, 0) > 0)
                {
                    TranslateMessage(ref msg);
                    DispatchMessage(ref msg);
                }
            }
            finally
            {
                CoRevokeClassObject(_cookie);
                _mainThreadId = 0;
            }
        }

        /// <summary>One more live object of the server.</summary>
        public int Lock()
        {
            return Interlocked.Increment(ref _lockCount);
        }

        /// <summary>One live object fewer; the server ends with the last one.</summary>
        public int Unlock()
        {
            int count = Interlocked.Decrement(ref _lockCount);
            if (count == 0)
            {
                Exit();
            }
            return count;
        }

        /// <summary>Ends the message loop of Run (nothing to end when it does not run).</summary>
        public void Exit()
        {
            if (_mainThreadId != 0)
            {
                PostThreadMessage(_mainThreadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        [DllImport("ole32.dll")]
        private static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnk, CLSCTX dwClsContext, REGCLS flags, out uint lpdwRegister);

        [DllImport("ole32.dll")]
        private static extern int CoResumeClassObjects();

        [DllImport("ole32.dll")]
        private static extern int CoRevokeClassObject(uint dwRegister);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll")]
        private static extern bool TranslateMessage(ref MSG lpMsg);

        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessage(ref MSG lpMsg);

        [DllImport("user32.dll")]
        private static extern bool PostThreadMessage(uint idThread, uint msg, IntPtr wParam, IntPtr lParam);
    }

    internal abstract class ClassFactoryBase : IClassFactory
    {
        private const int S_OK = 0;
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        private static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        private static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");

        protected abstract Guid GetCLSID();

        protected abstract object CreateComServer();

        protected abstract Type GetServerInterfaceType();

        protected abstract bool SupportsIDispatch();

        protected abstract void Log(string msg, params object[] args);

        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            if (pUnkOuter != IntPtr.Zero)
            {
                return CLASS_E_NOAGGREGATION;
            }

            if (riid != GetServerInterfaceType().GUID && riid != IID_IUnknown && !(SupportsIDispatch() && riid == IID_IDispatch))
            {
                Log("CreateInstance: no interface {0} on {1}", riid, GetCLSID());
                return E_NOINTERFACE;
            }

            IntPtr unknown = Marshal.GetIUnknownForObject(CreateComServer());
            try
            {
                return Marshal.QueryInterface(unknown, in riid, out ppvObject);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public int LockServer(bool fLock)
        {
            return S_OK;
        }
    }
}
