namespace WelteRen.FlatBuffer {
using global::System;
using global::System.Collections.Generic;
using global::Google.FlatBuffers;

public struct Equation : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static void ValidateVersion() { FlatBufferConstants.FLATBUFFERS_25_2_10(); }
  public static Equation GetRootAsEquation(ByteBuffer _bb) { return GetRootAsEquation(_bb, new Equation()); }
  public static Equation GetRootAsEquation(ByteBuffer _bb, Equation obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Equation __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string MathML { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetMathMLBytes() { return __p.__vector_as_span<byte>(4, 1); }
#else
  public ArraySegment<byte>? GetMathMLBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public byte[] GetMathMLArray() { return __p.__vector_as_array<byte>(4); }

  public static Offset<Equation> CreateEquation(FlatBufferBuilder builder,
      StringOffset MathMLOffset = default(StringOffset)) {
    builder.StartTable(1);
    Equation.AddMathML(builder, MathMLOffset);
    return Equation.EndEquation(builder);
  }

  public static void StartEquation(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddMathML(FlatBufferBuilder builder, StringOffset mathMLOffset) { builder.AddOffset(0, mathMLOffset.Value, 0); }
  public static Offset<Equation> EndEquation(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<Equation>(o);
  }
}


static public class EquationVerify
{
  static public bool Verify(Google.FlatBuffers.Verifier verifier, uint tablePos)
  {
    return verifier.VerifyTableStart(tablePos)
      && verifier.VerifyString(tablePos, 4 /*MathML*/, false)
      && verifier.VerifyTableEnd(tablePos);
  }
}

}
