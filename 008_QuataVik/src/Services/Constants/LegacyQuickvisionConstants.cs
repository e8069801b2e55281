/*
 * Window class names, link command tokens, patient field keys and timeouts for talking to another
 * application's windows through Win32.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyQuickvisionConstants
{
    internal const string MainWindowClass = "JULIE";
    internal const string LinkWindowClass = "MjLinkWndClass";
    /// <summary>
    /// Timeouts in milliseconds: WinApiTimeoutMs is 20 s and WinApiWaitMs is 2 s.
    /// </summary>
    internal const int WinApiTimeoutMs = 20000;
    internal const string LinkInit = "ALINK";
    internal const string LinkPatient = "PA";
    internal const string DataId = "ID";
    internal const string DataFirstname = "FIRSTNAME";
    internal const string DataLastname = "LASTNAME";
    internal const string DataBirthdate = "BIRTHDATE";
    internal const int WinApiWaitMs = 2000;
}
