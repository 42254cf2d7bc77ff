using System;
using System.Linq;

namespace ServiceDefinitions
{
    public class ObfuscatedDataReceiver
    {
        /// <summary>
        /// Intializes the object by generating a key.
        /// </summary>
        public void Initialize()
        {
            GenerateKey();
        }

        public byte[] ObfuscatedDataReceiverKey { get; private set; }

        public string ObfuscatedDataReceiverKeyAsBase64String
        {
            get
            {
                if (ObfuscatedDataReceiverKey == null || ObfuscatedDataReceiverKey.Length == 0)
                {
                    throw new Exception("Key is not.  Either Initialize needs to be called or Initialize failed.");
                }

                return Convert.ToBase64String(ObfuscatedDataReceiverKey);
            }
        }

        public string ObfuscatedDataReceiverKeyAsHexString
        {
            get
            {
                if (ObfuscatedDataReceiverKey == null || ObfuscatedDataReceiverKey.Length == 0)
                {
                    throw new Exception("Key is not.  Either Initialize needs to be called or Initialize failed.");
                }

                return ByteArrayHexStringHelper.ByteArrayToHexString(ObfuscatedDataReceiverKey);
            }
        }

        /// <summary>
        /// De-Obfuscates the specified payload.
        /// </summary>
        /// <param name="obfuscatedResponse">A concatenation of the initialization vector and the rest of the payload.</param>
        /// <returns>A string containing the deobfuscated payload.</returns>
        public string DeObfuscate(string obfuscatedResponse)
        {
            var encryptionPacket = new ObfuscationDataPacket();
            encryptionPacket.Initialize(obfuscatedResponse);
            return RijndaelEncryptDecrypt.DecryptStringFromBytes(encryptionPacket.GetObfuscatedData(), ObfuscatedDataReceiverKey, encryptionPacket.GetRijndaelInitializationVector());
        }

        /// <summary>
        /// Generates a new receiver key.
        /// </summary>
        private void GenerateKey()
        {
            ObfuscatedDataReceiverKey = RijndaelEncryptDecrypt.GenerateKey().ToArray();
        }    
    }
}
