using FaceInView.Interfaces;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace FaceInView;

/// <summary>
/// IVideoFrame is an interface for a video frame where the function to get image dimensions (GetSize)
/// is differentiated from the function to get the image data (GetBitmap, GetBitmapSource, GetMemoryStream).
/// This allows the caller to NOT have to load or create the image data unnecessarily.
/// </summary>
public interface IVideoFrame : IDisposable
{
    bool IsEmpty();
    Size GetSize();
    MemoryStream GetMemoryStream();
    Bitmap GetBitmap();
    BitmapSource GetBitmapSource();
    void DrawRectangle(Rectangle rect);

    /// <summary>
    /// DrawPoint automatically converts the coordinates to be visually represented correctly in the image.
    /// This means if the points are scaled and adjusted because of their position within a range, they don't
    /// have to be unscaled and re-adjusted to be drawn on this image.
    /// </summary>
    /// <param name="scalablePoint">ScalablePoint containing the point to draw inside the video frame (image)</param>
    void DrawPoint(ScalablePoint scalablePoint);
}
