namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Checkbox : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Checkbox GetRootAsCheckbox(ByteBuffer _bb) { return GetRootAsCheckbox(_bb, new Checkbox()); }
  public static Checkbox GetRootAsCheckbox(ByteBuffer _bb, Checkbox obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Checkbox __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(4); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public CheckboxType Type { get { int o = __p.__offset(6); return o != 0 ? (CheckboxType)__p.bb.GetInt(o + __p.bb_pos) : CheckboxType.Normal; } }
  public CheckboxState State { get { int o = __p.__offset(8); return o != 0 ? (CheckboxState)__p.bb.GetInt(o + __p.bb_pos) : CheckboxState.NotChecked; } }
  public string Label { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(10, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(10); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(10); }

  public static Offset<Checkbox> CreateCheckbox(FlatBufferBuilder builder,
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      CheckboxType Type = CheckboxType.Normal,
      CheckboxState State = CheckboxState.NotChecked,
      StringOffset LabelOffset = default(StringOffset)) {
    builder.StartTable(4);
    Checkbox.AddLabel(builder, LabelOffset);
    Checkbox.AddState(builder, State);
    Checkbox.AddType(builder, Type);
    Checkbox.AddControlProperties(builder, ControlPropertiesOffset);
    return Checkbox.EndCheckbox(builder);
  }

  public static void StartCheckbox(FlatBufferBuilder builder) { builder.StartTable(4); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(0, controlPropertiesOffset.Value, 0); }
  public static void AddType(FlatBufferBuilder builder, CheckboxType type) { builder.AddInt(1, (int)type, 0); }
  public static void AddState(FlatBufferBuilder builder, CheckboxState state) { builder.AddInt(2, (int)state, 0); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(3, labelOffset.Value, 0); }
  public static Offset<Checkbox> EndCheckbox(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Checkbox>(o);
  }
}


static public class CheckboxVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTable(tablePos, 4 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyField(tablePos, 6 /*Type*/, 4 /*CheckboxType*/, 4, false)
      && verifier.VerifyField(tablePos, 8 /*State*/, 4 /*CheckboxState*/, 4, false)
      && verifier.VerifyString(tablePos, 10 /*Label*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
