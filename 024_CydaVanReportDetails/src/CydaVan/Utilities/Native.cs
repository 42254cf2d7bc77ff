/*
 * Declares two entry points in PelleRio.dll, each taking a file name marshalled as a wide string
 * and returning a bool.
 */
namespace CydaVan.Utilities;
using System.Runtime.InteropServices;

internal static class Native
{
    [DllImport("PelleRio.dll")]
    public static extern bool GatherProcessDetails([MarshalAs(UnmanagedType.LPWStr)] string fileName);

    [DllImport("PelleRio.dll")]
    public static extern bool GatherKernelStreamingDetails([MarshalAs(UnmanagedType.LPWStr)] string fileName);
}
