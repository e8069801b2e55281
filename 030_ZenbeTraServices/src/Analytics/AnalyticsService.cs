using ZenbeTra.Logging;

namespace ZenbeTra.Services.Analytics;

/// <summary>
/// Keeps the usage reports in the log: the analytics server they went to is not part of this
/// tree, so nothing leaves the machine.
/// </summary>
public class AnalyticsService : IAnalyticsService
{
    private string _currentView;

    public void ReportEnterView(string viewName, bool isMain)
    {
        _currentView = viewName;
        Log.Info("Analytics: enter view {0} (main: {1})", viewName, isMain);
    }

    public void ReportExitView() => Log.Info("Analytics: exit view {0}", _currentView);

    public void SendViewData() => Log.Info("Analytics: view data, current view {0}", _currentView);

    public void SendSessionLogin(double sessionHours, string userType, string language)
        => Log.Info("Analytics: session of {0:F2} h, user {1}, language {2}", sessionHours, userType, language);

    public void RefreshInstanceToken() => Log.Info("Analytics: instance token refreshed");

    public void SendDeviceData(ZenbeTra.Models.User user)
        => Log.Info("Analytics: user {0} has {1} devices", user?.Id, user?.Devices?.Count ?? 0);

    public void SendTimeValidationToken(string userType, string language, DateTime lastLogin, DateTime now)
        => Log.Info("Analytics: token of user {0} ({1}) refused, last valid login {2:o}, now {3:o}", userType, language, lastLogin, now);

    public void AddDisconnection(ZenbeTra.Models.Enums.Connection connection, Enum.DisconnectionType type)
        => Log.Info("Analytics: {0} connection ended ({1})", connection, type);

    private readonly string _userId = Guid.NewGuid().ToString();

    public string GetUserId() => _userId;

    public void SendTimeRelayOrP2pInfo(string userType, string language, VideoUsageTelemetry telemetry)
        => Log.Info("Analytics: user {0} ({1}, {2}) video relay {3} sessions {4:F1} min, P2P {5} sessions {6:F1} min",
            telemetry.UserId, userType, language, telemetry.RelaySessions, telemetry.RelayMinutes, telemetry.P2PSessions, telemetry.P2PMinutes);

    public void SendActionInfo(Models.Views view, Models.Interaction interaction, string userGuid)
        => Log.Info("Analytics: user {0} used {1} in view {2}", userGuid, interaction, view);
}
