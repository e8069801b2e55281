using TA.OS.Abstractions.Exceptions;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.Abstractions.Models.Auth;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.PerformCommands.Abstractions;

namespace TA.OS.AutoSign.Services;

/// <summary>
/// One organisation's run: its ids, the worker's token and its session token, which is got by
/// certificate login when there is none or a refresh is asked for.
/// </summary>
public class PerformCommandsArgs : IPerformCommandsArgs
{
    private readonly IOSAuthService _authService;
    private readonly OrgData _orgData;

    public PerformCommandsArgs(IOSAuthService authService, OrgData orgData, CancellationToken cancellationToken)
    {
        _authService = authService;
        _orgData = orgData;
        CancellationToken = cancellationToken;
    }

    public Guid OsAbonentId => _orgData.OSAbonentId;

    public Guid OrgId => _orgData.Id;

    public CancellationToken CancellationToken { get; }

    public async Task<string> GetToken(bool refreshRequired)
    {
        if (!refreshRequired && !string.IsNullOrEmpty(_orgData.AccessToken))
        {
            return _orgData.AccessToken;
        }

        var result = await _authService.AuthByCert(_orgData.OSAbonentId,
            new CertToAuthInfo { Thumb = _orgData.Cert.Thumb, Body = _orgData.Cert.Body }, CancellationToken);
        if (!result.CanTokenUse)
        {
            throw new OSCertAutException($"Не удалось авторизоваться по сертификату для организации [{_orgData}]", result);
        }

        return _orgData.AccessToken = result.ResultToken;
    }
}
