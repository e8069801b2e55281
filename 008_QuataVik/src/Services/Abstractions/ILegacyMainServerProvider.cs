namespace QuataVik.Services.Abstractions;

/// <summary>
/// Provides the legacy main server used by local-resource and login flows.
/// The source of truth stays in settings file parsing; callers consume this
/// neutral runtime value instead of duplicating parsing logic.
/// </summary>
internal interface ILegacyMainServerProvider
{
    /// <summary>
    /// Read on access, so callers see the value from the current settings instead of caching it.
    /// </summary>
    string CurrentMainServer { get; }
}
