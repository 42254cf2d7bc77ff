/*
 * Contract for a model's file path and its input and output tensor names.
 */
namespace BlazeFaceOnnx;

public interface IOnnxModel {
  string ModelPath { get; }

  string[] ModelInput { get; }
  string[] ModelOutput { get; }

  public class InputData;
}
