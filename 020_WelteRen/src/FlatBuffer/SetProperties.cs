/*
 * A FlatBuffers table with three int fields, Position, Size and Level, each defaulting to 0.
 * Writers call CreateSetProperties, or StartSetProperties, any of the Add methods, then
 * EndSetProperties on one builder. Readers wrap the buffer's root with GetRootAsSetProperties, and
 * each property returns 0 when its slot is absent. SetPropertiesVerify checks the table and each
 * 4-byte field against the buffer's bounds.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct SetProperties : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static SetProperties GetRootAsSetProperties(ByteBuffer _bb) { return GetRootAsSetProperties(_bb, new SetProperties()); }
  public static SetProperties GetRootAsSetProperties(ByteBuffer _bb, SetProperties obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public SetProperties __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vtable slots 4, 6 and 8 are field ids 0, 1 and 2 (slot = 4 + 2 × id), which match AddPosition,
  /// AddSize and AddLevel.
  /// </summary>
  public int Position { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int Size { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int Level { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<SetProperties> CreateSetProperties(FlatBufferBuilder builder,
      int Position = 0,
      int Size = 0,
      int Level = 0) {
    builder.StartTable(3);
    // Fields are added in reverse id order. The vtable records each field's offset, so the order
    // changes only the byte layout, not what the accessors read.
    SetProperties.AddLevel(builder, Level);
    SetProperties.AddSize(builder, Size);
    SetProperties.AddPosition(builder, Position);
    return SetProperties.EndSetProperties(builder);
  }

  public static void StartSetProperties(FlatBufferBuilder builder) { builder.StartTable(3); }
  /// <summary>
  /// A value equal to the default 0 is skipped unless defaults are forced. For example, Position 0
  /// is not stored and reads back as 0 from the empty slot.
  /// </summary>
  public static void AddPosition(FlatBufferBuilder builder, int position) { builder.AddInt(0, position, 0); }
  public static void AddSize(FlatBufferBuilder builder, int size) { builder.AddInt(1, size, 0); }
  public static void AddLevel(FlatBufferBuilder builder, int level) { builder.AddInt(2, level, 0); }
  public static Offset<SetProperties> EndSetProperties(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<SetProperties>(o);
  }
}


static public class SetPropertiesVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*Position*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 6 /*Size*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 8 /*Level*/, 4 /*int*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
