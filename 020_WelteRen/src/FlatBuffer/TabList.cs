/*
 * A FlatBuffers table that carries no fields. StartTabList and EndTabList open and close it on a
 * builder, returning an offset that another table can reference. GetRootAsTabList wraps a buffer's
 * root offset, and TabListVerify only checks that the table's start and end lie inside the buffer.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct TabList : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static TabList GetRootAsTabList(ByteBuffer _bb) { return GetRootAsTabList(_bb, new TabList()); }
  /// <summary>
  /// The root table sits at the buffer's Position plus the int stored there.
  /// </summary>
  public static TabList GetRootAsTabList(ByteBuffer _bb, TabList obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public TabList __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static void StartTabList(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static Offset<TabList> EndTabList(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<TabList>(o);
  }
}


static public class TabListVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
