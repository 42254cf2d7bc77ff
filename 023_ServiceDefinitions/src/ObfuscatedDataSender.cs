using System;

namespace ServiceDefinitions
{
    public class ObfuscatedDataSender
    {
        private byte[] _encryptionIv;
        private byte[] _dataReceiverKey;

        public void InitializeObfuscatedDataReceiverKeyAsBase64String(string key)
        {
            InitializeObfuscatedDataReceiverKey(Convert.FromBase64String(key));
        }

        public void InitializeObfuscatedDataReceiverKeyAsHexString(string key)
        {
            InitializeObfuscatedDataReceiverKey(ByteArrayHexStringHelper.HexStringToByteArray(key));
        }

        public void InitializeObfuscatedDataReceiverKey(byte[] key)
        {
            _dataReceiverKey = key;
            _encryptionIv = RijndaelEncryptDecrypt.GenerateIV();
        }


        /// <summary>
        /// Obfuscates the specified string using encryption.
        /// </summary>
        /// <param name="plainText">The string to obfuscate.</param>
        /// <returns>A string containing the obfuscated data</returns>
        public string Obfuscate(string plainText)
        {
            if (_dataReceiverKey == null || _dataReceiverKey.Length == 0)
            {
                throw new Exception("receiver key needs to be set.");
            }
            // A fresh IV on each call makes repeated encryptions of the same text differ. The IV
            // travels inside the packet, so the receiver needs no separate copy of it.
            var encryptionIv = RijndaelEncryptDecrypt.GenerateIV();
            var encryptedData = RijndaelEncryptDecrypt.EncryptStringToBytes(plainText, _dataReceiverKey, encryptionIv);
            var encryptionPacket = new ObfuscationDataPacket();
            encryptionPacket.Initialize(encryptionIv, encryptedData);
            return encryptionPacket.GetPacketAsString();

        }

    }
}
