/*
 * Holds an IV and a ciphertext and converts them to and from one string: 32 hex characters for the
 * 16-byte IV, followed by the Base64 of the ciphertext. The sender builds a packet from bytes and
 * calls GetPacketAsString. The receiver builds one from that string and reads the IV and data back
 * through the checked getters.
 */
using System;
using System.Linq;

namespace ServiceDefinitions
{
    public class ObfuscationDataPacket
    {
        /// <summary>
        /// Matches the 128-bit AES block size used in RijndaelEncryptDecrypt, so a generated IV is
        /// exactly this long.
        /// </summary>
        public static readonly int RijndaelIvLength = 16;
        byte[] _rijndaelInitializationVector;
        byte[] _obfuscatedData;

        public void Initialize(byte[] rijndaelInitializationVector, byte[] obfuscatedData)
        {
            if (rijndaelInitializationVector.Length < RijndaelIvLength)
            {
                throw new ArgumentException("RijndaelInitializationVector needs to be 16 bytes.");
            }

            if (obfuscatedData.Length == 0)
            {
                throw new ArgumentException("sentinelValue needs to have at least a byte.");
            }
            _rijndaelInitializationVector = rijndaelInitializationVector;
            _obfuscatedData = obfuscatedData;
        }

        public void Initialize(string obfuscatedResponse)
        {
            // 33 is the smallest length that holds the 32 hex IV characters plus at least one
            // character of Base64 payload.
            if (obfuscatedResponse.Length < ((RijndaelIvLength*2) + 1))
            {
                throw new ArgumentException("wholePacket does not have the minimum size.");
            }

            var initializationVector = obfuscatedResponse.Substring(0, 32);
            // Everything after the IV is Base64: 16 bytes of ciphertext take 24 characters, which
            // gives a 56-character packet.
            var encryptedPayload = obfuscatedResponse.Substring(32);
            _rijndaelInitializationVector = StringToByteArray(initializationVector);
            _obfuscatedData = Convert.FromBase64String(encryptedPayload);
        }

        /// <summary>
        /// Reads each pair of characters as one base-16 byte, so "0AFF" yields {10, 255}.
        /// </summary>
        static byte[] StringToByteArray(string hex)
        {
            int numChars = hex.Length;
            byte[] bytes = new byte[numChars / 2];
            for (int i = 0; i < numChars; i += 2)
            {
                string s = hex.Substring(i, 2);
                bytes[i / 2] = Convert.ToByte(s, 16);
            }
            return bytes;
        }

        /// <summary>
        /// Gets the Rijndael Initialization Vector (IV).
        /// </summary>
        /// <returns>A byte array containing the Rijndael Initialization Vector (IV).</returns>
        public byte[] GetRijndaelInitializationVector()
        {
            // The exact-length check rejects any IV that is not 16 bytes, whichever Initialize
            // overload stored it.
            if (_rijndaelInitializationVector == null || _rijndaelInitializationVector.Length != RijndaelIvLength)
            {
                throw new Exception("IV not set or is bad.");
            }

            return _rijndaelInitializationVector;
        }

        public byte[] GetObfuscatedData()
        {
            if (_obfuscatedData == null || _obfuscatedData.Length == 0)
            {
                throw new Exception("Obfuscated data not set or is bad.");
            }

            return _obfuscatedData;
        }

        public byte[] GetPacket()
        {
            if (_rijndaelInitializationVector == null || _obfuscatedData == null)
            {
                throw new Exception("Packet contents not set.");
            }

            // Returns the raw IV bytes followed by the ciphertext, the byte counterpart of
            // GetPacketAsString.
            return _rijndaelInitializationVector.Concat(_obfuscatedData).ToArray();
        }



        public string GetPacketAsString()
        {
            return ByteArrayToString(_rijndaelInitializationVector) + Convert.ToBase64String(_obfuscatedData);
        }

        /// <summary>
        /// Converts a byte array to a string.
        /// </summary>
        /// <param name="ba"> The source byte array.</param>
        /// <returns>The string from a byte array.</returns>
        public static string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", "");
        }
    }
}
