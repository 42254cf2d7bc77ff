using System;
using ServiceDefinitions;
using Xunit;

namespace Tests
{
    public class P023ServiceDefinitionsTests
    {
        [Fact]
        public void ObfuscatedSecretGoesFromSenderToReceiver()
        {
            var receiver = new ObfuscatedDataReceiver();
            receiver.Initialize();
            var sender = new ObfuscatedDataSender();
            sender.InitializeObfuscatedDataReceiverKeyAsHexString(receiver.ObfuscatedDataReceiverKeyAsHexString);

            string packet = sender.Obfuscate("mobile-key-123");

            Assert.DoesNotContain("mobile-key-123", packet);
            Assert.Equal("mobile-key-123", receiver.DeObfuscate(packet));
        }

        [Fact]
        public void PacketsWithAWrongInitializationVectorAreRefused()
        {
            var receiver = new ObfuscatedDataReceiver();
            receiver.Initialize();

            Assert.Throws<ArgumentException>(() => receiver.DeObfuscate("00112233"));
            Assert.Throws<ArgumentException>(() => new ObfuscationDataPacket().Initialize(new byte[8], new byte[] { 1 }));
            // Assert.Throws requires the exact type, so a sender without a key must throw
            // Exception itself, not a subclass.
            Assert.Throws<Exception>(() => new ObfuscatedDataSender().Obfuscate("text"));
        }
    }
}
