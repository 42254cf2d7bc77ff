/*
 * Contract for measuring a single brightness value from a bitmap image.
 */
using System.Drawing;

namespace FaceInView;

public interface IFrameAnalyzer
{
    int GetBrightness(Bitmap bitmap);
}
