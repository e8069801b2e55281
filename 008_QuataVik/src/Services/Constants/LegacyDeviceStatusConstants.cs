/*
 * Each value is a distinct power of two, so capabilities combine into one int with bitwise OR; for
 * example File | Clipboard = 1 | 4 = 5.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyDeviceStatusConstants
{
    public const int File = 1;
    public const int Clipboard = 4;
    public const int SearchTop = 8;
    public const int SearchAll = 16;
    public const int WebService = 32;
    public const int Exe = 2;
    public const int WinApi = 64;
}
