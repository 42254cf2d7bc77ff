/*
 * Describes the face-detection ONNX model: its file path, input tensor names and output tensor
 * name.
 */
namespace BlazeFaceOnnx;

internal class BlazeFaceModel : IOnnxModel {
  public string ModelPath { get; private set; }

  public string[] ModelInput { get; } = ["image", "conf_threshold", "max_detections", "iou_threshold"];
  public string[] ModelOutput { get; } = ["selectedBoxes"];

  public BlazeFaceModel(string modelPath) {
    ModelPath = modelPath;
  }
}
