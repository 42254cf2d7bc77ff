using System.Runtime.InteropServices;

namespace SeamlessUpdater.ProxyStub.Interop
{
    /// <summary>What the product's updater calls: update a component to a version from a file service.</summary>
    [ComVisible(true), Guid("5B0C43B1-7E5C-4E0B-9D7A-3F2A61C4E101"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUpdater
    {
        void Update(string uri, string component, string version, IClientCallbacks callback, int timeout, int segmentSize);
    }

    /// <summary>How the updater reports to, and asks, its caller.</summary>
    [ComVisible(true), Guid("5B0C43B1-7E5C-4E0B-9D7A-3F2A61C4E102"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientCallbacks
    {
        void UpdateStarting(string component);

        void UpdateComplete(string component, string version, string uri, int segmentSize, int timeout, string duration, string identifiers, sbyte success);

        /// <summary>Maps a remote file directory of a channel to the local folder that holds those files (empty: not installed here).</summary>
        void Resolve(string component, string channel, string directory, ref string local);
    }
}
