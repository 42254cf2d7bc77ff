namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct TreeItem : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static TreeItem GetRootAsTreeItem(ByteBuffer _bb) { return GetRootAsTreeItem(_bb, new TreeItem()); }
  public static TreeItem GetRootAsTreeItem(ByteBuffer _bb, TreeItem obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public TreeItem __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(6); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public SetProperties? Set { get { int o = __p.__offset(8); return o != 0 ? (SetProperties?)(new SetProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public ExpandCollapseState ExpandCollapse { get { int o = __p.__offset(10); return o != 0 ? (ExpandCollapseState)__p.bb.GetInt(o + __p.bb_pos) : ExpandCollapseState.None; } }
  public bool IsSelected { get { int o = __p.__offset(12); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<TreeItem> CreateTreeItem(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      Offset<SetProperties> SetOffset = default(Offset<SetProperties>),
      ExpandCollapseState ExpandCollapse = ExpandCollapseState.None,
      bool IsSelected = false) {
    builder.StartTable(5);
    TreeItem.AddExpandCollapse(builder, ExpandCollapse);
    TreeItem.AddSet(builder, SetOffset);
    TreeItem.AddControlProperties(builder, ControlPropertiesOffset);
    TreeItem.AddLabel(builder, LabelOffset);
    TreeItem.AddIsSelected(builder, IsSelected);
    return TreeItem.EndTreeItem(builder);
  }

  public static void StartTreeItem(FlatBufferBuilder builder) { builder.StartTable(5); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(1, controlPropertiesOffset.Value, 0); }
  public static void AddSet(FlatBufferBuilder builder, Offset<SetProperties> setOffset) { builder.AddOffset(2, setOffset.Value, 0); }
  public static void AddExpandCollapse(FlatBufferBuilder builder, ExpandCollapseState expandCollapse) { builder.AddInt(3, (int)expandCollapse, 0); }
  public static void AddIsSelected(FlatBufferBuilder builder, bool isSelected) { builder.AddBool(4, isSelected, false); }
  public static Offset<TreeItem> EndTreeItem(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<TreeItem>(o);
  }
}


static public class TreeItemVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyTable(tablePos, 6 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyTable(tablePos, 8 /*Set*/, SetPropertiesVerify.Verify, false)
      && verifier.VerifyField(tablePos, 10 /*ExpandCollapse*/, 4 /*ExpandCollapseState*/, 4, false)
      && verifier.VerifyField(tablePos, 12 /*IsSelected*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
