/*
 * A FlatBuffers table with one int field, ItemCount, plus its verifier. Readers call GetRootAsList
 * to get a view over a buffer. Writers call either CreateList, or StartList, AddItemCount and
 * EndList in that order on one builder. ListVerify checks the table's start, its 4-byte field and
 * its end against the buffer's bounds before anything is read.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct List : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static List GetRootAsList(ByteBuffer _bb) { return GetRootAsList(_bb, new List()); }
  /// <summary>
  /// The int at the buffer's Position is the root table's offset relative to that Position.
  /// </summary>
  public static List GetRootAsList(ByteBuffer _bb, List obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public List __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slot 4 is field id 0. An offset of 0 means the field was never written, so the default 0 comes
  /// back.
  /// </summary>
  public int ItemCount { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<List> CreateList(FlatBufferBuilder builder,
      int ItemCount = 0) {
    builder.StartTable(1);
    List.AddItemCount(builder, ItemCount);
    return List.EndList(builder);
  }

  public static void StartList(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// AddInt writes nothing when the value equals the default 0 unless the builder forces defaults.
  /// A count of 0 is then read back from the missing slot.
  /// </summary>
  public static void AddItemCount(FlatBufferBuilder builder, int itemCount) { builder.AddInt(0, itemCount, 0); }
  public static Offset<List> EndList(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<List>(o);
  }
}


static public class ListVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*ItemCount*/, 4 /*int*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
