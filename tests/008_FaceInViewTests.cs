/*
 * Expects VideoCapture.Open on camera index 0 to throw CameraOpenException, as on a machine
 * without a camera.
 */
using FaceInView;
using Xunit;

namespace Tests
{
    public class P008FaceInViewTests
    {
        [Fact]
        public void OpeningAMissingCameraGivesCameraOpenException()
        {
            using var capture = new VideoCapture();

            Assert.Throws<CameraOpenException>(() => capture.Open(0));
        }
    }
}
