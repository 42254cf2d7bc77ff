/*
 * Converts byte arrays to uppercase hex text with no separators, and converts such text back to
 * bytes.
 */
using System;

namespace ServiceDefinitions
{
   public class ByteArrayHexStringHelper
    {
        public static string ByteArrayToHexString(byte[] ba)
        {
            // For {0x0A, 0xFF}, BitConverter yields "0A-FF", so the result is "0AFF".
            return BitConverter.ToString(ba).Replace("-", "");
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }
    }
}
