namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Button : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Button GetRootAsButton(ByteBuffer _bb) { return GetRootAsButton(_bb, new Button()); }
  public static Button GetRootAsButton(ByteBuffer _bb, Button obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Button __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(4); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public string Label { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(6, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(6); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(6); }
  public bool IsLabelFromAria { get { int o = __p.__offset(8); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool IsLabelExplicitlyDefined { get { int o = __p.__offset(10); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public ButtonToggleState ToggleState { get { int o = __p.__offset(12); return o != 0 ? (ButtonToggleState)__p.bb.GetInt(o + __p.bb_pos) : ButtonToggleState.None; } }

  public static Offset<Button> CreateButton(FlatBufferBuilder builder,
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      StringOffset LabelOffset = default(StringOffset),
      bool IsLabelFromAria = false,
      bool IsLabelExplicitlyDefined = false,
      ButtonToggleState ToggleState = ButtonToggleState.None) {
    builder.StartTable(5);
    Button.AddToggleState(builder, ToggleState);
    Button.AddLabel(builder, LabelOffset);
    Button.AddControlProperties(builder, ControlPropertiesOffset);
    Button.AddIsLabelExplicitlyDefined(builder, IsLabelExplicitlyDefined);
    Button.AddIsLabelFromAria(builder, IsLabelFromAria);
    return Button.EndButton(builder);
  }

  public static void StartButton(FlatBufferBuilder builder) { builder.StartTable(5); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(0, controlPropertiesOffset.Value, 0); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(1, labelOffset.Value, 0); }
  public static void AddIsLabelFromAria(FlatBufferBuilder builder, bool isLabelFromAria) { builder.AddBool(2, isLabelFromAria, false); }
  public static void AddIsLabelExplicitlyDefined(FlatBufferBuilder builder, bool isLabelExplicitlyDefined) { builder.AddBool(3, isLabelExplicitlyDefined, false); }
  public static void AddToggleState(FlatBufferBuilder builder, ButtonToggleState toggleState) { builder.AddInt(4, (int)toggleState, 0); }
  public static Offset<Button> EndButton(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Button>(o);
  }
}


static public class ButtonVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTable(tablePos, 4 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyString(tablePos, 6 /*Label*/, false)
      && verifier.VerifyField(tablePos, 8 /*IsLabelFromAria*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 10 /*IsLabelExplicitlyDefined*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 12 /*ToggleState*/, 4 /*ButtonToggleState*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
