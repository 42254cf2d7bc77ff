/*
 * Contract for a prediction exposing selected detections as a flat float array.
 */
namespace BlazeFaceOnnx;

public interface IOnnxObjectPrediction {
  float[] finalSelections { get; set; }
}
