/*
 * Stores a single proxy configuration in a repository, converting between stored ProxyParams rows
 * and ProxySettings, and checks a proxy by sending test GET requests through it. Reading, saving
 * and deleting all work on the first row the repository returns. The connection check builds its
 * own client around the proxy and calls four configured endpoints in a fixed order, stopping at
 * the first failure. Errors are logged and rethrown, except a cancellation by the caller's token
 * during the check, which is logged and ends the check without an exception. Dispose disposes the
 * repository passed in, so this service owns it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;
using TA.OS.Abstractions.Constants;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Exceptions;
using TA.SW.Abstractions.Exceptions.Proxy;
using TA.SW.Abstractions.Models.Proxy;
using TA.SW.Abstractions.Services.Proxy;
using Updater.Interfaces;
using TxCollector.Desktop.Abstractions.Interfaces.Settings;

namespace TA.SW.Services.Impls.Proxy
{
    public class ProxyService : IProxyService, IDisposable
    {
        private readonly ILogger<ProxyService> _logger;
        private readonly ISwConfiguration _swConfiguration;
        private readonly IUpdaterConfig _updateConfiguration;
        private readonly IOSIntegrationConfig _osIntegrationConfig;
        private readonly ITxCollectorDesktopSettings _txCollectorDesktopSettings;
        private readonly IRepository<ProxyParams> _proxyParamsRepository;

        public ProxyService(
            ILogger<ProxyService> logger,
            ISwConfiguration swConfiguration,
            IUpdaterConfig updateConfiguration,
            IOSIntegrationConfig osIntegrationConfig,
            ITxCollectorDesktopSettings txCollectorDesktopSettings,
            IRepository<ProxyParams> proxyParamsRepository)
        {
            _logger = logger;
            _swConfiguration = swConfiguration;
            _updateConfiguration = updateConfiguration;
            _osIntegrationConfig = osIntegrationConfig;
            _txCollectorDesktopSettings = txCollectorDesktopSettings;
            _proxyParamsRepository = proxyParamsRepository;
        }

        public ProxySettings GetProxySettings()
        {
            try
            {
                _logger.LogInformation("Начинаем получение настроек прокси");

                _logger.LogInformation($"Пытаемся получить параметры прокси");
                // Only the first row is read; null means no proxy has been saved.
                var dbProxyParams = _proxyParamsRepository.FirstOrDefault();
                if (dbProxyParams == null)
                {
                    _logger.LogInformation($"Параметры прокси не найдены");
                    return null;
                }

                _logger.LogInformation($"Конвертируем полученные параметры в настройки");
                var inputProxySettings = new ProxySettings
                {
                    ConnectionProtocolType = dbProxyParams.ConnectionProtocolType,
                    Address = dbProxyParams.Address,
                    Port = dbProxyParams.Port,
                    AuthData = dbProxyParams.Login == null ? null : new AuthData
                    {
                        Login = dbProxyParams.Login,
                        Password = dbProxyParams.Password
                    }
                };

                return inputProxySettings;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при получении настроек прокси");
                throw;
            }
        }

        public void AddOrUpdateProxySettings(ProxySettings proxySettings)
        {
            try
            {
                _logger.LogInformation("Начинаем добавление или обновление настроек прокси");

                // An existing row is overwritten in place rather than a second row being added;
                // one Save then commits either branch.
                var dbProxyParams = _proxyParamsRepository.FirstOrDefault();
                if (dbProxyParams == null)
                {
                    _logger.LogInformation($"Конвертируем настройки в параметры");
                    var newDbProxyParams = new ProxyParams();
                    CloneProxySettings(proxySettings, newDbProxyParams);

                    _logger.LogInformation($"Пытаемся добавить параметры прокси в БД");
                    _proxyParamsRepository.Insert(newDbProxyParams);
                }
                else
                {
                    _logger.LogInformation($"Данные о прокси найдены в БД - обновим их");

                    CloneProxySettings(proxySettings, dbProxyParams);
                    _proxyParamsRepository.Update(dbProxyParams);
                }

                // Without this Save, neither the insert nor the update is kept.
                _proxyParamsRepository.Save();
                _logger.LogInformation("Настройки прокси успешно обработаны");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при добавлении настроек прокси");
                throw;
            }
        }

        public bool DeleteProxySettings()
        {
            try
            {
                _logger.LogInformation("Начинаем удаление настроек прокси");

                _logger.LogInformation("Проверяем наличие настроек прокси");
                // The lookup only decides the return value; the deletion below removes every row,
                // not just this one.
                var foundDbProxyParams = _proxyParamsRepository.FirstOrDefault();
                if (foundDbProxyParams == null)
                {
                    _logger.LogWarning("Настройки прокси не найдены");
                    return false;
                }

                _logger.LogInformation("Удаляем настройки прокси");
                _proxyParamsRepository.DeleteAll();
                _proxyParamsRepository.Save();

                _logger.LogInformation("Настройки прокси успешно удалены");
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при удалении настроек прокси");
                throw;
            }
        }

        public async Task CheckConnection(ProxySettings proxySettings, CancellationToken token)
        {
            try
            {
                _logger.LogInformation("Начинаем проверку соединения через прокси");
                _logger.LogInformation("Подготавливаем http-клиент");

                // CreateProxy can throw BadProxySettingsException, so invalid settings fail before
                // any client or request exists.
                var proxy = CreateProxy(proxySettings);
                var httpClientHandler = new HttpClientHandler
                {
                    Proxy = proxy
                };
                // A fresh client is used for each check, and disposing it also releases the
                // handler that carries the proxy.
                using var httpClient = new HttpClient(httpClientHandler);

                // When this timeout expires, the request fails with an OperationCanceledException
                // while the caller's token is not cancelled; SendTestRequest turns that case into
                // an ordinary Exception.
                httpClient.Timeout = _swConfiguration.ProxyRequestTimeoutFromSeconds;
                httpClient.DefaultRequestHeaders.CacheControl =
                    new CacheControlHeaderValue { NoCache = true };

                // Each address is a plain string concatenation of a configured base and a path;
                // the requests are awaited one after another, so the first failure skips the
                // remaining endpoints.
                await SendTestRequest(httpClient, _osIntegrationConfig.EndPointInfo.IntegrationApiAddress +
                                                  OSIntegrationApiEndPoint.MonitorPing, token);
                await SendTestRequest(httpClient, _swConfiguration.InstallationServiceUrlBackend +
                                                  _swConfiguration.PingUrlPath, token);
                await SendTestRequest(httpClient, _updateConfiguration.UpdateUri + "/" +
                                                  _updateConfiguration.VersionFileName, token);
                await SendTestRequest(httpClient, _txCollectorDesktopSettings.ApiBaseAddress +
                                                  "/api/v1/ping", token);

                _logger.LogInformation("Проверка соединения через прокси успешно завершена");
            }
            catch (OperationCanceledException)
            {
                _logger.LogInformation("Проверка соединения через прокси была отменёна или её время истекло");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при проверке соединения через прокси");
                throw;
            }
        }

        public void Dispose()
        {
            // The repository is disposed here even though it was supplied through the constructor.
            _proxyParamsRepository.Dispose();
        }

        /// <summary>
        /// Every field is overwritten; a null AuthData clears the stored login and password rather
        /// than keeping the old ones.
        /// </summary>
        private static void CloneProxySettings(
            ProxySettings inputProxySettings,
            ProxyParams dbProxyParams)
        {
            dbProxyParams.Address = inputProxySettings.Address;
            dbProxyParams.ConnectionProtocolType = inputProxySettings.ConnectionProtocolType;
            dbProxyParams.Port = inputProxySettings.Port;

            if (inputProxySettings.AuthData != null)
            {
                dbProxyParams.Login = inputProxySettings.AuthData.Login;
                dbProxyParams.Password = inputProxySettings.AuthData.Password;
            }
            else
            {
                dbProxyParams.Login = null;
                dbProxyParams.Password = null;
            }
        }

        private static IWebProxy CreateProxy(ProxySettings proxySettings)
        {
            // HTTP proxies with credentials are rejected before any request is sent (the stored protocols name no HTTPS).
            if (proxySettings.ConnectionProtocolType == ConnectionProtocolType.Http)
            {
                if (proxySettings.AuthData != null)
                {
                    throw new BadProxySettingsException($"Протокол {ConnectionProtocolType.Http} не поддерживает аутентификацию");
                }
            }

            var proxy = new WebProxy
            {
                Address = new UriBuilder(
                    proxySettings.ConnectionProtocolType.ToString(),
                    proxySettings.Address,
                    proxySettings.Port)
                    .Uri
            };

            if (proxySettings.AuthData != null)
            {
                // Credentials are attached only when AuthData is present, which the check above
                // has already excluded for Http.
                proxy.Credentials = new NetworkCredential(proxySettings.AuthData.Login,
                                                          proxySettings.AuthData.Password);
            }
            
            return proxy;
        }

        private async Task SendTestRequest(HttpClient httpClient, string requestUri, CancellationToken token)
        {
            try
            {
                _logger.LogInformation($"Отправляем тестовый запрос по адресу: [{requestUri}]");
                using var response = await httpClient.GetAsync(requestUri, token);

                // A non-success status fails the check with the reason phrase and the status code,
                // so no later endpoint is tried.
                if (!response.IsSuccessStatusCode)
                {
                    throw new StatusedHttpRequestException(response.ReasonPhrase, response.StatusCode);
                }

                _logger.LogInformation($"Получен успешный ответ. Код: [{response.StatusCode}]");
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                throw;
            }
            catch (OperationCanceledException ex)
            {
                throw new Exception(ex.Message, ex);
            }
            catch (HttpRequestException ex) when (ex.HResult == -2147467259)
            {
                throw new BadProxySettingsException(ex.Message, ex);
            }
            catch (HttpRequestException ex) when (ex.HResult == -2146233088 ||
                                                  ex.HResult == -2146232800)
            {
                throw new ProxyAuthenticationRequiredException(ex.Message, ex);
            }
        }
    }
}
