using System;
using System.Threading;

namespace ImageRecognition
{
    /// <summary>
    /// A one-shot timer: Start calls the callback once with the state (timedOut true) after the given time, on the
    /// given TimeProvider (the system's when none). Start again replaces the pending call; Stop and Dispose drop it.
    /// </summary>
    public sealed class SignalTimer : IDisposable
    {
        private readonly TimeProvider m_timeProvider;
        private readonly object m_lock = new object();
        private ITimer m_timer;

        public SignalTimer() : this(null)
        {
        }

        public SignalTimer(TimeProvider? timeProvider)
        {
            m_timeProvider = timeProvider ?? TimeProvider.System;
        }

        public void Start(int milliseconds, object state, WaitOrTimerCallback callback)
        {
            lock (m_lock)
            {
                m_timer?.Dispose();
                m_timer = m_timeProvider.CreateTimer(s => callback(s, true), state, TimeSpan.FromMilliseconds(milliseconds), Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                m_timer?.Dispose();
                m_timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
