namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct TextProperties : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static TextProperties GetRootAsTextProperties(ByteBuffer _bb) { return GetRootAsTextProperties(_bb, new TextProperties()); }
  public static TextProperties GetRootAsTextProperties(ByteBuffer _bb, TextProperties obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public TextProperties __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string FontName { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetFontNameBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetFontNameBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetFontNameArray() { return __p.__vector_as_array<byte>(4); }
  public int FontSize { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public FontWeightStyle FontWeight { get { int o = __p.__offset(8); return o != 0 ? (FontWeightStyle)__p.bb.GetInt(o + __p.bb_pos) : FontWeightStyle.Any; } }
  public LineStyle Underline { get { int o = __p.__offset(10); return o != 0 ? (LineStyle)__p.bb.GetInt(o + __p.bb_pos) : LineStyle.None; } }
  public bool IsItalic { get { int o = __p.__offset(12); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool IsSuperscript { get { int o = __p.__offset(14); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool IsSubscript { get { int o = __p.__offset(16); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public LineStyle StrikeThrough { get { int o = __p.__offset(18); return o != 0 ? (LineStyle)__p.bb.GetInt(o + __p.bb_pos) : LineStyle.None; } }
  public int Culture { get { int o = __p.__offset(20); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<TextProperties> CreateTextProperties(FlatBufferBuilder builder,
      StringOffset FontNameOffset = default(StringOffset),
      int FontSize = 0,
      FontWeightStyle FontWeight = FontWeightStyle.Any,
      LineStyle Underline = LineStyle.None,
      bool IsItalic = false,
      bool IsSuperscript = false,
      bool IsSubscript = false,
      LineStyle StrikeThrough = LineStyle.None,
      int Culture = 0) {
    builder.StartTable(9);
    TextProperties.AddCulture(builder, Culture);
    TextProperties.AddStrikeThrough(builder, StrikeThrough);
    TextProperties.AddUnderline(builder, Underline);
    TextProperties.AddFontWeight(builder, FontWeight);
    TextProperties.AddFontSize(builder, FontSize);
    TextProperties.AddFontName(builder, FontNameOffset);
    TextProperties.AddIsSubscript(builder, IsSubscript);
    TextProperties.AddIsSuperscript(builder, IsSuperscript);
    TextProperties.AddIsItalic(builder, IsItalic);
    return TextProperties.EndTextProperties(builder);
  }

  public static void StartTextProperties(FlatBufferBuilder builder) { builder.StartTable(9); }
  public static void AddFontName(FlatBufferBuilder builder, StringOffset fontNameOffset) { builder.AddOffset(0, fontNameOffset.Value, 0); }
  public static void AddFontSize(FlatBufferBuilder builder, int fontSize) { builder.AddInt(1, fontSize, 0); }
  public static void AddFontWeight(FlatBufferBuilder builder, FontWeightStyle fontWeight) { builder.AddInt(2, (int)fontWeight, 0); }
  public static void AddUnderline(FlatBufferBuilder builder, LineStyle underline) { builder.AddInt(3, (int)underline, 0); }
  public static void AddIsItalic(FlatBufferBuilder builder, bool isItalic) { builder.AddBool(4, isItalic, false); }
  public static void AddIsSuperscript(FlatBufferBuilder builder, bool isSuperscript) { builder.AddBool(5, isSuperscript, false); }
  public static void AddIsSubscript(FlatBufferBuilder builder, bool isSubscript) { builder.AddBool(6, isSubscript, false); }
  public static void AddStrikeThrough(FlatBufferBuilder builder, LineStyle strikeThrough) { builder.AddInt(7, (int)strikeThrough, 0); }
  public static void AddCulture(FlatBufferBuilder builder, int culture) { builder.AddInt(8, culture, 0); }
  public static Offset<TextProperties> EndTextProperties(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<TextProperties>(o);
  }
}


static public class TextPropertiesVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*FontName*/, false)
      && verifier.VerifyField(tablePos, 6 /*FontSize*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 8 /*FontWeight*/, 4 /*FontWeightStyle*/, 4, false)
      && verifier.VerifyField(tablePos, 10 /*Underline*/, 4 /*LineStyle*/, 4, false)
      && verifier.VerifyField(tablePos, 12 /*IsItalic*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 14 /*IsSuperscript*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 16 /*IsSubscript*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 18 /*StrikeThrough*/, 4 /*LineStyle*/, 4, false)
      && verifier.VerifyField(tablePos, 20 /*Culture*/, 4 /*int*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
