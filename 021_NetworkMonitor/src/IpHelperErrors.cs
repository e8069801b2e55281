/*
 * Win32 system error codes compared against the uint results of the IP Helper calls. The table
 * readers check Success, ErrorInsufficientBuffer and ErrorNoData, and turn other codes into
 * exceptions.
 */
namespace NetworkMonitor
{
    static class IpHelperErrors
    {
        internal const uint Success = 0;
        internal const uint ErrorInvalidFunction = 1;
        internal const uint ErrorNoSuchDevice = 2;
        internal const uint ErrorInvalidData = 13;
        internal const uint ErrorInvalidParameter = 87;
        internal const uint ErrorBufferOverflow = 111;
        internal const uint ErrorInsufficientBuffer = 122;
        internal const uint ErrorNoData = 232;
        internal const uint Pending = 997;
        internal const uint ErrorNotFound = 1168;
    }
}
