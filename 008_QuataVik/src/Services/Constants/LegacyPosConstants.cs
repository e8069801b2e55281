/*
 * POS timeouts in milliseconds: 5 s to receive and 10 s to connect.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyPosConstants
{
    internal const int ReceiveTimeoutMs = 5000;
    internal const int ConnectionTimeoutMs = 10000;
}
