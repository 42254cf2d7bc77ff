using System.Diagnostics;
using System.Drawing;
using FaceInView.Interfaces;
using SyraRex;
using Microsoft.ML;
using Microsoft.ML.Data;
using static SyraRex.Logging;

namespace BlazeFaceOnnx;

public class BlazeFaceDetector : IFaceDetector {
  /// <summary>
  /// PredictionEngine is not thread-safe, so concurrent FindFaces calls on one instance need
  /// outside serialization.
  /// </summary>
  private PredictionEngine<ImageInputData, BlazeFacePrediction> BlazeFacePredictionEngine;

  /// <summary>
  /// Resolved against the application base directory, so this file has to be deployed next to the
  /// binaries.
  /// </summary>
  private const string _onnxModelFileName = "T_mpipe_bface_boxes_ops16.onnx";

  public BlazeFaceDetector() {
    try {
      var configurator = new OnnxModelConfigurator(new BlazeFaceModel(GetOnnxModelPath()));
      BlazeFacePredictionEngine = configurator.GetMlNetPredictionEngine<BlazeFacePrediction>();
    }
    catch (Exception e) {
      Console.WriteLine(e);
      FSLogError(Logger.Base, $"Exception: {e}");
      // Logged and then rethrown, so a missing or unloadable model still makes construction fail.
      throw;
    }
  }


  /// <summary>
  ///   Determines the path of the ONNX model based on the location of the main program module.
  /// </summary>
  /// <returns>A string that represents the full path of the ONNX model file. If the main module of the program is null, it returns just the ONNX model name.</returns>
  private static string GetOnnxModelPath() {
    string? curPath = Path.Combine(AppContext.BaseDirectory, _onnxModelFileName);

    if (curPath == null) return _onnxModelFileName;

    string? directory = Path.GetDirectoryName(curPath);

    if (directory == null) return _onnxModelFileName;

    return Path.Combine(directory, _onnxModelFileName);
  }

  /// <summary>
  ///   Extracts bounding boxes from raw output using multi-point structure.
  /// </summary>
  private IList<FaceWithFeatures> ExtractBoxes(float[] rawOutput, int width, int height) {
    List<FaceWithFeatures> boxes = new();

    // Each detection takes 16 floats: yMin, xMin, yMax, xMax, then six x,y keypoints, all
    // normalized. A length that is not a multiple of 16 throws IndexOutOfRangeException; an empty
    // array gives an empty list.
    for (int i = 0; i < rawOutput.Length; i += 16) {
      // Scaled by the original image size, not the model input size; for example, 0.25 * 640 =
      // 160.
      int xMin = (int)(rawOutput[i + 1] * width);
      int yMin = (int)(rawOutput[i] * height);
      int xMax = (int)(rawOutput[i + 3] * width);
      int yMax = (int)(rawOutput[i + 2] * height);

      List<Point> points = [];
      for (int pointIdx = 4; pointIdx < 16; pointIdx += 2) {
        var point = new Point((int)(rawOutput[i + pointIdx  ] * width),
                              (int)(rawOutput[i + pointIdx + 1] * height));
        points.Add(point);
      }

      var relativeTo = new Size(width, height);
      var face       = new Rectangle(xMin, yMin, xMax - xMin, yMax - yMin);

      // Keypoint order is two eyes, nose, mouth, then two ears.
      var eyes     = new TwoPoints(new ScalablePoint(points[0], relativeTo),
                                   new ScalablePoint(points[1], relativeTo));

      var nose     = new ScalablePoint(points[2], relativeTo);
      var mouth    = new ScalablePoint(points[3], relativeTo);
      var earsLine = new TwoPoints(new ScalablePoint(points[4], relativeTo),
                                   new ScalablePoint(points[5], relativeTo));

      var faceWithFeatures = new FaceWithFeatures(face, eyes, earsLine,
                                                  mouth, nose);

      boxes.Add(faceWithFeatures);
    }

    return boxes;
  }

  /// <summary>
  ///   Find faces in the image from the MemoryStream.
  /// </summary>
  public IList<FaceWithFeatures> FindFaces(MemoryStream memoryStream, float [] confThreshold, long []maxDetections, float []iouThreshold) {
    // Disposed when FindFaces returns; its width and height are read before that.
    using var image = MLImage.CreateFromStream(memoryStream);
    var sampleData = new ImageInputData {
      Image          = image,
      Threshold      = confThreshold,
      MaxDetections  = maxDetections,
      IouThreshold   = iouThreshold,
    };

    // Perform prediction
    float[] predictions = BlazeFacePredictionEngine.Predict(sampleData).finalSelections;

    // Extract and return bounding boxes
    return ExtractBoxes(predictions, sampleData.Image.Width, sampleData.Image.Height);
  }

  /// <summary>
  ///   Find faces in the image from the memoryStream.
  /// </summary>
  public IList<FaceWithFeatures> FindFaces(MemoryStream memoryStream, float confidenceThreshold = 0.75f) {
    // Each setting is a one-element array to match the array-typed ImageInputData fields. The
    // defaults are at most 10 detections and an IoU threshold of 0.4.
    var confThres = new[]{confidenceThreshold};
    var maxDets   =  new long[] {10};
    var iouThres  =  new[] {0.4f};

    return FindFaces(memoryStream, confThres, maxDets, iouThres);
  }
}
