/*
 * Holds one organization's import settings and hands out its access token, which it refreshes
 * through the authorization service when needed. The token sits in a Lazy<Task<string>>, so every
 * caller reading AuthToken awaits the same task and shares one refresh. On the first read, the
 * stored token is returned if it has not expired; otherwise it is refreshed. UpdateAuthToken
 * installs a new Lazy that refreshes on the next read, guarded by a semaphore and a 10-second
 * cooldown. Each refresh writes the new token data to the database and then into the shared
 * OrgData.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using AuthorizationService.Abstractions.Client;
using AuthorizationService.Abstractions.Dto;
using AuthorizationService.Abstractions.Exceptions;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Exceptions;
using TA.OS.AutoImport.Abstractions.Interfaces.Db;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Models.DB;
using TA.OS.AutoImport.Helpers;
using TA.Services.Interfaces.ServiceProviderAdapter;

namespace TA.OS.AutoImport.ImportParamsAdapter
{
    public class OSImportParams : IOSImportParams
    {
        private readonly IAuthServiceClient _authServiceClient;
        private readonly IServiceProviderAdapter _serviceProviderAdapter;
        private readonly ILogger<OSImportParams> _logger;
        private readonly OrgData _parameters;
        /// <summary>
        /// Not readonly because UpdateAuthToken replaces it; a Lazy keeps returning its task, even
        /// a faulted one, until it is replaced.
        /// </summary>
        private Lazy<Task<string>> _authToken;
        private readonly SemaphoreSlim _semaphoreSlim;
        /// <summary>
        /// Not started until the first accepted UpdateAuthToken, so the cooldown never skips the
        /// first call.
        /// </summary>
        private readonly Stopwatch _stopWatch;
        private readonly TimeSpan _updateAuthTokenCooldown;
        

        public OSImportParams(
            OrgData parameters,
            ILogger<OSImportParams> logger, 
            IAuthServiceClient authServiceClient,
            IServiceProviderAdapter serviceProviderAdapter)
        {
            _logger = logger;
            _authServiceClient = authServiceClient;
            _serviceProviderAdapter = serviceProviderAdapter;
            _parameters = parameters;
            // Runs on the first AuthToken read, not here; no caller token exists at that point,
            // hence CancellationToken.None.
            _authToken = new Lazy<Task<string>>(() => GetActualAuthToken(CancellationToken.None));
            _semaphoreSlim = new SemaphoreSlim(1);
            PathToFolder = parameters.PathToFolder;
            _stopWatch = new Stopwatch();
            _updateAuthTokenCooldown = TimeSpan.FromSeconds(10);
        }

        /// <inheritdoc />
        public string PathToFolder { get; }

        /// <inheritdoc />
        public Guid OrgId => _parameters.OrgId;
        
        /// <inheritdoc />
        public Task<string> AuthToken => _authToken.Value;


        /// <inheritdoc />
        public async Task UpdateAuthToken(CancellationToken cancellationToken)
        {
            await _semaphoreSlim.WaitAsync(cancellationToken);
            try
            {
                // Calls within 10 seconds of the last accepted swap return at once, so several
                // failures reported together cause one refresh; calls at 0 s and 4 s give one
                // swap, and a call at 12 s gives another.
                if (_stopWatch.IsRunning && _stopWatch.Elapsed <= _updateAuthTokenCooldown)
                {
                    return;
                }
                
                // Only installs the factory; the refresh itself runs on the next AuthToken read,
                // skips the expiry check and uses this call's captured cancellation token.
                _authToken = new Lazy<Task<string>>(() => UpdateTokens(cancellationToken));
                _stopWatch.Restart();
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private async Task<string> GetActualAuthToken(CancellationToken cancellationToken)
        {
            if (_parameters.AuthDataToOrg.AccessTokenExpTime >= DateTime.UtcNow)
            {
                _logger.LogInformation("Токен обновлять не будем ибо он еще актуален!");
                return _parameters.AuthDataToOrg.AccessToken;
            }

            string actualAuthToken = await UpdateTokens(cancellationToken);

            return actualAuthToken;
        }

        private async Task<string> UpdateTokens(CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogInformation($"Обновляем токен для организации {OrgId}");
                TokenOperationResponse tokensResponse =
                    await _authServiceClient.RefreshToken(_parameters.AuthDataToOrg.RefreshToken, cancellationToken);

                AuthDataToOrg newTokenData = tokensResponse.ConvertToAuthDataToOrg();
                // Persisted before the in-memory OrgData changes, so if the database write throws,
                // the old tokens stay in memory and the error is logged and rethrown.
                _serviceProviderAdapter.MakeScopeOperation<IAutoImportDbAdapter>(db =>
                {
                    db.UpdateAuthData(OrgId, newTokenData);
                });

                _parameters.AuthDataToOrg = newTokenData;

                return _parameters.AuthDataToOrg.AccessToken;
            }
            catch (AuthServiceException authServiceException)
            {
                // Wrapped with OrgId so the queue handler can stop this organization's import;
                // because it is thrown from a catch block, the general catch below does not log
                // it.
                throw new AuthFailedException($"Не удалось обновить токен авторизации по прчине [{authServiceException}]", OrgId,
                    authServiceException);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при обновлении токена для организации с id [{OrgId}]");
                throw;
            }
        }
    }
}
