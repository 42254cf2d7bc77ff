using System.Drawing;

namespace FaceInView.Interfaces;

/// <summary>
/// ScalablePoint represents a point within a collection of points (size). The
/// corresponding point can be given a percentage. For example, this point may be
/// in the 25th position out of 50 (50%, or the middle).
/// </summary>
/// <param name="point">The point within the larger size</param>
/// <param name="size">The size of the container</param>
public class ScalablePoint(Point point, Size size)
{
    /// <summary>
    /// The parameterless constructor leaves both dimensions zero, so PointPercent on such an
    /// instance always returns (-1, -1).
    /// </summary>
    private readonly Point _point = point;
    private readonly Size _size = size;

    /// <summary>
    /// Create a ScalablePoint for a point (size) within a larger size.
    /// </summary>
    public ScalablePoint() : this(new Point(), new Size())
    {

    }

    /// <summary>
    /// Create ScalablePoint using ints for the location and the point.
    /// </summary>
    /// <param name="x">X position</param>
    /// <param name="y">Y position</param>
    /// <param name="size">Size of the collection containing it</param>
    public ScalablePoint(int x, int y, Size size) : this(new Point(x,y), size)
    {
    }

    /// <summary>
    /// Point containing the x and y position within the collection container.
    /// </summary>
    public Point Point()
    {
        return _point;
    }

    /// <summary>
    /// Returns the position as percentages of the container size (-1 where a dimension is zero).
    /// </summary>
    /// <returns>Point of the percentage positions</returns>
    public Point PointPercent()
    {
        // A zero dimension skips CalcPercent and yields -1 instead, so callers must treat -1 as
        // "no percentage" rather than a position.
        var xPercent = _size.Width == 0 ? -1 : global::Interfaces.MiniMath.CalcPercent(_point.X, _size.Width);
        var yPercent = _size.Height == 0 ? -1 : global::Interfaces.MiniMath.CalcPercent(_point.Y, _size.Height);

        // X and Y here hold percentages, not coordinates within the container.
        return new Point(xPercent, yPercent);
    }
}
