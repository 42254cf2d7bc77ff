/*
 * ScalablePoint turns pixel coordinates into whole percentages of a frame size: 160 of 640 is 25,
 * and a zero width gives -1.
 */
using System.Drawing;
using FaceInView.Interfaces;
using Xunit;

namespace Tests
{
    public class P018FaceInViewTests
    {
        [Fact]
        public void PointsArePercentagesOfTheFrameAndMinusOneForAnEmptyDimension()
        {
            Assert.Equal(new Point(25, 75), new ScalablePoint(160, 360, new Size(640, 480)).PointPercent());
            Assert.Equal(new Point(-1, 50), new ScalablePoint(10, 240, new Size(0, 480)).PointPercent());
        }
    }
}
