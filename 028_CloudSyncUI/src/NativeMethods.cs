/*
 * Declares an internal class with no members in the CloudSyncUI namespace.
 */
namespace CloudSyncUI
{
    internal class NativeMethods
    {
    }
}
