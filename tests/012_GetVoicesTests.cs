/*
 * Serves a temporary folder holding a voice manifest over HTTP on a free loopback port. It writes
 * GetVoices.xml so the manifest path points there, then checks that the GetVoices VoiceServer
 * model connects and lists the voices in manifest order with no error.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GetVoices.Models;
using FolderServer = VoiceServer.FolderServer;
using Xunit;

namespace Tests
{
    public class P012GetVoicesTests
    {
        [Fact]
        public void DownloadableVoicesAreListedFromTheServersManifest()
        {
            string folder = Directory.CreateTempSubdirectory("voices").FullName;
            File.WriteAllText(Path.Combine(folder, "VoiceManifest.json"), @"{""Version"":1.1,""Synthesizer"":""Vocalizer Expressive"",""Voices"":[
                {""VoiceName"":""Ava"",""VoiceType"":""Premium"",""MajorVersion"":2,""Language"":""English (US)"",""FileName"":""VE_Ava.msi""},
                {""VoiceName"":""Anna"",""VoiceType"":""Compact"",""MajorVersion"":2,""Language"":""German"",""FileName"":""VE_Anna.msi""}]}");
            // Port 0 lets the OS pick a free port. Its number is read and the listener is stopped
            // so FolderServer can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Written next to the test binaries with the manifest URL on that port; Connect below
            // must find the server through this file.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "GetVoices.xml"),
                $"<configuration><voiceservermanifest path=\"http://127.0.0.1:{port}/VoiceManifest.json\" /></configuration>");

            using (new FolderServer(folder, port))
            {
                var server = new GetVoices.Models.VoiceServer();
                Assert.True(server.Connect());
                // Each name is VoiceName plus a space plus VoiceType, in the order of the
                // manifest's Voices array.
                Assert.Equal(new[] { "Ava Premium", "Anna Compact" }, server.Voices.Select(v => v.VoiceName + " " + v.VoiceType));
                Assert.Null(server.ErrorString);
            }
            // Removes the served folder once the server has been disposed.
            Directory.Delete(folder, true);
        }
    }
}
