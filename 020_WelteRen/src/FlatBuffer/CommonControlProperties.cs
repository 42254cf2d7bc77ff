/*
 * Reads and writes a FlatBuffers table of control flags and shortcut keys. A reader wraps a
 * ByteBuffer position and finds each field through the table's vtable, getting the default when
 * the field is absent. A writer works through a FlatBufferBuilder between StartTable and EndTable
 * and builds the shortcut-key string vector before the table starts. CommonControlPropertiesVerify
 * checks a table's layout before it is read.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct CommonControlProperties : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static CommonControlProperties GetRootAsCommonControlProperties(ByteBuffer _bb) { return GetRootAsCommonControlProperties(_bb, new CommonControlProperties()); }
  /// <summary>
  /// The int at the buffer's Position is the root table's offset from that Position; with Position
  /// 0 and a stored 12, the table starts at byte 12.
  /// </summary>
  public static CommonControlProperties GetRootAsCommonControlProperties(ByteBuffer _bb, CommonControlProperties obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public CommonControlProperties __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable offset 4 is field slot 0 (offset = 4 + 2 × slot). An absent field reads false, and any
  /// nonzero byte reads true.
  /// </summary>
  public bool IsFocused { get { int o = __p.__offset(4); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool IsDisabled { get { int o = __p.__offset(6); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  /// <summary>
  /// The vector holds 4-byte string offsets, so entry j sits at j × 4; j must be below
  /// ShortcutKeysLength.
  /// </summary>
  public string ShortcutKeys(int j) { int o = __p.__offset(8); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
  public int ShortcutKeysLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<CommonControlProperties> CreateCommonControlProperties(FlatBufferBuilder builder,
      bool IsFocused = false,
      bool IsDisabled = false,
      VectorOffset shortcutKeysOffset = default(VectorOffset)) {
    // The 4-byte offset goes in before the 1-byte bools, which keeps alignment padding small.
    builder.StartTable(3);
    CommonControlProperties.AddShortcutKeys(builder, shortcutKeysOffset);
    CommonControlProperties.AddIsDisabled(builder, IsDisabled);
    CommonControlProperties.AddIsFocused(builder, IsFocused);
    return CommonControlProperties.EndCommonControlProperties(builder);
  }

  public static void StartCommonControlProperties(FlatBufferBuilder builder) { builder.StartTable(3); }
  /// <summary>
  /// A value equal to the default false isn't written unless the builder forces defaults, so it
  /// reads back as absent, which is still false.
  /// </summary>
  public static void AddIsFocused(FlatBufferBuilder builder, bool isFocused) { builder.AddBool(0, isFocused, false); }
  public static void AddIsDisabled(FlatBufferBuilder builder, bool isDisabled) { builder.AddBool(1, isDisabled, false); }
  public static void AddShortcutKeys(FlatBufferBuilder builder, VectorOffset shortcutKeysOffset) { builder.AddOffset(2, shortcutKeysOffset.Value, 0); }
  /// <summary>
  /// The builder fills from the end of its buffer, so adding back to front leaves data[0] first.
  /// </summary>
  public static VectorOffset CreateShortcutKeysVector(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static VectorOffset CreateShortcutKeysVectorBlock(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateShortcutKeysVectorBlock(FlatBufferBuilder builder, ArraySegment<StringOffset> data) { builder.StartVector(4, data.Count, 4); builder.Add(data); return builder.EndVector(); }
  public static VectorOffset CreateShortcutKeysVectorBlock(FlatBufferBuilder builder, IntPtr dataPtr, int sizeInBytes) { builder.StartVector(1, sizeInBytes, 1); builder.Add<StringOffset>(dataPtr, sizeInBytes); return builder.EndVector(); }
  public static void StartShortcutKeysVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static Offset<CommonControlProperties> EndCommonControlProperties(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<CommonControlProperties>(o);
  }
}


static public class CommonControlPropertiesVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    // No field is required, and the vector check also checks each string the vector points to.
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*IsFocused*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 6 /*IsDisabled*/, 1 /*bool*/, 1, false)
      && verifier.VerifyVectorOfStrings(tablePos, 8 /*ShortcutKeys*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
