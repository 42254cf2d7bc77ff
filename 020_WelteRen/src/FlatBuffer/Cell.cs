namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Cell : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Cell GetRootAsCell(ByteBuffer _bb) { return GetRootAsCell(_bb, new Cell()); }
  public static Cell GetRootAsCell(ByteBuffer _bb, Cell obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Cell __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public int Row { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int RowSpan { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int Column { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int ColumnSpan { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public string RowHeaders { get { int o = __p.__offset(12); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetRowHeadersBytes() { return __p.__vector_as_span<byte>(12, 1); }
#else
  public ArraySegment<byte>? GetRowHeadersBytes() { return __p.__vector_as_arraysegment(12); }
#endif
  public byte[] GetRowHeadersArray() { return __p.__vector_as_array<byte>(12); }
  public string ColumnHeaders { get { int o = __p.__offset(14); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetColumnHeadersBytes() { return __p.__vector_as_span<byte>(14, 1); }
#else
  public ArraySegment<byte>? GetColumnHeadersBytes() { return __p.__vector_as_arraysegment(14); }
#endif
  public byte[] GetColumnHeadersArray() { return __p.__vector_as_array<byte>(14); }

  public static Offset<Cell> CreateCell(FlatBufferBuilder builder,
      int Row = 0,
      int RowSpan = 0,
      int Column = 0,
      int ColumnSpan = 0,
      StringOffset RowHeadersOffset = default(StringOffset),
      StringOffset ColumnHeadersOffset = default(StringOffset)) {
    builder.StartTable(6);
    Cell.AddColumnHeaders(builder, ColumnHeadersOffset);
    Cell.AddRowHeaders(builder, RowHeadersOffset);
    Cell.AddColumnSpan(builder, ColumnSpan);
    Cell.AddColumn(builder, Column);
    Cell.AddRowSpan(builder, RowSpan);
    Cell.AddRow(builder, Row);
    return Cell.EndCell(builder);
  }

  public static void StartCell(FlatBufferBuilder builder) { builder.StartTable(6); }
  public static void AddRow(FlatBufferBuilder builder, int row) { builder.AddInt(0, row, 0); }
  public static void AddRowSpan(FlatBufferBuilder builder, int rowSpan) { builder.AddInt(1, rowSpan, 0); }
  public static void AddColumn(FlatBufferBuilder builder, int column) { builder.AddInt(2, column, 0); }
  public static void AddColumnSpan(FlatBufferBuilder builder, int columnSpan) { builder.AddInt(3, columnSpan, 0); }
  public static void AddRowHeaders(FlatBufferBuilder builder, StringOffset rowHeadersOffset) { builder.AddOffset(4, rowHeadersOffset.Value, 0); }
  public static void AddColumnHeaders(FlatBufferBuilder builder, StringOffset columnHeadersOffset) { builder.AddOffset(5, columnHeadersOffset.Value, 0); }
  public static Offset<Cell> EndCell(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Cell>(o);
  }
}


static public class CellVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyField(tablePos, 4 /*Row*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 6 /*RowSpan*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 8 /*Column*/, 4 /*int*/, 4, false)
      && verifier.VerifyField(tablePos, 10 /*ColumnSpan*/, 4 /*int*/, 4, false)
      && verifier.VerifyString(tablePos, 12 /*RowHeaders*/, false)
      && verifier.VerifyString(tablePos, 14 /*ColumnHeaders*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
