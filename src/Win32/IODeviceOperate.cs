/*
 * Declares an empty internal class in the Win32 namespace.
 */
namespace Win32
{
    internal class IODeviceOperate
    {
    }
}
