/*
 * Detects faces with features in streamed image data, given a confidence threshold defaulting to
 * 0.75.
 */
using System.Collections.Generic;
using System.IO;

namespace FaceInView.Interfaces;

public interface IFaceDetector
{
    IList<FaceWithFeatures> FindFaces(MemoryStream memoryStream, float confThreshold = .75f);
}
