using System;
using OpenCvSharp;

namespace FaceInView;

internal class VideoCapture :
    IVideoCapture,
    IDisposable
{
    public void Open(int cameraIndex)
    {
        // Uses the DirectShow backend; if the index cannot be opened, the capture stays closed and
        // the check below throws.
        _capture.Open(cameraIndex, VideoCaptureAPIs.DSHOW);
        if (!_capture.IsOpened())
        {
            throw new CameraOpenException();
        }
    }

    public void Close()
    {
        _capture.Release();
    }

    public System.Drawing.Size GetFrameSize()
    {
        return new System.Drawing.Size(_capture.FrameWidth, _capture.FrameHeight);
    }

    public IVideoFrame? GetFrame()
    {
        // Grab fails when no device is open or the stream has ended, so callers get null rather
        // than an exception.
        if (!_capture.Grab())
        {
            return null;
        }

        Mat mat = _capture.RetrieveMat();
        if (mat.Empty())
        {
            // An empty Mat holds no pixels, so it is disposed here instead of being wrapped.
            mat.Dispose();
            return null;
        }

        return new VideoFrame(mat);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here, so the wrapper is disposed at most once.
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            _capture.Dispose();
        }

        _disposed = true;
    }

    private readonly OpenCvSharp.VideoCapture _capture = new OpenCvSharp.VideoCapture();

    private bool _disposed;
}
