namespace FaceInView.Interfaces;

/// <summary>
/// TwoPoints describes two points: Left and Right.
/// </summary>
/// <param name="Left">Left point</param>
/// <param name="Right">Right point</param>
public sealed record TwoPoints(ScalablePoint Left, ScalablePoint Right);
