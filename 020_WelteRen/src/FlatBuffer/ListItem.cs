namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct ListItem : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ListItem GetRootAsListItem(ByteBuffer _bb) { return GetRootAsListItem(_bb, new ListItem()); }
  public static ListItem GetRootAsListItem(ByteBuffer _bb, ListItem obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ListItem __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public SetProperties? Set { get { int o = __p.__offset(6); return o != 0 ? (SetProperties?)(new SetProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }

  public static Offset<ListItem> CreateListItem(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      Offset<SetProperties> SetOffset = default(Offset<SetProperties>)) {
    builder.StartTable(2);
    ListItem.AddSet(builder, SetOffset);
    ListItem.AddLabel(builder, LabelOffset);
    return ListItem.EndListItem(builder);
  }

  public static void StartListItem(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddSet(FlatBufferBuilder builder, Offset<SetProperties> setOffset) { builder.AddOffset(1, setOffset.Value, 0); }
  public static Offset<ListItem> EndListItem(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<ListItem>(o);
  }
}


static public class ListItemVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyTable(tablePos, 6 /*Set*/, SetPropertiesVerify.Verify, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
