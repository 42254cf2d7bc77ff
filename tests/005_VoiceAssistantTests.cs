/*
 * Tests two things: that the diagnostic log file is capped at its most recent records, and that
 * the product-name checks ignore letter case.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using VoiceAssistant.Shared;
using VoiceAssistant.Shared.Diagnostic;
using Xunit;

namespace Tests
{
    public class P005VoiceAssistantTests
    {
        [Fact]
        public void DiagnosticLogKeepsTheLastHundredRecords()
        {
            // This is the file DiagnosticLog writes to. It is deleted first so that records from
            // earlier runs do not count.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NordaVo\\VoiceAssistant", "2", "DiagnosticLog.json");
            if (File.Exists(file)) File.Delete(file);
            var log = new DiagnosticLog();

            // Writing 101 records against a cap of 100 drops the oldest, "t0", so "t1" comes first
            // and "t100" last. Wait makes each write finish before the next starts, which keeps
            // the order.
            for (int i = 0; i < 101; i++)
                log.AddRecordAsync(new DiagnosticRecord { TimeStamp = "t" + i }).Wait();

            var stamps = JsonDocument.Parse(File.ReadAllText(file)).RootElement.GetProperty("DiagnosticLog")
                .EnumerateArray().Select(r => r.GetProperty("TimeStamp").GetString()).ToList();
            Assert.Equal(100, stamps.Count);
            Assert.Equal("t1", stamps[0]);
            Assert.Equal("t100", stamps[^1]);
        }

        [Fact]
        public void ProductChecksIgnoreCase()
        {
            // "jaws" matches despite its case, while a real product name checked against the wrong
            // product still fails.
            Assert.True(FusionSuiteProducts.IsJAWS("jaws"));
            Assert.False(FusionSuiteProducts.IsZoomText("JAWS"));
            Assert.True(FusionSuiteProducts.IsFusionSuiteProduct("FUSION"));
            Assert.False(FusionSuiteProducts.IsFusionSuiteProduct("Narrator"));
        }
    }
}
