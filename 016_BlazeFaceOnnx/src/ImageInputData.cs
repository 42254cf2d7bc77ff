/*
 * Carries one image plus three single-element inputs: confidence threshold, maximum detection
 * count and IoU threshold, named to match the model's inputs.
 */
using System.Drawing;
using Microsoft.ML;
using Microsoft.ML.Data;
using Microsoft.ML.Transforms.Image;

namespace BlazeFaceOnnx;

public class ImageInputData {
  /// <summary>
  /// Both dimensions come from ImageSettings, so 128 by 128.
  /// </summary>
  [ImageType(ImageSettings.imageHeight, ImageSettings.imageWidth)]
  public MLImage Image { get; set; }

  [ColumnName("conf_threshold"), VectorType(1)]
  public float[] Threshold { get; set; }

  [ColumnName("max_detections"), VectorType(1)]
  public long[] MaxDetections { get; set; }
  
  [ColumnName("iou_threshold"), VectorType(1)]
  public float[] IouThreshold { get; set; }
}
