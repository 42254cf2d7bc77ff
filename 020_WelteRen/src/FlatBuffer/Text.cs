namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Text : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Text GetRootAsText(ByteBuffer _bb) { return GetRootAsText(_bb, new Text()); }
  public static Text GetRootAsText(ByteBuffer _bb, Text obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Text __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Str { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetStrBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetStrBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetStrArray() { return __p.__vector_as_array<byte>(4); }
  public TextProperties? Properties { get { int o = __p.__offset(6); return o != 0 ? (TextProperties?)(new TextProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }

  public static Offset<Text> CreateText(FlatBufferBuilder builder,
      StringOffset StrOffset = default(StringOffset),
      Offset<TextProperties> PropertiesOffset = default(Offset<TextProperties>)) {
    builder.StartTable(2);
    Text.AddProperties(builder, PropertiesOffset);
    Text.AddStr(builder, StrOffset);
    return Text.EndText(builder);
  }

  public static void StartText(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddStr(FlatBufferBuilder builder, StringOffset strOffset) { builder.AddOffset(0, strOffset.Value, 0); }
  public static void AddProperties(FlatBufferBuilder builder, Offset<TextProperties> propertiesOffset) { builder.AddOffset(1, propertiesOffset.Value, 0); }
  public static Offset<Text> EndText(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Text>(o);
  }
}


static public class TextVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Str*/, false)
      && verifier.VerifyTable(tablePos, 6 /*Properties*/, TextPropertiesVerify.Verify, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
