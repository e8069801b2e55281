namespace ZenbeTra.Services.Analytics;

/// <summary>
/// Usage reports of the app: views entered and left, sessions.
/// </summary>
public interface IAnalyticsService
{
    /// <summary>A view was opened; isMain tells a main view from a modal one.</summary>
    void ReportEnterView(string viewName, bool isMain);

    void ReportExitView();

    void SendViewData();

    void SendSessionLogin(double sessionHours, string userType, string language);

    void RefreshInstanceToken();

    void SendDeviceData(ZenbeTra.Models.User user);

    /// <summary>Token renewal was refused; the last valid login and now.</summary>
    void SendTimeValidationToken(string userType, string language, DateTime lastLogin, DateTime now);

    /// <summary>A device connection of the given kind ended.</summary>
    void AddDisconnection(ZenbeTra.Models.Enums.Connection connection, Enum.DisconnectionType type);

    /// <summary>The id the reports are sent under.</summary>
    string GetUserId();

    /// <summary>Video watched through the relay or P2P (DeviceService's session report).</summary>
    void SendTimeRelayOrP2pInfo(string userType, string language, VideoUsageTelemetry telemetry);

    /// <summary>The user (their analytics id) used a control of a view, e.g. the tile's stream button.</summary>
    void SendActionInfo(Models.Views view, Models.Interaction interaction, string userGuid);
}
