/*
 * Holds the model's selectedBoxes output as a flat float array, initially empty.
 */
using Microsoft.ML.Data;

namespace BlazeFaceOnnx;

public class BlazeFacePrediction : IOnnxObjectPrediction {
  [ColumnName("selectedBoxes")]
  public float[] finalSelections { get; set; } = [];
}
