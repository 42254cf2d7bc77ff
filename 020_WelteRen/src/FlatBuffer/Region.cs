namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Region : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Region GetRootAsRegion(ByteBuffer _bb) { return GetRootAsRegion(_bb, new Region()); }
  public static Region GetRootAsRegion(ByteBuffer _bb, Region obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Region __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string Label { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetLabelBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetLabelBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetLabelArray() { return __p.__vector_as_array<byte>(4); }
  public RegionType Type { get { int o = __p.__offset(6); return o != 0 ? (RegionType)__p.bb.GetInt(o + __p.bb_pos) : RegionType.Application; } }

  public static Offset<Region> CreateRegion(FlatBufferBuilder builder,
      StringOffset LabelOffset = default(StringOffset),
      RegionType Type = RegionType.Application) {
    builder.StartTable(2);
    Region.AddType(builder, Type);
    Region.AddLabel(builder, LabelOffset);
    return Region.EndRegion(builder);
  }

  public static void StartRegion(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddLabel(FlatBufferBuilder builder, StringOffset labelOffset) { builder.AddOffset(0, labelOffset.Value, 0); }
  public static void AddType(FlatBufferBuilder builder, RegionType type) { builder.AddInt(1, (int)type, 0); }
  public static Offset<Region> EndRegion(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Region>(o);
  }
}


static public class RegionVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*Label*/, false)
      && verifier.VerifyField(tablePos, 6 /*Type*/, 4 /*RegionType*/, 4, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
