using System;
using System.Threading;
using System.Timers;
using SyraRex;
using ManagedCOMUtil;
using VoiceAssistant.Shared;
using Timer = System.Timers.Timer;

namespace SpeechControl.ComServer
{
    internal sealed class COMServer : ComServerBase, IDisposable
    {
        private static COMServer _instance = new COMServer();
        private COMServer():
            base()
        {
            m_clientMutexCheckTimer = new Timer(ClientMutexCheckTimerGracefulExitInterval);
            m_clientMutexCheckTimer.Elapsed += OnClientMutexCheckTimerElapsed;
            m_clientMutexCheckTimer.AutoReset = true;
            m_clientMutexCheckTimer.Enabled = true;
        }

        public static COMServer Instance => _instance;

        private Timer m_clientMutexCheckTimer;
        private int ClientMutexCheckTimerGracefulExitInterval = 15000; //15 seconds to wait for a graceful exit.
        private int ClientMutexCheckTimerKillProcessInterval = 5000; //5 seconds to wait once we decide to kill the process.
        private bool _killProcessIntervalStarted = false;
        private bool _disposed = false;

        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                m_clientMutexCheckTimer?.Dispose();
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        protected override Guid GetCLSID()
        {
            Guid clsid = new Guid();
            clsid = Guid.Empty;

            try
            {
                NativeMethods.GetVoiceAssistantClsid(ref clsid);
            }
            catch (Exception ex)
            {
                Logging.FSLogFatal(LogSpeechControl.General, ex);
            }

            return clsid;
        }

        protected override IClassFactory GetClassFactory()
        {
            return new SpeechControlClassFactory();
        }

        protected override string GetServerMutexName()
        {
            return SpeechControlConstants.SpeechControlConstants.ServerMutexName;
        }

        protected override string GetServerStartedEventName()
        {
            return SpeechControlConstants.SpeechControlConstants.ServerStartedEventName;
        }

        private void OnClientMutexCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //To avoid race conditions, if we've started the interval to kill the process we should just allow that to happen. Otherwise there could be a race condition where if we start a new client after the timer has already run out,
            //cs can not connect and there is no client. 
            if (_killProcessIntervalStarted)
            {
                m_clientMutexCheckTimer.Stop();
                m_clientMutexCheckTimer.Dispose();

                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

            bool mutexCreated;

            //If this mutex was created, it means that there are no clients left, since the client creates it but does not release it. We can then start the delayed
            //kill process process, as soon as a client attaches the timer will be stopped.
            Mutex mutex = new Mutex(true, SpeechControlConstants.SpeechControlConstants.ClientMutexName, out mutexCreated);

            if (mutexCreated && !_killProcessIntervalStarted)
            {
                m_clientMutexCheckTimer.Interval = ClientMutexCheckTimerKillProcessInterval;
                _killProcessIntervalStarted = true;
                Logging.FSLogInformation(LogSpeechControl.General, "No clients have been found. Exiting process now.");
                Exit();
            }
        }

    }
}
