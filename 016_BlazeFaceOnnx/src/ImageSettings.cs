/*
 * Fixed 128 by 128 size used for ImageInputData's image column.
 */
namespace BlazeFaceOnnx;

public struct ImageSettings {
  public const int imageHeight = 128;
  public const int imageWidth = 128;
}
