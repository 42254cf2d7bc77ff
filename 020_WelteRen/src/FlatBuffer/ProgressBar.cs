/*
 * A FlatBuffers table with no fields. StartProgressBar opens a table on the builder and
 * EndProgressBar closes it, returning an offset that another table can refer to. No Add method
 * exists, so nothing is ever stored in it. GetRootAsProgressBar wraps the buffer's root offset,
 * and ProgressBarVerify only checks that the table's start and end lie within the buffer.
 */
namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct ProgressBar : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static ProgressBar GetRootAsProgressBar(ByteBuffer _bb) { return GetRootAsProgressBar(_bb, new ProgressBar()); }
  public static ProgressBar GetRootAsProgressBar(ByteBuffer _bb, ProgressBar obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ProgressBar __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public static void StartProgressBar(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static Offset<ProgressBar> EndProgressBar(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<ProgressBar>(o);
  }
}


static public class ProgressBarVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
