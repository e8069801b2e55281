namespace ZenbeTra.Services.Analytics.Enum;

/// <summary>
/// The desktop platforms the app reports (analytics, feedback).
/// </summary>
public enum PlataformEnum
{
    Windows,
    Linux,
    Mac
}
