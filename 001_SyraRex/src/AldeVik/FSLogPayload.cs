/*
 * Serializes single log values into a tagged binary stream and reads them back. The writer emits a
 * four-byte ASCII magic and a version byte once, in its constructor. Each WriteValue call then
 * appends one record: a type tag byte, a 32-bit payload length and the payload bytes. The reader
 * is obtained only through TryCreate, which checks the magic on a seekable stream and skips the
 * version byte. Each ReadValue call then consumes exactly one record and returns the boxed value.
 * Both classes wrap the caller's stream with leaveOpen, so disposing them leaves that stream open.
 */
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace AldeVik {
    /// <summary>
    /// The header is written during construction, so it precedes every record; each WriteValue call
    /// adds exactly one record after it.
    /// </summary>
    public sealed class LogPayloadWriter : IDisposable {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("FSLP");
        private const byte Version = 1;
        private readonly BinaryWriter m_writer;

        public LogPayloadWriter(Stream stream) {
            m_writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true);
            m_writer.Write(Magic);
            m_writer.Write(Version);
        }

        public void WriteValue(object? value) {
            if (value is null) {
                WritePayload(LogPayloadValueType.Null, write: null);
                return;
            }

            Type type = value.GetType();
            // Enums are checked before the type-code switch because GetTypeCode reports an enum's
            // underlying integer code. Enums are stored by name instead, so DayOfWeek.Monday is
            // written as the string "Monday" and read back as a string, not an enum.
            if (type.IsEnum) {
                WritePayload(LogPayloadValueType.String, w => w.Write(value.ToString() ?? string.Empty));
                return;
            }

            switch (Type.GetTypeCode(type)) {
                case TypeCode.Boolean:
                    WritePayload(LogPayloadValueType.Boolean, w => w.Write((bool)value));
                    break;
                case TypeCode.Byte:
                    WritePayload(LogPayloadValueType.Byte, w => w.Write((byte)value));
                    break;
                case TypeCode.SByte:
                    WritePayload(LogPayloadValueType.SByte, w => w.Write((sbyte)value));
                    break;
                case TypeCode.Int16:
                    WritePayload(LogPayloadValueType.Int16, w => w.Write((short)value));
                    break;
                case TypeCode.UInt16:
                    WritePayload(LogPayloadValueType.UInt16, w => w.Write((ushort)value));
                    break;
                case TypeCode.Int32:
                    WritePayload(LogPayloadValueType.Int32, w => w.Write((int)value));
                    break;
                case TypeCode.UInt32:
                    WritePayload(LogPayloadValueType.UInt32, w => w.Write((uint)value));
                    break;
                case TypeCode.Int64:
                    WritePayload(LogPayloadValueType.Int64, w => w.Write((long)value));
                    break;
                case TypeCode.UInt64:
                    WritePayload(LogPayloadValueType.UInt64, w => w.Write((ulong)value));
                    break;
                case TypeCode.Single:
                    WritePayload(LogPayloadValueType.Single, w => w.Write((float)value));
                    break;
                case TypeCode.Double:
                    WritePayload(LogPayloadValueType.Double, w => w.Write((double)value));
                    break;
                case TypeCode.Decimal:
                    WritePayload(LogPayloadValueType.Decimal, w => w.Write((decimal)value));
                    break;
                case TypeCode.Char:
                    WritePayload(LogPayloadValueType.Char, w => w.Write((char)value));
                    break;
                case TypeCode.DateTime:
                    // ToBinary packs the ticks and the Kind into one long, which the reader
                    // restores with DateTime.FromBinary.
                    WritePayload(LogPayloadValueType.DateTime, w => w.Write(((DateTime)value).ToBinary()));
                    break;
                case TypeCode.String:
                    WritePayload(LogPayloadValueType.String, w => w.Write((string)value));
                    break;
                // Guid reports TypeCode.Object, so it is caught here and stored as its 16 bytes.
                // Any other object becomes its ToString text, or the type name if ToString returns
                // null.
                default:
                    if (value is Guid guidValue) {
                        WritePayload(LogPayloadValueType.Guid, w => w.Write(guidValue.ToByteArray()));
                    } else {
                        WritePayload(LogPayloadValueType.String, w => w.Write(value.ToString() ?? type.Name));
                    }
                    break;
            }
        }

        /// <summary>
        /// The payload is built in a scratch stream first so its length is known before the bytes
        /// are copied out. For an int the record is the tag, a length of 4 and then 4 bytes, 9
        /// bytes in all. A null write gives a length of 0 and no payload.
        /// </summary>
        private void WritePayload(LogPayloadValueType type, Action<BinaryWriter>? write) {
            m_writer.Write((byte)type);
            using MemoryStream payload = new MemoryStream();
            if (write is not null) {
                using BinaryWriter writer = new BinaryWriter(payload, Encoding.UTF8, leaveOpen: true);
                write(writer);
            }

            int length = (int)payload.Length;
            m_writer.Write(length);
            // GetBuffer can be longer than the data written, so only the first length bytes are
            // copied.
            m_writer.Write(payload.GetBuffer().AsSpan(0, length));
        }

        public void Dispose() {
            m_writer.Dispose();
        }
    }

    public sealed class LogPayloadReader : IDisposable {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("FSLP");
        private readonly BinaryReader m_reader;

        private LogPayloadReader(Stream stream) {
            m_reader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true);
        }

        /// <summary>
        /// Succeeds only on a non-null seekable stream with at least five bytes left. On a magic
        /// mismatch the position is restored to where it started. On success the stream is left
        /// just past the version byte, whose value is not checked.
        /// </summary>
        public static bool TryCreate(Stream stream, [NotNullWhen(true)] out LogPayloadReader? reader) {
            reader = null;
            if (stream is null || !stream.CanSeek || stream.Length - stream.Position < Magic.Length + 1) return false;

            long start = stream.Position;
            using BinaryReader sniffReader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true);
            for (int i = 0; i < Magic.Length; i++) {
                if (sniffReader.ReadByte() != Magic[i]) {
                    stream.Position = start;
                    return false;
                }
            }
            sniffReader.ReadByte(); // version

            reader = new LogPayloadReader(stream);
            return true;
        }

        public object? ReadValue() {
            // Reaching the end throws instead of returning, so callers must compare Position with
            // Length or catch EndOfStreamException to stop.
            if (m_reader.BaseStream.Position >= m_reader.BaseStream.Length) throw new EndOfStreamException();

            LogPayloadValueType type = (LogPayloadValueType)m_reader.ReadByte();
            int payloadLength = m_reader.ReadInt32();
            // A negative length, or one longer than the bytes that remain, fails here with
            // InvalidDataException before any buffer is rented.
            if (payloadLength < 0 || payloadLength > (m_reader.BaseStream.Length - m_reader.BaseStream.Position)) {
                throw new InvalidDataException("Invalid log payload value length.");
            }

            // The rented array may be larger than requested, so the MemoryStream is limited to
            // payloadLength and the array goes back to the pool in the finally block.
            byte[] payloadBuffer = ArrayPool<byte>.Shared.Rent(payloadLength);
            try {
                m_reader.BaseStream.ReadExactly(payloadBuffer, 0, payloadLength);
                using MemoryStream payload = new MemoryStream(payloadBuffer, 0, payloadLength);
                using BinaryReader reader = new BinaryReader(payload, Encoding.UTF8);
                // The whole payload has already been consumed from the base stream, so the next
                // call starts at the next tag however many bytes this case reads.
                switch (type) {
                    case LogPayloadValueType.Null:
                        return null;
                    case LogPayloadValueType.Boolean:
                        return reader.ReadBoolean();
                    case LogPayloadValueType.Byte:
                        return reader.ReadByte();
                    case LogPayloadValueType.SByte:
                        return reader.ReadSByte();
                    case LogPayloadValueType.Int16:
                        return reader.ReadInt16();
                    case LogPayloadValueType.UInt16:
                        return reader.ReadUInt16();
                    case LogPayloadValueType.Int32:
                        return reader.ReadInt32();
                    case LogPayloadValueType.UInt32:
                        return reader.ReadUInt32();
                    case LogPayloadValueType.Int64:
                        return reader.ReadInt64();
                    case LogPayloadValueType.UInt64:
                        return reader.ReadUInt64();
                    case LogPayloadValueType.Single:
                        return reader.ReadSingle();
                    case LogPayloadValueType.Double:
                        return reader.ReadDouble();
                    case LogPayloadValueType.Decimal:
                        return reader.ReadDecimal();
                    case LogPayloadValueType.Char:
                        return reader.ReadChar();
                    case LogPayloadValueType.DateTime:
                        return DateTime.FromBinary(reader.ReadInt64());
                    case LogPayloadValueType.Guid:
                        // Reads the 16 bytes that ToByteArray produced when the value was written.
                        Span<byte> guidBytes = stackalloc byte[16];
                        payload.ReadExactly(guidBytes);
                        return new Guid(guidBytes);
                    case LogPayloadValueType.String:
                        return reader.ReadString();
                    default:
                        // An unknown tag returns a placeholder instead of throwing, and its record
                        // is already skipped; tag 200 gives "<unknown log payload value 0xC8>".
                        return $"<unknown log payload value 0x{(byte)type:X2}>";
                }
            }
            finally {
                ArrayPool<byte>.Shared.Return(payloadBuffer);
            }
        }

        /// <summary>
        /// Leaves the underlying stream open, matching leaveOpen in the constructor.
        /// </summary>
        public void Dispose() {
            m_reader.Dispose();
        }
    }
}
