namespace QuataVik.Services.Abstractions;

/// <summary>
/// Exposes the main server address resolved for the current session.
/// </summary>
public interface ILegacyMainServerProvider
{
    string CurrentMainServer { get; }
}
