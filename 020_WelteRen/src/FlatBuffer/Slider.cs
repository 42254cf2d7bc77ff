namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Slider : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Slider GetRootAsSlider(ByteBuffer _bb) { return GetRootAsSlider(_bb, new Slider()); }
  public static Slider GetRootAsSlider(ByteBuffer _bb, Slider obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Slider __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(6); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public double MinimumValue { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetDouble(o + __p.bb_pos) : (double)0.0; } }
  public double MaximumValue { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetDouble(o + __p.bb_pos) : (double)0.0; } }
  public double Value { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetDouble(o + __p.bb_pos) : (double)0.0; } }
  public Orientation Orientation { get { int o = __p.__offset(14); return o != 0 ? (Orientation)__p.bb.GetInt(o + __p.bb_pos) : Orientation.None; } }

  public static Offset<Slider> CreateSlider(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      double MinimumValue = 0.0,
      double MaximumValue = 0.0,
      double Value = 0.0,
      Orientation orientation = Orientation.None) {
    builder.StartTable(6);
    Slider.AddValue(builder, Value);
    Slider.AddMaximumValue(builder, MaximumValue);
    Slider.AddMinimumValue(builder, MinimumValue);
    Slider.AddOrientation(builder, orientation);
    Slider.AddControlProperties(builder, ControlPropertiesOffset);
    Slider.AddLabel(builder, LabelOffset);
    return Slider.EndSlider(builder);
  }

  public static void StartSlider(FlatBufferBuilder builder) { builder.StartTable(6); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(1, controlPropertiesOffset.Value, 0); }
  public static void AddMinimumValue(FlatBufferBuilder builder, double minimumValue) { builder.AddDouble(2, minimumValue, 0.0); }
  public static void AddMaximumValue(FlatBufferBuilder builder, double maximumValue) { builder.AddDouble(3, maximumValue, 0.0); }
  public static void AddValue(FlatBufferBuilder builder, double value) { builder.AddDouble(4, value, 0.0); }
  public static void AddOrientation(FlatBufferBuilder builder, Orientation orientation) { builder.AddInt(5, (int)orientation, 0); }
  public static Offset<Slider> EndSlider(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Slider>(o);
  }
}


static public class SliderVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyTable(tablePos, 6 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyField(tablePos, 8 /*MinimumValue*/, 8 /*double*/, 8, false)
      && verifier.VerifyField(tablePos, 10 /*MaximumValue*/, 8 /*double*/, 8, false)
      && verifier.VerifyField(tablePos, 12 /*Value*/, 8 /*double*/, 8, false)
      && verifier.VerifyField(tablePos, 14 /*Orientation*/, 4 /*Orientation*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
