namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct ComboBox : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ComboBox GetRootAsComboBox(ByteBuffer _bb) { return GetRootAsComboBox(_bb, new ComboBox()); }
  public static ComboBox GetRootAsComboBox(ByteBuffer _bb, ComboBox obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ComboBox __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(4); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public string Label { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(6, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(6); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(6); }
  public string Value { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetValueBytes() { return __p.__vector_as_span<byte>(8, 1); }
#else
  public ArraySegment<byte>? GetValueBytes() { return __p.__vector_as_arraysegment(8); }
#endif
  public byte[] GetValueArray() { return __p.__vector_as_array<byte>(8); }
  public ExpandCollapseState ExpandCollapse { get { int o = __p.__offset(10); return o != 0 ? (ExpandCollapseState)__p.bb.GetInt(o + __p.bb_pos) : ExpandCollapseState.None; } }
  public bool IsEditable { get { int o = __p.__offset(12); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<ComboBox> CreateComboBox(FlatBufferBuilder builder,
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      StringOffset LabelOffset = default(StringOffset),
      StringOffset ValueOffset = default(StringOffset),
      ExpandCollapseState ExpandCollapse = ExpandCollapseState.None,
      bool IsEditable = false) {
    builder.StartTable(5);
    ComboBox.AddExpandCollapse(builder, ExpandCollapse);
    ComboBox.AddValue(builder, ValueOffset);
    ComboBox.AddLabel(builder, LabelOffset);
    ComboBox.AddControlProperties(builder, ControlPropertiesOffset);
    ComboBox.AddIsEditable(builder, IsEditable);
    return ComboBox.EndComboBox(builder);
  }

  public static void StartComboBox(FlatBufferBuilder builder) { builder.StartTable(5); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(0, controlPropertiesOffset.Value, 0); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(1, labelOffset.Value, 0); }
  public static void AddValue(FlatBufferBuilder builder, StringOffset valueOffset) { builder.AddOffset(2, valueOffset.Value, 0); }
  public static void AddExpandCollapse(FlatBufferBuilder builder, ExpandCollapseState expandCollapse) { builder.AddInt(3, (int)expandCollapse, 0); }
  public static void AddIsEditable(FlatBufferBuilder builder, bool isEditable) { builder.AddBool(4, isEditable, false); }
  public static Offset<ComboBox> EndComboBox(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<ComboBox>(o);
  }
}


static public class ComboBoxVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTable(tablePos, 4 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyString(tablePos, 6 /*Label*/, false)
      && verifier.VerifyString(tablePos, 8 /*Value*/, false)
      && verifier.VerifyField(tablePos, 10 /*ExpandCollapse*/, 4 /*ExpandCollapseState*/, 4, false)
      && verifier.VerifyField(tablePos, 12 /*IsEditable*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
