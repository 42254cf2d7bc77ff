/*
 * Camera source: open by index, read size and frames, then close.
 */
using System.Drawing;

namespace FaceInView;

internal interface IVideoCapture
{
    void Open(int cameraIndex);
    public Size GetFrameSize();

    public IVideoFrame? GetFrame();

    public void Close();
}
