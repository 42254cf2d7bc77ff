namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct RadioButton : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static RadioButton GetRootAsRadioButton(ByteBuffer _bb) { return GetRootAsRadioButton(_bb, new RadioButton()); }
  public static RadioButton GetRootAsRadioButton(ByteBuffer _bb, RadioButton obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public RadioButton __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(4); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public string Label { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(6, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(6); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(6); }
  public SetProperties? Set { get { int o = __p.__offset(8); return o != 0 ? (SetProperties?)(new SetProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public bool IsChecked { get { int o = __p.__offset(10); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<RadioButton> CreateRadioButton(FlatBufferBuilder builder,
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      StringOffset LabelOffset = default(StringOffset),
      Offset<SetProperties> SetOffset = default(Offset<SetProperties>),
      bool IsChecked = false) {
    builder.StartTable(4);
    RadioButton.AddSet(builder, SetOffset);
    RadioButton.AddLabel(builder, LabelOffset);
    RadioButton.AddControlProperties(builder, ControlPropertiesOffset);
    RadioButton.AddIsChecked(builder, IsChecked);
    return RadioButton.EndRadioButton(builder);
  }

  public static void StartRadioButton(FlatBufferBuilder builder) { builder.StartTable(4); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(0, controlPropertiesOffset.Value, 0); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(1, labelOffset.Value, 0); }
  public static void AddSet(FlatBufferBuilder builder, Offset<SetProperties> setOffset) { builder.AddOffset(2, setOffset.Value, 0); }
  public static void AddIsChecked(FlatBufferBuilder builder, bool isChecked) { builder.AddBool(3, isChecked, false); }
  public static Offset<RadioButton> EndRadioButton(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<RadioButton>(o);
  }
}


static public class RadioButtonVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTable(tablePos, 4 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyString(tablePos, 6 /*Label*/, false)
      && verifier.VerifyTable(tablePos, 8 /*Set*/, SetPropertiesVerify.Verify, false)
      && verifier.VerifyField(tablePos, 10 /*IsChecked*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
