namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Grid : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Grid GetRootAsGrid(ByteBuffer _bb) { return GetRootAsGrid(_bb, new Grid()); }
  public static Grid GetRootAsGrid(ByteBuffer _bb, Grid obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Grid __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public int RowCount { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int ColumnCount { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<Grid> CreateGrid(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      int RowCount = 0,
      int ColumnCount = 0) {
    builder.StartTable(3);
    Grid.AddColumnCount(builder, ColumnCount);
    Grid.AddRowCount(builder, RowCount);
    Grid.AddLabel(builder, LabelOffset);
    return Grid.EndGrid(builder);
  }

  public static void StartGrid(FlatBufferBuilder builder) { builder.StartTable(3); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddRowCount(FlatBufferBuilder builder, int rowCount) { builder.AddInt(1, rowCount, 0); }
  public static void AddColumnCount(FlatBufferBuilder builder, int columnCount) { builder.AddInt(2, columnCount, 0); }
  public static Offset<Grid> EndGrid(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Grid>(o);
  }
}


static public class GridVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyField(tablePos, 6 /*RowCount*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 8 /*ColumnCount*/, 4 /*int*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
