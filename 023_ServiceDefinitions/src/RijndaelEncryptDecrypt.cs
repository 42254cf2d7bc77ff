/*
 * Wraps the platform AES implementation. Two methods produce a random key and a random IV, and two
 * turn a string into ciphertext bytes and back with a given key and IV. Neither method sets the
 * mode or padding, so the defaults apply (CBC with PKCS7 on .NET). Encryption and decryption
 * therefore agree as long as both run through this class.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ServiceDefinitions
{
    public class RijndaelEncryptDecrypt
    {
        /// <summary>
        /// Generates a random 256-bit key.
        /// </summary>
        /// <returns>A byte array containing the key.</returns>
        public static byte[] GenerateKey()
        {
            // A 256-bit key size yields a 32-byte key, and 128 bits is the only block size AES
            // accepts.
            using (var rijndael = Aes.Create())
            {
                rijndael.BlockSize = 128;
                rijndael.KeySize = 256;
                rijndael.GenerateKey();
                if (rijndael.Key.Length == 0)
                {
                    throw new Exception("Key could not be generated.");
                }
                return rijndael.Key;
            }
        }

        /// <summary>
        /// Produces a 16-byte IV, one AES block, which is the length the packet format reserves.
        /// </summary>
        public static byte[] GenerateIV()
        {
            using (var rijndael = Aes.Create())
            {
                rijndael.BlockSize = 128;
                rijndael.KeySize = 256;
                rijndael.GenerateIV();
                if (rijndael.IV.Length == 0)
                {
                    throw new Exception("Initialization vector could not be generated.");
                }

                return rijndael.IV;
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted string.
        /// </summary>
        /// <param name="cipherText">The encrypted string to decrypt.</param>
        /// <param name="key">The decyption key.</param>
        /// <param name="iv">The decyption initialization vector.</param>
        /// <returns>A string containing the decrypted data.</returns>
        public static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            string content;
            using (var rijndael = Aes.Create())
            {
                // Assigning the key sets the key size from its length, so it must be 16, 24 or 32
                // bytes or the assignment throws.
                rijndael.Key = key;
                rijndael.IV = iv;

                var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                // Reading to the end pulls the ciphertext through the decryptor and strips the
                // padding. A wrong key or IV usually shows up as a CryptographicException about
                // padding, or as garbled text.
                using (var msDecrypt = new MemoryStream(cipherText))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                    content = srDecrypt.ReadToEnd();
            }

            return content;
        }

        /// <summary>
        /// Encrypts the specified string.
        /// </summary>
        /// <param name="plainText">The string to encrypt.</param>
        /// <param name="key">The encryption key.</param>
        /// <param name="iv">The encryption initialization vector.</param>
        /// <returns>A byte array containing the encrypted data.</returns>
        public static byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            // Empty text is rejected as well as null, so an empty string cannot be encrypted.
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            byte[] encrypted;
            using (var rijndael = Aes.Create())
            {
                rijndael.Key = key;
                rijndael.IV = iv;

                var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (var msEncrypt = new MemoryStream())
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer flushes it and closes the CryptoStream, which writes
                    // the final padded block; reading msEncrypt before this point would miss that
                    // block.
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    // MemoryStream.ToArray still works after the stream is closed. The result is a
                    // multiple of 16 bytes: for example, 16 for a 5-character ASCII string.
                    encrypted = msEncrypt.ToArray();
                }
            }

            return encrypted;
        }


    }
}
