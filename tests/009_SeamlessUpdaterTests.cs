/*
 * Runs the updater against a FileService that serves a temporary directory over loopback HTTP, and
 * installs into a second temporary directory. The constructor serves a manifest placing the
 * component Voices under Speech, revisions r1 and r2 of version 1.0, and a local bin/a.txt that
 * matches r1. xUnit builds a new instance for each test, so every test gets fresh directories, its
 * own port and its own service, which Dispose stops and deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SeamlessUpdater.Core;
using SeamlessUpdater.ProxyStub.Interop;
using SeamlessUpdaterFileService;
using Xunit;

namespace Tests
{
    public class P009SeamlessUpdaterTests : IDisposable
    {
        private readonly string _served = Directory.CreateTempSubdirectory("served").FullName;
        private readonly string _local = Directory.CreateTempSubdirectory("local").FullName;
        private readonly int _port = FreePort();
        private readonly FileService _service;
        /// <summary>
        /// 5000 bytes is more than the 1024 that Update passes as its last argument, so the file
        /// does not fit in one 1024-byte piece. Random with a fixed seed fills it the same way on
        /// every run.
        /// </summary>
        private readonly byte[] _large = new byte[5000];

        /// <summary>
        /// Records each start and completion as a line the tests compare. Resolve places whatever
        /// directory the updater names under the local root.
        /// </summary>
        private sealed class Callbacks(string local) : IClientCallbacks
        {
            public readonly List<string> Calls = new();
            public void UpdateStarting(string component) => Calls.Add("starting " + component);
            public void UpdateComplete(string component, string version, string uri, int segmentSize, int timeout, string duration, string identifiers, sbyte success) =>
                Calls.Add($"complete {component} {version} [{identifiers}] {success}");
            public void Resolve(string component, string channel, string directory, ref string localDirectory) =>
                localDirectory = Path.Combine(local, directory);
        }

        public P009SeamlessUpdaterTests()
        {
            File.WriteAllText(Path.Combine(_served, "Manifest.xml"),
                "<Location><Components><Component><Name>Voices</Name><Location>Speech</Location></Component></Components></Location>");
            Write("Speech/1.0/r1/main/bin/a.txt", "one");
            Write("Speech/1.0/r2/main/bin/a.txt", "two");
            new Random(7).NextBytes(_large);
            Directory.CreateDirectory(Path.Combine(_served, "Speech/1.0/r2/main/bin"));
            File.WriteAllBytes(Path.Combine(_served, "Speech/1.0/r2/main/bin/b.bin"), _large);
            Directory.CreateDirectory(Path.Combine(_local, "bin"));
            File.WriteAllText(Path.Combine(_local, "bin/a.txt"), "one");
            _service = new FileService(_served, _port);
        }

        private void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_served, path)));
            File.WriteAllText(Path.Combine(_served, path), text);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private bool Update(string component, Callbacks callbacks, int port = 0)
        {
            using var updater = new Updater();
            // A port of 0 means the service's own port. Any other port, such as a fresh FreePort
            // result, has no service behind it.
            return updater.Update(new Uri($"http://127.0.0.1:{(port == 0 ? _port : port)}/"), component, "1.0", callbacks, 10000, 1024);
        }

        [Fact]
        public void ChangedRevisionIsDownloadedInSegmentsAndCopied()
        {
            var callbacks = new Callbacks(_local);

            Assert.True(Update("Voices", callbacks));

            // Only r2 is reported, and r2's files replace a.txt and add b.bin in the local bin
            // directory.
            Assert.Equal(new[] { "starting Voices", "complete Voices 1.0 [r2] 1" }, callbacks.Calls);
            Assert.Equal("two", File.ReadAllText(Path.Combine(_local, "bin/a.txt")));
            Assert.Equal(_large, File.ReadAllBytes(Path.Combine(_local, "bin/b.bin")));
        }

        [Fact]
        public void NothingIsUpdatedWhenTheLocalFilesMatch()
        {
            Assert.True(Update("Voices", new Callbacks(_local)));
            var second = new Callbacks(_local);

            // The first run already brought the local files up to r2, so the second run expects
            // neither a start nor a completion call.
            Assert.True(Update("Voices", second));

            Assert.Empty(second.Calls);
        }

        [Fact]
        public void MissingComponentAndUnreachableServiceFail()
        {
            var callbacks = new Callbacks(_local);

            Assert.False(Update("Braille", callbacks));
            Assert.False(Update("Voices", callbacks, FreePort()));
            // For the missing component, the Uri overload returns false, but the string overload
            // is expected to throw COMException.
            Assert.Throws<System.Runtime.InteropServices.COMException>(() =>
                new Updater().Update($"http://127.0.0.1:{_port}/", "Braille", "1.0", callbacks, 10000, 1024));
            Assert.Empty(callbacks.Calls);
            Assert.Equal("one", File.ReadAllText(Path.Combine(_local, "bin/a.txt")));
        }

        public void Dispose()
        {
            _service.Dispose();
            Directory.Delete(_served, true);
            Directory.Delete(_local, true);
        }
    }
}
