using System.Collections.Generic;
using System.Drawing;

namespace FaceInView.Interfaces;

/// <summary>
/// FaceWithFeatures contains the region (of a captured frame) which contains a face
/// and all the identified facial features (eyes, ears, mouth, nose) within that face.
/// </summary>
public sealed record FaceWithFeatures
{
    /// <param name="faceBox">The face box (frame region) identified as a face</param>
    /// <param name="eyes">TwoPoints containing the locations of the eyes</param>
    /// <param name="ears">TwoPoints containing the locations of the ears</param>
    /// <param name="mouth">ScalablePoint containing the location of the mouth</param>
    /// <param name="nose">ScalablePoint containing the location of the nose</param>
    public FaceWithFeatures(Rectangle faceBox, TwoPoints eyes, TwoPoints ears, ScalablePoint mouth, ScalablePoint nose)
    {
        FaceBox = faceBox;
        Eyes = eyes;
        Ears = ears;
        Mouth = mouth;
        Nose = nose;
    }

    public Rectangle FaceBox { get; init; }

    public TwoPoints Eyes { get; init; }

    public TwoPoints Ears { get; init; }

    public ScalablePoint Mouth { get; init; }

    public ScalablePoint Nose { get; init; }

    /// <summary>
    /// GetAllMarks returns a collection (in the order <c>{eyes},{ears},{mouth},{nose}</c>)
    /// of all ScalablePoints which describe all facial features within this object.
    /// </summary>
    public IList<ScalablePoint> GetAllMarks()
    {
        return new List<ScalablePoint>{ Eyes.Left, Eyes.Right, Ears.Left, Ears.Right, Mouth, Nose };
    }
}
