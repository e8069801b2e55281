/*
 * Keeps one session record per slot in memory and mirrors the most recently applied one into the
 * active fields and the API helper. The Daemon and S3 slots persist to the registry under separate
 * user and token keys but share one URL key. Ephemeral lives only in memory. A slot missing from
 * memory is loaded from the registry when it is used. Logout drops every cached slot and can also
 * blank both persisted slots.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Session;

/// <summary>
/// Provides the in-memory session state shared by the service components.
/// </summary>
internal sealed class SessionStateService : ISessionStateService
{
    private const string RegistryPath = @"Software\Torterex\Propojka";
    private const string DaemonApiCoreUrlKey = "ApiCoreUrl";
    private const string DaemonUserIdKey = "idUser";
    private const string DaemonBearerTokenKey = "BearerToken";
    private const string DaemonRefreshTokenKey = "RefreshToken";
    /// <summary>
    /// Read only as a fallback for the S3 URL when the shared URL key is blank.
    /// </summary>
    private const string LegacyS3ApiCoreUrlKey = "S3_ApiCoreUrl";
    private const string S3UserIdKey = "S3_idUser";
    private const string S3BearerTokenKey = "S3_BearerToken";
    private const string S3RefreshTokenKey = "S3_RefreshToken";

    private readonly IApiCoreHelper _apiCoreHelper;
    private readonly IRegistryStore _registryStore;
    private readonly object _gate = new();
    /// <summary>
    /// Per-slot cache. The fields below hold a copy of whichever slot was last applied.
    /// </summary>
    private readonly Dictionary<SessionSlot, SlotSession> _slotSessions = new();

    private Guid _userId;
    private string _apiCoreUrl = string.Empty;
    private string _bearerToken = string.Empty;
    private string _refreshToken = string.Empty;
    private DateTimeOffset? _bearerExpiresAtUtc;

    /// <summary>
    /// Initializes a new instance of the <see cref="SessionStateService"/> class.
    /// </summary>
    /// <param name="apiCoreHelper">The shared API core helper.</param>
    /// <param name="registryStore">The shared registry store.</param>
    public SessionStateService(IApiCoreHelper apiCoreHelper, IRegistryStore registryStore)
    {
        _apiCoreHelper = apiCoreHelper;
        _registryStore = registryStore;
    }

    /// <inheritdoc />
    public bool IsAuthenticated => _userId != Guid.Empty
        && !string.IsNullOrWhiteSpace(_apiCoreUrl)
        && !string.IsNullOrWhiteSpace(_bearerToken);

    /// <inheritdoc />
    public Guid UserId => _userId;

    /// <inheritdoc />
    public string ApiCoreUrl => _apiCoreUrl;

    /// <inheritdoc />
    public string BearerToken => _bearerToken;

    /// <inheritdoc />
    public string RefreshToken => _refreshToken;

    /// <inheritdoc />
    public DateTimeOffset? BearerExpiresAtUtc => _bearerExpiresAtUtc;

    /// <inheritdoc />
    public void Login(Guid userId, string apiCoreUrl, string bearerToken, string refreshToken, bool persistToRegistry = true)
    {
        Login(userId, apiCoreUrl, bearerToken, refreshToken, SessionSlot.Daemon, persistToRegistry);
    }

    /// <inheritdoc />
    public void Login(Guid userId, string apiCoreUrl, string bearerToken, string refreshToken, SessionSlot slot, bool persistToRegistry = true)
    {
        // Ephemeral never persists, whatever the flag says. The same value becomes the session's
        // IsRegistryBacked flag passed to the API helper.
        bool shouldPersist = slot != SessionSlot.Ephemeral && persistToRegistry;
        var session = BuildSession(userId, apiCoreUrl, bearerToken, refreshToken, shouldPersist);

        // Storing and activating happen together, so Login always switches the active session to
        // the given slot.
        lock (_gate)
        {
            _slotSessions[slot] = session;
            ApplyActiveSession(slot, session);
        }

        if (!shouldPersist)
        {
            return;
        }

        // The registry is written after the in-memory update and outside the lock. For S3 this
        // overwrites the shared URL key, changing the URL the Daemon slot reads back.
        var keys = GetRegistryKeys(slot);
        _registryStore.Set(RegistryPath, keys.Url, session.ApiCoreUrl);
        _registryStore.Set(RegistryPath, keys.User, session.UserId.ToString());
        _registryStore.Set(RegistryPath, keys.Bearer, session.BearerToken);
        _registryStore.Set(RegistryPath, keys.Refresh, session.RefreshToken);
    }

    /// <inheritdoc />
    public bool TryLoadFromRegistry()
    {
        return TryLoadFromRegistry(SessionSlot.Daemon);
    }

    /// <inheritdoc />
    public bool TryLoadFromRegistry(SessionSlot slot)
    {
        if (slot == SessionSlot.Ephemeral)
        {
            return false;
        }

        // A complete registry record replaces any cached entry for the slot and becomes active.
        if (!TryReadRegistrySession(slot, out var session))
        {
            return false;
        }

        lock (_gate)
        {
            _slotSessions[slot] = session;
            ApplyActiveSession(slot, session);
        }

        return true;
    }

    /// <inheritdoc />
    public bool TryUseSlot(SessionSlot slot)
    {
        lock (_gate)
        {
            // A cached entry wins. The registry is consulted only when the slot is absent from
            // memory, so later registry edits are ignored until a reload.
            if (_slotSessions.TryGetValue(slot, out var existing))
            {
                ApplyActiveSession(slot, existing);
                return true;
            }
        }

        if (slot != SessionSlot.Ephemeral)
        {
            return TryLoadFromRegistry(slot);
        }

        return false;
    }

    /// <inheritdoc />
    public bool HasSlot(SessionSlot slot)
    {
        lock (_gate)
        {
            if (_slotSessions.ContainsKey(slot))
            {
                return true;
            }
        }

        if (slot != SessionSlot.Ephemeral)
        {
            // This checks the registry without caching or activating anything. For S3 it can still
            // write the shared URL key as a side effect of the legacy fallback.
            return TryReadRegistrySession(slot, out _);
        }

        return false;
    }

    /// <inheritdoc />
    public bool IsBearerExpired(TimeSpan? skew = null)
    {
        // An unknown expiry counts as not expired. With the default one-minute skew and exp at
        // 12:00:00, the bearer counts as expired from 11:59:00.
        if (_bearerExpiresAtUtc is null)
        {
            return false;
        }

        var safeSkew = skew ?? TimeSpan.FromMinutes(1);
        return DateTimeOffset.UtcNow >= _bearerExpiresAtUtc.Value.Subtract(safeSkew);
    }

    /// <inheritdoc />
    public bool IsBearerNearExpiry(TimeSpan threshold)
    {
        if (_bearerExpiresAtUtc is null)
        {
            return false;
        }

        // Same test with a required threshold. A zero threshold reports true from the exact expiry
        // moment.
        return DateTimeOffset.UtcNow >= _bearerExpiresAtUtc.Value.Subtract(threshold);
    }

    /// <inheritdoc />
    public void Logout(bool clearRegistry = false)
    {
        lock (_gate)
        {
            // Every slot is dropped, Ephemeral included. The registry is left alone unless
            // clearRegistry is set.
            _slotSessions.Clear();
            _userId = Guid.Empty;
            _apiCoreUrl = string.Empty;
            _bearerToken = string.Empty;
            _refreshToken = string.Empty;
            _bearerExpiresAtUtc = null;
        }

        if (!clearRegistry)
        {
            return;
        }

        // Only these two slots have registry keys. Clearing S3 blanks the shared URL key again.
        ClearRegistrySlot(SessionSlot.Daemon);
        ClearRegistrySlot(SessionSlot.S3);
    }

    /// <summary>
    /// IsRegistryBacked records whether the session was persisted or loaded from the registry, and
    /// it is forwarded to the API helper.
    /// </summary>
    private readonly record struct SlotSession(
        Guid UserId,
        string ApiCoreUrl,
        string BearerToken,
        string RefreshToken,
        DateTimeOffset? BearerExpiresAtUtc,
        bool IsRegistryBacked);

    /// <summary>
    /// The caller must hold _gate. Login, TryLoadFromRegistry and TryUseSlot each call it inside
    /// the lock.
    /// </summary>
    private void ApplyActiveSession(SessionSlot slot, SlotSession session)
    {
        _userId = session.UserId;
        _apiCoreUrl = session.ApiCoreUrl;
        _bearerToken = session.BearerToken;
        _refreshToken = session.RefreshToken;
        _bearerExpiresAtUtc = session.BearerExpiresAtUtc;

        _apiCoreHelper.SetSession(
            slot,
            session.UserId,
            session.BearerToken,
            session.RefreshToken,
            session.ApiCoreUrl,
            session.IsRegistryBacked);
    }

    private SlotSession BuildSession(
        Guid userId,
        string apiCoreUrl,
        string bearerToken,
        string refreshToken,
        bool isRegistryBacked)
    {
        // Only the URL is trimmed. Null tokens become empty, and the expiry is taken from the
        // bearer once, when the session is built.
        var normalizedApiCoreUrl = apiCoreUrl?.Trim() ?? string.Empty;
        var normalizedBearer = bearerToken ?? string.Empty;
        var normalizedRefresh = refreshToken ?? string.Empty;
        var exp = TryReadJwtExpiryUtc(normalizedBearer);

        return new SlotSession(
            userId,
            normalizedApiCoreUrl,
            normalizedBearer,
            normalizedRefresh,
            exp,
            isRegistryBacked);
    }

    private bool TryReadRegistrySession(SessionSlot slot, out SlotSession session)
    {
        session = default;
        if (slot == SessionSlot.Ephemeral)
        {
            return false;
        }

        var keys = GetRegistryKeys(slot);
        var apiCoreUrl = _registryStore.Get(RegistryPath, keys.Url);

        // For S3, a blank shared URL falls back to the legacy key.
        if (slot == SessionSlot.S3 && string.IsNullOrWhiteSpace(apiCoreUrl))
        {
            apiCoreUrl = _registryStore.Get(RegistryPath, LegacyS3ApiCoreUrlKey);
            if (!string.IsNullOrWhiteSpace(apiCoreUrl))
            {
                // Normalize legacy S3-specific URL into the common daemon API URL key.
                _registryStore.Set(RegistryPath, DaemonApiCoreUrlKey, apiCoreUrl);
            }
        }

        var userId = _registryStore.Get(RegistryPath, keys.User);
        var bearer = _registryStore.Get(RegistryPath, keys.Bearer);
        var refreshToken = _registryStore.Get(RegistryPath, keys.Refresh);

        // The refresh token is optional. The user id must parse as a GUID, and the URL and bearer
        // must be non-blank.
        if (!Guid.TryParse(userId, out Guid parsedUserId)
            || string.IsNullOrWhiteSpace(apiCoreUrl)
            || string.IsNullOrWhiteSpace(bearer))
        {
            return false;
        }

        session = BuildSession(parsedUserId, apiCoreUrl, bearer, refreshToken, isRegistryBacked: true);
        return true;
    }

    private void ClearRegistrySlot(SessionSlot slot)
    {
        var keys = GetRegistryKeys(slot);
        _registryStore.Set(RegistryPath, keys.Url, string.Empty);
        _registryStore.Set(RegistryPath, keys.User, string.Empty);
        _registryStore.Set(RegistryPath, keys.Bearer, string.Empty);
        _registryStore.Set(RegistryPath, keys.Refresh, string.Empty);
    }

    /// <summary>
    /// S3 reuses the Daemon URL key. Ephemeral throws, so every caller rules it out first.
    /// </summary>
    private static (string Url, string User, string Bearer, string Refresh) GetRegistryKeys(SessionSlot slot) => slot switch
    {
        SessionSlot.Daemon => (
            DaemonApiCoreUrlKey,
            DaemonUserIdKey,
            DaemonBearerTokenKey,
            DaemonRefreshTokenKey),
        SessionSlot.S3 => (
            DaemonApiCoreUrlKey,
            S3UserIdKey,
            S3BearerTokenKey,
            S3RefreshTokenKey),
        _ => throw new ArgumentOutOfRangeException(nameof(slot), slot, "Ephemeral slot is not persisted in registry.")
    };

    private static DateTimeOffset? TryReadJwtExpiryUtc(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
            return null;

        var parts = token.Split('.');
        if (parts.Length < 2)
            return null;

        try
        {
            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            byte[] bytes = Convert.FromBase64String(payload);
            // exp must be an integer JSON number. A fractional value fails TryGetInt64, and a
            // string value throws and is caught, so both yield null.
            using var doc = JsonDocument.Parse(bytes);
            if (!doc.RootElement.TryGetProperty("exp", out var expEl))
                return null;

            if (!expEl.TryGetInt64(out long expSeconds))
                return null;

            return DateTimeOffset.FromUnixTimeSeconds(expSeconds);
        }
        catch
        {
            return null;
        }
    }
}
