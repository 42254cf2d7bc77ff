/*
 * Reduces a list of detected faces to one scalable point, using frame dimensions supplied
 * separately.
 */
using FaceInView.Interfaces;
using System.Collections.Generic;
using System.Drawing;

namespace FaceInView.Interfaces;

public interface IFaceAnalyzer
{
    void SetFrameDimensions(Size dimensions);
    ScalablePoint AnalyzeFaceRectangles(IList<FaceWithFeatures> faceRectangles);
}
