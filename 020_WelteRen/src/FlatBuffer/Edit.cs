namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Edit : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Edit GetRootAsEdit(ByteBuffer _bb) { return GetRootAsEdit(_bb, new Edit()); }
  public static Edit GetRootAsEdit(ByteBuffer _bb, Edit obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Edit __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(4); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public string Label { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(6, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(6); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(6); }
  public EditType Type { get { int o = __p.__offset(8); return o != 0 ? (EditType)__p.bb.GetInt(o + __p.bb_pos) : EditType.Plaintext; } }
  public EditState State { get { int o = __p.__offset(10); return o != 0 ? (EditState)__p.bb.GetInt(o + __p.bb_pos) : (EditState)0; } }

  public static Offset<Edit> CreateEdit(FlatBufferBuilder builder,
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      StringOffset LabelOffset = default(StringOffset),
      EditType Type = EditType.Plaintext,
      EditState State = 0) {
    builder.StartTable(4);
    Edit.AddState(builder, State);
    Edit.AddType(builder, Type);
    Edit.AddLabel(builder, LabelOffset);
    Edit.AddControlProperties(builder, ControlPropertiesOffset);
    return Edit.EndEdit(builder);
  }

  public static void StartEdit(FlatBufferBuilder builder) { builder.StartTable(4); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(0, controlPropertiesOffset.Value, 0); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(1, labelOffset.Value, 0); }
  public static void AddType(FlatBufferBuilder builder, EditType type) { builder.AddInt(2, (int)type, 0); }
  public static void AddState(FlatBufferBuilder builder, EditState state) { builder.AddInt(3, (int)state, 0); }
  public static Offset<Edit> EndEdit(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Edit>(o);
  }
}


static public class EditVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTable(tablePos, 4 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyString(tablePos, 6 /*Label*/, false)
      && verifier.VerifyField(tablePos, 8 /*Type*/, 4 /*EditType*/, 4, false)
      && verifier.VerifyField(tablePos, 10 /*State*/, 4 /*EditState*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
