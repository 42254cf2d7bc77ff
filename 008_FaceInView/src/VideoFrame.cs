/*
 * Presents an OpenCV Mat as an IVideoFrame. Each image accessor encodes the Mat to PNG again, so
 * rectangles and points drawn on it appear in every later read. Disposing the frame disposes the
 * Mat.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using FaceInView.Interfaces;
using OpenCvSharp;

namespace FaceInView;

/// <summary>A camera frame (an OpenCV Mat) as FaceInView's IVideoFrame; the image data is encoded only when asked for.</summary>
internal sealed class VideoFrame(Mat mat) : IVideoFrame
{
    public bool IsEmpty() => mat.Empty();

    public System.Drawing.Size GetSize() => new(mat.Width, mat.Height);

    /// <summary>
    /// Each call encodes the current pixels again and returns a new stream.
    /// </summary>
    public MemoryStream GetMemoryStream() => new(mat.ImEncode(".png"));

    public Bitmap GetBitmap() => new(GetMemoryStream());

    public BitmapSource GetBitmapSource() => BitmapFrame.Create(GetMemoryStream(), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

    public void DrawRectangle(Rectangle rect) =>
        Cv2.Rectangle(mat, new Rect(rect.X, rect.Y, rect.Width, rect.Height), Scalar.LimeGreen, 2);

    public void DrawPoint(ScalablePoint scalablePoint)
    {
        System.Drawing.Point percent = scalablePoint.PointPercent();
        // Percentages become pixels with integer division. For example, 50% of a width of 640
        // gives 320. Thickness -1 fills the circle.
        Cv2.Circle(mat, percent.X * mat.Width / 100, percent.Y * mat.Height / 100, 3, Scalar.Red, -1);
    }

    public void Dispose() => mat.Dispose();
}
