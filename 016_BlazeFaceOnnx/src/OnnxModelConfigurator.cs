/*
 * Builds an ML.NET pipeline that turns the "Image" column into the model's first input, runs the
 * ONNX model and yields its output columns. The pipeline is fitted once, in the constructor, and
 * every prediction engine handed out afterwards reuses that fitted model.
 */
using Microsoft.ML;

namespace BlazeFaceOnnx;

/// <summary>
///   From the Microsoft samples here:
///   https://github.com/dotnet/machinelearning-samples/tree/main/samples/csharp/getting-started/DeployingYOLOV4ONNXModel
/// </summary>
public class OnnxModelConfigurator {
  private readonly MLContext _mlContext;
  private readonly ITransformer _mlModel;

  public OnnxModelConfigurator(IOnnxModel onnxModel) {
    // Must be assigned before SetupMlNetModel runs, because that method builds the pipeline
    // through this context.
    _mlContext = new MLContext();
    _mlModel = SetupMlNetModel(onnxModel);
  }

  private ITransformer SetupMlNetModel(IOnnxModel onnxModel) {
    // The empty list supplies only the ImageInputData schema, which is all Fit needs here.
    IDataView data = _mlContext.Data.LoadFromEnumerable(new List<ImageInputData>());

    // Pixels become (value - 127.5) * 2/255, so 0 maps to -1 and 255 maps to 1.
    var pipeline = _mlContext.Transforms.ResizeImages(
                                                       onnxModel.ModelInput[0], ImageSettings.imageWidth,
                                                       ImageSettings.imageHeight, "Image", Microsoft.ML.Transforms.Image.ImageResizingEstimator.ResizingKind.Fill,
                                                       Microsoft.ML.Transforms.Image.ImageResizingEstimator.Anchor.Center
                                                      )
                              .Append(_mlContext.Transforms.ExtractPixels(onnxModel.ModelInput[0], colorsToExtract: Microsoft.ML.Transforms.Image.ImagePixelExtractingEstimator.ColorBits.Rgb, offsetImage: 127.5f, scaleImage:(2f/255f)))
                              .Append(_mlContext.Transforms.ApplyOnnxModel(onnxModel.ModelOutput, onnxModel.ModelInput,
                                                                            onnxModel.ModelPath));

    ITransformer model = pipeline.Fit(data);
    return model;
  }

  /// <summary>
  /// Each call creates a new engine over the same fitted model.
  /// </summary>
  public PredictionEngine<ImageInputData, T> GetMlNetPredictionEngine<T>() where T : class, IOnnxObjectPrediction, new() =>
    _mlContext.Model.CreatePredictionEngine<ImageInputData, T>(_mlModel);
}
