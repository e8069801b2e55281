/*
 * Sets up the session at startup from launch data. It picks a slot and persistence mode from the
 * run mode, then reads the token, user id and API URL either from structured API-core arguments or
 * from quoted attributes in raw text. The session is then configured either from API-core bearer
 * and refresh tokens or by exchanging the startup token through the context's legacy JsAuth call,
 * with the raw token as fallback. After configuring, it asks the S3 repair service to ensure an S3
 * session. Incomplete data or a non-Guid user id falls back to a registry restore, and every
 * exception is logged and swallowed.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NLog;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacySessionStartupOrchestrator : ILegacySessionStartupOrchestrator
{
    private readonly IAuthBootstrapService _authBootstrapService;
    private readonly ISessionStateService _sessionStateService;
    private readonly ILegacyOptions _legacyOptions;
    private readonly IS3SessionRepairService _s3SessionRepairService;

    public LegacySessionStartupOrchestrator(
        IAuthBootstrapService authBootstrapService,
        ISessionStateService sessionStateService,
        ILegacyOptions legacyOptions,
        IS3SessionRepairService s3SessionRepairService)
    {
        _authBootstrapService = authBootstrapService;
        _sessionStateService = sessionStateService;
        _legacyOptions = legacyOptions;
        _s3SessionRepairService = s3SessionRepairService;
    }

    public async Task TryInitializeAsync(LegacySessionStartupContext context)
    {
        try
        {
            // The target is resolved first so that every fallback below uses the same slot and
            // persistence setting.
            var bootstrapTarget = ResolveBootstrapTarget(context.MainData.BMode);
            if (!TryExtractSessionParams(context.MainData, out var token, out var idUser, out var apiCoreUrl))
            {
                TryRestoreSessionFromRegistry(context, bootstrapTarget);
                return;
            }

            // This override replaces the extracted URL before the emptiness check, so with the
            // option on, a missing URL no longer forces a registry fallback.
            if (_legacyOptions.UseLocalApiCore)
            {
                apiCoreUrl = "https://localhost:44348/api/";
            }

            // A missing attribute comes back from extraction as an empty string, so any one absent
            // value of the three lands here.
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(idUser) || string.IsNullOrEmpty(apiCoreUrl))
            {
                TryRestoreSessionFromRegistry(context, bootstrapTarget);
                return;
            }

            // A value such as "abc" fails to parse. It is logged with the raw text and handled
            // like incomplete data.
            if (!Guid.TryParse(idUser, out var parsedUserId))
            {
                context.LogError($"Failed to parse user id '{idUser}'.");
                TryRestoreSessionFromRegistry(context, bootstrapTarget);
                return;
            }

            // The API-core path takes its tokens from ApiCoreArgs.Auth. Only the legacy path uses
            // the extracted token.
            if (context.MainData.IsApiCore)
            {
                await InitApiCoreAuthAsync(
                    context,
                    context.MainData,
                    parsedUserId,
                    idUser,
                    apiCoreUrl,
                    bootstrapTarget);
                return;
            }

            await InitLegacyAuthAsync(
                context,
                token,
                parsedUserId,
                idUser,
                apiCoreUrl,
                bootstrapTarget);
        }
        catch (Exception ex)
        {
            context.LogError($"Failed to initialize session from startup args: {ex.Message}");
        }
    }

    private void TryRestoreSessionFromRegistry(LegacySessionStartupContext context, SessionBootstrapTarget bootstrapTarget)
    {
        // Given ResolveBootstrapTarget, only ProcessAgentSetup yields a persisted, non-ephemeral
        // target. Every other mode just logs a warning here.
        if (!bootstrapTarget.PersistToRegistry || bootstrapTarget.Slot == SessionSlot.Ephemeral)
        {
            context.LogWarn("Startup args did not contain complete session data and ephemeral command mode does not allow registry fallback.");
            return;
        }

        // The load result decides the log level only. Either way the caller returns without
        // configuring a session.
        if (_sessionStateService.TryLoadFromRegistry(bootstrapTarget.Slot))
        {
            context.LogInfo($"Session restored from registry fallback for slot {bootstrapTarget.Slot}.");
            return;
        }

        context.LogWarn($"Startup args did not contain complete session data and registry fallback was unavailable for slot {bootstrapTarget.Slot}.");
    }

    private async Task InitApiCoreAuthAsync(
        LegacySessionStartupContext context,
        Data mainData,
        Guid parsedUserId,
        string idUser,
        string apiCoreUrl,
        SessionBootstrapTarget bootstrapTarget)
    {
        // If the API-core flag is set but ApiCoreArgs is null, extraction used the raw-text path,
        // and auth is null here. That logs an error and leaves the session unconfigured.
        var auth = mainData.ApiCoreArgs?.Auth;
        if (auth == null)
        {
            context.LogError("ApiCore auth arguments are missing for ApiCore startup flow.");
            return;
        }

        context.LogInfo($"Used auth from uri - new apicore way. slot={bootstrapTarget.Slot} persistToRegistry={bootstrapTarget.PersistToRegistry}");
        // NLog's global diagnostics context carries the user id into later log entries, and it is
        // set before the session is configured.
        GlobalDiagnosticsContext.Set("UserId", idUser);
        _authBootstrapService.ConfigureSession(
            parsedUserId,
            apiCoreUrl,
            auth.Bt,
            auth.Rt,
            bootstrapTarget.Slot,
            bootstrapTarget.PersistToRegistry);
        await TryRepairS3AfterSessionConfiguredAsync(bootstrapTarget.Slot);

        // A bearer within five minutes of expiry only produces a warning. No refresh is attempted
        // here.
        if (_sessionStateService.IsBearerNearExpiry(TimeSpan.FromMinutes(5)))
        {
            context.LogWarn("Session bearer token is close to expiration.");
        }

        await Task.CompletedTask;
    }

    private async Task InitLegacyAuthAsync(
        LegacySessionStartupContext context,
        string token,
        Guid parsedUserId,
        string idUser,
        string apiCoreUrl,
        SessionBootstrapTarget bootstrapTarget)
    {
        try
        {
            // The returned flag and token are checked together below. A success flag with a null
            // token is treated as failure.
            var (success, jsonWebToken) = await context.LegacyJsAuthAsync(token, parsedUserId);
            GlobalDiagnosticsContext.Set("UserId", idUser);

            if (success && jsonWebToken != null)
            {
                _authBootstrapService.ConfigureSession(
                    parsedUserId,
                    apiCoreUrl,
                    jsonWebToken.BearerToken,
                    jsonWebToken.RefreshToken,
                    bootstrapTarget.Slot,
                    bootstrapTarget.PersistToRegistry);
                await TryRepairS3AfterSessionConfiguredAsync(bootstrapTarget.Slot);
                context.LogInfo("JsAuth succeeded, token acquired.");
                if (_sessionStateService.IsBearerNearExpiry(TimeSpan.FromMinutes(5)))
                {
                    context.LogWarn("Session bearer token is close to expiration.");
                }
            }
            else
            {
                // On failure, the raw startup token becomes the bearer and the refresh token is
                // empty, so the session still starts.
                context.LogInfo("JsAuth failed.");
                _authBootstrapService.ConfigureSession(
                    parsedUserId,
                    apiCoreUrl,
                    token,
                    string.Empty,
                    bootstrapTarget.Slot,
                    bootstrapTarget.PersistToRegistry);
                await TryRepairS3AfterSessionConfiguredAsync(bootstrapTarget.Slot);
                context.LogWarn("Configured session from startup token fallback after JsAuth failure.");
            }
        }
        catch (Exception ex)
        {
            // An exception from the success branch's ConfigureSession or S3 repair also lands
            // here. It reconfigures the session with the raw token and an empty refresh token.
            context.LogInfo($"JsAuth failed: {ex.Message}");
            _authBootstrapService.ConfigureSession(
                parsedUserId,
                apiCoreUrl,
                token,
                string.Empty,
                bootstrapTarget.Slot,
                bootstrapTarget.PersistToRegistry);
            await TryRepairS3AfterSessionConfiguredAsync(bootstrapTarget.Slot);
            context.LogWarn("Configured session from startup token fallback after JsAuth exception.");
        }
    }

    /// <summary>
    /// The slots reaching here come only from ResolveBootstrapTarget, which yields Daemon or
    /// Ephemeral. The S3 early return is therefore not hit by this class.
    /// </summary>
    private async Task TryRepairS3AfterSessionConfiguredAsync(SessionSlot sourceSlot)
    {
        if (sourceSlot == SessionSlot.S3)
        {
            return;
        }

        // Passes the source slot, a default second argument, and a flag that is true only for the
        // Daemon slot.
        await _s3SessionRepairService.EnsureS3SessionAsync(
            sourceSlot,
            default,
            sourceSlot == SessionSlot.Daemon);
    }

    /// <summary>
    /// ProcessAgentSetup maps to a persisted Daemon slot. ProcessS3Setup and every other mode map
    /// to an unpersisted Ephemeral slot.
    /// </summary>
    private static SessionBootstrapTarget ResolveBootstrapTarget(ModeFlag mode)
    {
        return mode switch
        {
            ModeFlag.ProcessAgentSetup => new SessionBootstrapTarget(SessionSlot.Daemon, PersistToRegistry: true),
            ModeFlag.ProcessS3Setup => new SessionBootstrapTarget(SessionSlot.Ephemeral, PersistToRegistry: false),
            _ => new SessionBootstrapTarget(SessionSlot.Ephemeral, PersistToRegistry: false)
        };
    }

    /// <summary>
    /// Being a readonly record struct, it is copied by value and compared by its two fields.
    /// </summary>
    private readonly record struct SessionBootstrapTarget(SessionSlot Slot, bool PersistToRegistry);

    /// <summary>
    /// Both paths return true, so callers rely on the emptiness and Guid checks. On the API-core
    /// path, Auth.Bt is read without a null check on Auth.
    /// </summary>
    private static bool TryExtractSessionParams(Data mainData, out string token, out string idUser, out string apiCoreUrl)
    {
        token = string.Empty;
        idUser = string.Empty;
        apiCoreUrl = string.Empty;

        if (mainData.IsApiCore && mainData.ApiCoreArgs != null)
        {
            token = mainData.ApiCoreArgs.Auth.Bt;
            idUser = mainData.ApiCoreArgs.IdUser;
            apiCoreUrl = mainData.ApiCoreArgs.Url;
            return true;
        }

        // A null DataText becomes empty because Regex.Match throws on null input.
        var text = mainData.DataText ?? string.Empty;
        // Each pattern takes the first name="value" pair, case-sensitively. For example,
        // token="abc" gives abc. When there is no match, Groups[1].Value is an empty string.
        token = Regex.Match(text, "token=\\\"([^\\\"]*)\\\"").Groups[1].Value;
        idUser = Regex.Match(text, "idUser=\\\"([^\\\"]*)\\\"").Groups[1].Value;
        apiCoreUrl = Regex.Match(text, "APICoreUrl=\\\"([^\\\"]*)\\\"").Groups[1].Value;
        return true;
    }
}
