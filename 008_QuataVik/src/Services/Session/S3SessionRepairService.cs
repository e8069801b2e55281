/*
 * Makes sure the S3 slot holds usable credentials. When the stored S3 values are incomplete or the
 * bearer expires within a minute, it asks the auth endpoint, through the source slot's session,
 * for fresh tokens. It takes the user id from the bearer's JWT payload and logs the S3 slot in
 * with persistence. A single-entry semaphore serialises runs. Each failure inside the gate writes
 * a pending flag and a reason to the registry, and success clears them. The source slot is made
 * active again at the end, because logging into S3 switches the active session.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Session;

// Cross-session self-heal:
// 1) detect missing/expired app session on S3 slot
// 2) if source session is available, reuse its credentials
// 3) persist repair pending state in the registry on failure
internal sealed class S3SessionRepairService : IS3SessionRepairService
{
    private const string RegistryPath = @"Software\Torterex\Propojka";
    private const string PendingFlagKey = "S3_RepairPending";
    private const string PendingReasonKey = "S3_RepairPendingReason";
    private const string GetCompanyApiAuthEndpoint = "PropojkaRequest/GetCompanyApiAuth";

    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    private readonly IApiCoreHelper apiCoreHelper;
    private readonly ISessionStateService sessionStateService;
    private readonly IRegistryStore registryStore;
    private readonly SemaphoreSlim repairGate = new(1, 1);

    public S3SessionRepairService(
        IApiCoreHelper apiCoreHelper,
        ISessionStateService sessionStateService,
        IRegistryStore registryStore)
    {
        this.apiCoreHelper = apiCoreHelper;
        this.sessionStateService = sessionStateService;
        this.registryStore = registryStore;
    }

    /// <summary>
    /// Writes "1" and the reason. ClearRepairPending blanks both values with empty strings instead
    /// of deleting them.
    /// </summary>
    public void MarkRepairPending(string reason)
    {
        registryStore.Set(RegistryPath, PendingFlagKey, "1");
        registryStore.Set(RegistryPath, PendingReasonKey, reason);
        Log.Warn("event=s3_session_repair.pending_set reason={Reason}", reason);
    }

    public async Task<bool> EnsureS3SessionAsync(SessionSlot sourceSlot, CancellationToken cancellationToken = default, bool force = false)
    {
        // The wait sits outside the try, so cancellation while waiting propagates instead of
        // returning false. Release then runs only after the gate was actually acquired.
        await repairGate.WaitAsync(cancellationToken);
        try
        {
            // A usable S3 slot short-circuits unless force is set: the stored session is loaded
            // (a later start has it only stored), the source slot is selected again, and any
            // leftover pending flag is cleared.
            if (!force && IsS3SlotUsable())
            {
                sessionStateService.TryLoadFromRegistry(SessionSlot.S3);
                sessionStateService.TryUseSlot(sourceSlot);
                ClearRepairPending();
                return true;
            }

            // HasSlot may answer from the registry. TryUseSlot makes the source session active,
            // which is what ApiCoreUrl reads next.
            if (!sessionStateService.HasSlot(sourceSlot) || !sessionStateService.TryUseSlot(sourceSlot))
            {
                MarkRepairPending($"missing_source_{sourceSlot}");
                return false;
            }

            // The S3 slot is logged in with the source slot's URL. Both slots persist their URL
            // under the same registry key.
            string sourceApiUrl = sessionStateService.ApiCoreUrl;
            Log.Info("event=s3_session_repair.attempt sourceSlot={SourceSlot}", sourceSlot);

            var auth = await apiCoreHelper.CallJsonAsync<CompanyApiAuthDto>(
                HttpMethod.Get,
                GetCompanyApiAuthEndpoint,
                sourceSlot,
                cancellationToken: cancellationToken);

            // The DTO defaults to empty strings, but an explicit JSON null can still set a token
            // to null. IsNullOrWhiteSpace covers both cases.
            if (auth == null || string.IsNullOrWhiteSpace(auth.Bt) || string.IsNullOrWhiteSpace(auth.Rt))
            {
                MarkRepairPending($"empty_auth_{sourceSlot}");
                return false;
            }

            // Guid.Empty is the "not found" result, covering an unreadable payload, no matching
            // claim, or no claim that parses as a GUID.
            Guid userId = TryExtractUserIdFromJwt(auth.Bt);

            if (userId == Guid.Empty)
            {
                MarkRepairPending($"missing_api_account_user_{sourceSlot}");
                return false;
            }

            // This switches the active session to S3 and writes its keys, which is why the source
            // slot is selected again below.
            sessionStateService.Login(
                userId,
                sourceApiUrl,
                auth.Bt,
                auth.Rt,
                SessionSlot.S3,
                persistToRegistry: true);

            ClearRepairPending();
            sessionStateService.TryUseSlot(sourceSlot);
            Log.Info("event=s3_session_repair.success sourceSlot={SourceSlot}", sourceSlot);
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions from the API call or the session updates, including cancellation, are
            // reported as false with a pending reason.
            MarkRepairPending($"exception_{sourceSlot}");
            Log.Warn(ex, "event=s3_session_repair.failed sourceSlot={SourceSlot}", sourceSlot);
            return false;
        }
        finally
        {
            repairGate.Release();
        }
    }

    /// <summary>
    /// Reads the persisted S3 values directly. Usable requires a URL, a GUID user id, a bearer and
    /// a refresh token. A bearer whose expiry cannot be read counts as usable. Otherwise it must be
    /// more than one minute before exp: with exp at 12:00:00, the slot is usable only until just
    /// before 11:59:00.
    /// </summary>
    private bool IsS3SlotUsable()
    {
        string apiCoreUrl = registryStore.Get(RegistryPath, "ApiCoreUrl");
        string userId = registryStore.Get(RegistryPath, "S3_idUser");
        string bearer = registryStore.Get(RegistryPath, "S3_BearerToken");
        string refreshToken = registryStore.Get(RegistryPath, "S3_RefreshToken");

        if (string.IsNullOrWhiteSpace(apiCoreUrl)
            || !Guid.TryParse(userId, out _)
            || string.IsNullOrWhiteSpace(bearer)
            || string.IsNullOrWhiteSpace(refreshToken))
        {
            return false;
        }

        var exp = TryReadJwtExpiryUtc(bearer);
        return !exp.HasValue || DateTimeOffset.UtcNow < exp.Value.Subtract(TimeSpan.FromMinutes(1));
    }

    private void ClearRepairPending()
    {
        registryStore.Set(RegistryPath, PendingFlagKey, string.Empty);
        registryStore.Set(RegistryPath, PendingReasonKey, string.Empty);
    }

    private static Guid TryExtractUserIdFromJwt(string token)
    {
        var payload = TryReadJwtPayload(token);
        if (payload is null)
            return Guid.Empty;

        // Claim names are tried in this order, and the first value that parses as a GUID wins. A
        // non-GUID value falls through to the next name.
        string[] keys = { "UserId", "UserID", "idUser", "userid" };
        foreach (var key in keys)
        {
            if (!payload.TryGetValue(key, out var raw))
                continue;

            if (Guid.TryParse(raw?.ToString(), out Guid id))
                return id;
        }

        return Guid.Empty;
    }

    private static DateTimeOffset? TryReadJwtExpiryUtc(string token)
    {
        var payload = TryReadJwtPayload(token);
        if (payload is null || !payload.TryGetValue("exp", out var expRaw))
            return null;

        // The value is parsed from its string form, so a fractional exp fails here and is treated
        // as no expiry.
        if (!long.TryParse(expRaw?.ToString(), out long expSeconds))
            return null;

        return DateTimeOffset.FromUnixTimeSeconds(expSeconds);
    }

    private static Dictionary<string, object>? TryReadJwtPayload(string token)
    {
        string[] parts = token.Split('.');
        if (parts.Length < 2)
            return null;

        try
        {
            // Converts base64url to standard base64 and restores padding. A 10-character segment
            // gets (4 - 2) % 4 = 2 '=' characters, and an 8-character segment gets (4 - 0) % 4 =
            // 0.
            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            byte[] bytes = Convert.FromBase64String(payload);
            string json = Encoding.UTF8.GetString(bytes);
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }
        catch
        {
            // Any decoding or JSON failure yields null, which callers treat as "no claim".
            return null;
        }
    }

    /// <summary>
    /// Maps the endpoint's "bt" and "rt" fields to the bearer and refresh tokens.
    /// </summary>
    private sealed class CompanyApiAuthDto
    {
        [JsonProperty("bt")]
        public string Bt { get; set; } = string.Empty;

        [JsonProperty("rt")]
        public string Rt { get; set; } = string.Empty;
    }
}
