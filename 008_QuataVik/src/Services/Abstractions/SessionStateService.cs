namespace QuataVik.Services.Abstractions;

/// <summary>
/// Runtime session state for the loaded Api.Core token.
/// Reads of Bearer/Refresh/ExpiresAt delegate to the active slot.
/// </summary>
public interface ISessionStateService
{
    /// <summary>
    /// These values come from the active slot, so switching slots changes them.
    /// </summary>
    bool IsAuthenticated { get; }
    Guid UserId { get; }
    string ApiCoreUrl { get; }
    string BearerToken { get; }
    string RefreshToken { get; }
    DateTimeOffset? BearerExpiresAtUtc { get; }

    /// <summary>
    /// Overload without a slot; persistToRegistry controls whether the session is saved.
    /// </summary>
    void Login(Guid userId, string apiCoreUrl, string bearerToken, string refreshToken, bool persistToRegistry = true);
    void Login(Guid userId, string apiCoreUrl, string bearerToken, string refreshToken, SessionSlot slot, bool persistToRegistry = true);

    /// <summary>Loads main slot session from HKCU (legacy default).</summary>
    bool TryLoadFromRegistry();

    /// <summary>Loads a specific slot from profile secret JSON (Profile) or HKCU (Main).</summary>
    bool TryLoadFromRegistry(SessionSlot slot);

    /// <summary>Promotes a slot to active state without re-saving (used after a profile-driven refresh).</summary>
    bool TryUseSlot(SessionSlot slot);

    bool HasSlot(SessionSlot slot);

    /// <summary>
    /// skew widens the expiry check; null uses the implementation's default.
    /// </summary>
    bool IsBearerExpired(TimeSpan? skew = null);
    /// <summary>
    /// True when the bearer expires within threshold, so refresh can happen before it lapses.
    /// </summary>
    bool IsBearerNearExpiry(TimeSpan threshold);

    /// <summary>
    /// Registry data is kept unless clearRegistry is true.
    /// </summary>
    void Logout(bool clearRegistry = false);
}
