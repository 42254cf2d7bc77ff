/*
 * A FlatBuffers table holding one StyleType field, stored as an int. Build it with CreateStyle, or
 * with StartStyle, AddType and EndStyle in that order on one builder. Read it through
 * GetRootAsStyle over a buffer whose first int is the root offset. StyleVerify checks the table's
 * bounds and its 4-byte field.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Style : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Style GetRootAsStyle(ByteBuffer _bb) { return GetRootAsStyle(_bb, new Style()); }
  public static Style GetRootAsStyle(ByteBuffer _bb, Style obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Style __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// An absent slot yields Generic. A stored int outside the enum, such as 9, is cast through as
  /// (StyleType)9 without a check.
  /// </summary>
  public StyleType Type { get { int o = __p.__offset(4); return o != 0 ? (StyleType)__p.bb.GetInt(o + __p.bb_pos) : StyleType.Generic; } }

  public static Offset<Style> CreateStyle(FlatBufferBuilder builder,
      StyleType Type = StyleType.Generic) {
    builder.StartTable(1);
    Style.AddType(builder, Type);
    return Style.EndStyle(builder);
  }

  public static void StartStyle(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// Generic is 0, so adding Generic writes nothing unless defaults are forced, yet the reader
  /// still returns Generic.
  /// </summary>
  public static void AddType(FlatBufferBuilder builder, StyleType type) { builder.AddInt(0, (int)type, 0); }
  public static Offset<Style> EndStyle(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Style>(o);
  }
}


static public class StyleVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*Type*/, 4 /*StyleType*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
