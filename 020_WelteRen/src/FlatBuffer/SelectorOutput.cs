namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct SelectorOutput : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static SelectorOutput GetRootAsSelectorOutput(ByteBuffer _bb) { return GetRootAsSelectorOutput(_bb, new SelectorOutput()); }
  public static SelectorOutput GetRootAsSelectorOutput(ByteBuffer _bb, SelectorOutput obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public SelectorOutput __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Text { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetTextBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetTextBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetTextArray() { return __p.__vector_as_array<byte>(4); }
  public SelectorResult Result { get { int o = __p.__offset(6); return o != 0 ? (SelectorResult)__p.bb.GetInt(o + __p.bb_pos) : SelectorResult.SliceStart; } }

  public static Offset<SelectorOutput> CreateSelectorOutput(FlatBufferBuilder builder,
      StringOffset TextOffset = default(StringOffset),
      SelectorResult Result = SelectorResult.SliceStart) {
    builder.StartTable(2);
    SelectorOutput.AddResult(builder, Result);
    SelectorOutput.AddText(builder, TextOffset);
    return SelectorOutput.EndSelectorOutput(builder);
  }

  public static void StartSelectorOutput(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddText(FlatBufferBuilder builder, StringOffset textOffset) { builder.AddOffset(0, textOffset.Value, 0); }
  public static void AddResult(FlatBufferBuilder builder, SelectorResult result) { builder.AddInt(1, (int)result, 0); }
  public static Offset<SelectorOutput> EndSelectorOutput(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<SelectorOutput>(o);
  }
}


static public class SelectorOutputVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Text*/, false)
      && verifier.VerifyField(tablePos, 6 /*Result*/, 4 /*SelectorResult*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
