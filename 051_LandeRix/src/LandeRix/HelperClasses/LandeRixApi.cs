namespace LandeRix.HelperClasses;

/// <summary>
/// The cloud account session. This build holds no sign-in to the cloud service, so the session
/// stays logged out and the installation filters are not applied.
/// </summary>
public static class LandeRixApi
{
    private static bool _loggedIn;

    public static bool GetLoggedInStatus() => _loggedIn;
}
