namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Link : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Link GetRootAsLink(ByteBuffer _bb) { return GetRootAsLink(_bb, new Link()); }
  public static Link GetRootAsLink(ByteBuffer _bb, Link obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Link __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public CommonControlProperties? ControlProperties { get { int o = __p.__offset(4); return o != 0 ? (CommonControlProperties?)(new CommonControlProperties()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public string Label { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(6, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(6); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(6); }
  public string URL { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetURLBytes() { return __p.__vector_as_span<byte>(8, 1); }
#else
  public ArraySegment<byte>? GetURLBytes() { return __p.__vector_as_arraysegment(8); }
#endif
  public byte[] GetURLArray() { return __p.__vector_as_array<byte>(8); }
  public bool IsLabelFromAria { get { int o = __p.__offset(10); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public bool IsVisited { get { int o = __p.__offset(12); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<Link> CreateLink(FlatBufferBuilder builder,
      Offset<CommonControlProperties> ControlPropertiesOffset = default(Offset<CommonControlProperties>),
      StringOffset LabelOffset = default(StringOffset),
      StringOffset URLOffset = default(StringOffset),
      bool IsLabelFromAria = false,
      bool IsVisited = false) {
    builder.StartTable(5);
    Link.AddURL(builder, URLOffset);
    Link.AddLabel(builder, LabelOffset);
    Link.AddControlProperties(builder, ControlPropertiesOffset);
    Link.AddIsVisited(builder, IsVisited);
    Link.AddIsLabelFromAria(builder, IsLabelFromAria);
    return Link.EndLink(builder);
  }

  public static void StartLink(FlatBufferBuilder builder) { builder.StartTable(5); }
  public static void AddControlProperties(FlatBufferBuilder builder, Offset<CommonControlProperties> controlPropertiesOffset) { builder.AddOffset(0, controlPropertiesOffset.Value, 0); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(1, labelOffset.Value, 0); }
  public static void AddURL(FlatBufferBuilder builder, StringOffset uRLOffset) { builder.AddOffset(2, uRLOffset.Value, 0); }
  public static void AddIsLabelFromAria(FlatBufferBuilder builder, bool isLabelFromAria) { builder.AddBool(3, isLabelFromAria, false); }
  public static void AddIsVisited(FlatBufferBuilder builder, bool isVisited) { builder.AddBool(4, isVisited, false); }
  public static Offset<Link> EndLink(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Link>(o);
  }
}


static public class LinkVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTable(tablePos, 4 /*ControlProperties*/, CommonControlPropertiesVerify.Verify, false)
      && verifier.VerifyString(tablePos, 6 /*Label*/, false)
      && verifier.VerifyString(tablePos, 8 /*URL*/, false)
      && verifier.VerifyField(tablePos, 10 /*IsLabelFromAria*/, 1 /*bool*/, 1, false)
      && verifier.VerifyField(tablePos, 12 /*IsVisited*/, 1 /*bool*/, 1, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
