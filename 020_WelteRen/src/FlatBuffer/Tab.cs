namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Tab : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Tab GetRootAsTab(ByteBuffer _bb) { return GetRootAsTab(_bb, new Tab()); }
  public static Tab GetRootAsTab(ByteBuffer _bb, Tab obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Tab __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(6); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public SetProperties? Set { get { int o = __p.__offset(8); return o != 0 ? (SetProperties?)(new SetProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public bool IsSelected { get { int o = __p.__offset(10); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<Tab> CreateTab(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      Offset<SetProperties> SetOffset = default(Offset<SetProperties>),
      bool IsSelected = false) {
    builder.StartTable(4);
    Tab.AddSet(builder, SetOffset);
    Tab.AddControlProperties(builder, ControlPropertiesOffset);
    Tab.AddLabel(builder, LabelOffset);
    Tab.AddIsSelected(builder, IsSelected);
    return Tab.EndTab(builder);
  }

  public static void StartTab(FlatBufferBuilder builder) { builder.StartTable(4); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(1, controlPropertiesOffset.Value, 0); }
  public static void AddSet(FlatBufferBuilder builder, Offset<SetProperties> setOffset) { builder.AddOffset(2, setOffset.Value, 0); }
  public static void AddIsSelected(FlatBufferBuilder builder, bool isSelected) { builder.AddBool(3, isSelected, false); }
  public static Offset<Tab> EndTab(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Tab>(o);
  }
}


static public class TabVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyTable(tablePos, 6 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyTable(tablePos, 8 /*Set*/, SetPropertiesVerify.Verify, false)
      && verifier.VerifyField(tablePos, 10 /*IsSelected*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
