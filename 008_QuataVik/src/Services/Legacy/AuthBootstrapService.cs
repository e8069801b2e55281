/*
 * Hands the user id, API base URL, both tokens, slot and persistence flag to the session state
 * service to log the user in. It then logs only the slot and persistence choice, not the tokens.
 */
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Legacy;

internal sealed class AuthBootstrapService(ISessionStateService sessionStateService) : IAuthBootstrapService
{
    public void ConfigureSession(
        Guid idUser,
        string apiCoreUrl,
        string bearerToken,
        string refreshToken,
        SessionSlot slot,
        bool persistToRegistry)
    {
        sessionStateService.Login(idUser, apiCoreUrl, bearerToken, refreshToken, slot, persistToRegistry);
        Log.Info("Session configured. Slot={SessionSlot} PersistToRegistry={PersistToRegistry}", slot, persistToRegistry);
    }

    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());
}
