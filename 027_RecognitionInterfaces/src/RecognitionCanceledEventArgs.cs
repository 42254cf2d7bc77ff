/*
 * Event data carrying the CancellationErrors value that explains a cancellation, set once by the
 * constructor.
 */
using System;

namespace Recognition.Interfaces
{
    public class RecognitionCanceledEventArgs : EventArgs
    {
        public RecognitionCanceledEventArgs(CancellationErrors error)
        {
            Error = error;
        }

        public CancellationErrors Error { get; private set; }
    }
}
