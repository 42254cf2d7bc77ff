namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Image : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Image GetRootAsImage(ByteBuffer _bb) { return GetRootAsImage(_bb, new Image()); }
  public static Image GetRootAsImage(ByteBuffer _bb, Image obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Image __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public string Src { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetSrcBytes() { return __p.__vector_as_span<byte>(6, 1); }
#else
  public ArraySegment<byte>? GetSrcBytes() { return __p.__vector_as_arraysegment(6); }
#endif
  public byte[] GetSrcArray() { return __p.__vector_as_array<byte>(6); }

  public static Offset<Image> CreateImage(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      StringOffset SrcOffset = default(StringOffset)) {
    builder.StartTable(2);
    Image.AddSrc(builder, SrcOffset);
    Image.AddLabel(builder, LabelOffset);
    return Image.EndImage(builder);
  }

  public static void StartImage(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddSrc(FlatBufferBuilder builder, StringOffset srcOffset) { builder.AddOffset(1, srcOffset.Value, 0); }
  public static Offset<Image> EndImage(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Image>(o);
  }
}


static public class ImageVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyString(tablePos, 6 /*Src*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
