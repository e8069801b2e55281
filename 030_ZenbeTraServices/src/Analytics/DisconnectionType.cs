namespace ZenbeTra.Services.Analytics.Enum;

/// <summary>Why a device connection ended (analytics).</summary>
public enum DisconnectionType
{
    User,
    Network,
    Device
}
