/*
 * Runs a command-line update of one component and maps its outcome to an exit code. Update builds
 * an Updater and passes it the service URI, component, version and a PrintingCallbacks bound to
 * the local folder. During the run the updater calls back into PrintingCallbacks, which prints
 * starts and completions and answers each Resolve with a local path.
 */
using System;
using System.IO;
using SeamlessUpdater.Core;
using SeamlessUpdater.ProxyStub.Interop;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>The product updater's side: resolves each remote file directory to a folder below the local folder.</summary>
        private sealed class PrintingCallbacks(string localFolder) : IClientCallbacks
        {
            public void UpdateStarting(string component) => Console.WriteLine($"UpdateStarting {component}");

            public void UpdateComplete(string component, string version, string uri, int segmentSize, int timeout, string duration, string identifiers, sbyte success) =>
                Console.WriteLine($"UpdateComplete {component} {version} {uri} revisions [{identifiers}] success {success}");

            public void Resolve(string component, string channel, string directory, ref string local)
            {
                // The answer goes back through the ref parameter. Path.Combine returns directory
                // alone when it is rooted, so only a relative directory lands below localFolder.
                local = Path.Combine(localFolder, directory);
                Console.WriteLine($"Resolve {component} {channel}/{directory} -> {local}");
            }
        }

        /// <summary>examples -- update &lt;serviceUrl&gt; &lt;component&gt; &lt;version&gt; &lt;localFolder&gt; [segmentSize]</summary>
        private static int Update(string[] input)
        {
            using var updater = new Updater();
            // segmentSize defaults to 1024 * 1024 = 1048576. A non-numeric fifth argument makes
            // int.Parse throw.
            int segmentSize = input.Length > 4 ? int.Parse(input[4]) : 1024 * 1024;
            bool updated = updater.Update(new Uri(input[0]), input[1], input[2], new PrintingCallbacks(input[3]), 30000, segmentSize);
            Console.WriteLine(updated ? "updated" : "update failed");
            return updated ? 0 : 1;
        }
    }
}
