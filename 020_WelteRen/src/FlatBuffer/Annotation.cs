namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Annotation : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Annotation GetRootAsAnnotation(ByteBuffer _bb) { return GetRootAsAnnotation(_bb, new Annotation()); }
  public static Annotation GetRootAsAnnotation(ByteBuffer _bb, Annotation obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Annotation __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Highlight { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetHighlightBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetHighlightBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetHighlightArray() { return __p.__vector_as_array<byte>(4); }
  public bool IsAnnotated { get { int o = __p.__offset(6); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<Annotation> CreateAnnotation(FlatBufferBuilder builder,
      StringOffset HighlightOffset = default(StringOffset),
      bool IsAnnotated = false) {
    builder.StartTable(2);
    Annotation.AddHighlight(builder, HighlightOffset);
    Annotation.AddIsAnnotated(builder, IsAnnotated);
    return Annotation.EndAnnotation(builder);
  }

  public static void StartAnnotation(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddHighlight(FlatBufferBuilder builder, StringOffset highlightOffset) { builder.AddOffset(0, highlightOffset.Value, 0); }
  public static void AddIsAnnotated(FlatBufferBuilder builder, bool isAnnotated) { builder.AddBool(1, isAnnotated, false); }
  public static Offset<Annotation> EndAnnotation(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Annotation>(o);
  }
}


static public class AnnotationVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Highlight*/, false)
      && verifier.VerifyField(tablePos, 6 /*IsAnnotated*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
