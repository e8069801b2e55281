/*
 * Talks to the master agent over HTTP on behalf of the running agent. It reports initialization,
 * sends periodic pings carrying this agent's ports, session id and protocol version, unregisters
 * on close, and fetches the install path, version, endpoints and connections. Notify, ping and
 * delete run through a shared wrapper that first checks whether the master's default ports are
 * occupied, and turns an absent or refusing master into a tray update and a failure count. A
 * successful ping resets the count and shows the returned version, while a 409 reply raises the
 * global update flag and signals the updater. After the configured number of failures on
 * non-default ports, the process shows an error window and exits.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Helpers.Exceptions;
using Helpers.Serializations;
using MasterAgentIntegration.Interface;
using MasterAgentIntegration.Models;
using MasterAgentIntegration.Support;
using MasterHost.Abstractions.Models;
using MasterHost.RequestModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BelsaNia.Interfaces;
using BelsaNia.Interfaces.SystemInfo;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;
using Updater.Interfaces;

namespace MasterAgentIntegration
{
    public class MasterAgentOperation : IMasterAgentOperation
    {
        private readonly ILogger<MasterAgentOperation> _logger;
        private readonly IMasterAgentIntegrationConfiguration _config;
        private readonly IAgentPortsForUsing _agentPortsForUsing;
        private readonly IAgentVersionInfo _agentVersionInfo;
        private readonly ITrayAccessor _trayAccessor;
        private readonly IUiOperation _uiOperation;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Ping body built on the first ping and reused afterwards, so its ports and session id are
        /// the values read at that first call.
        /// </summary>
        private AgentPingRequest? _agentPingRequest;
        /// <summary>
        /// Set by AgentInitialized. Until then, PingMaster's request is skipped, but the wrapper's
        /// presence check still runs first and can still count a missing master.
        /// </summary>
        private bool _agentInitialized;
        /// <summary>
        /// Counts consecutive unavailability. Any successful ping resets it, and
        /// OnMasterUnavailable compares it with MaxConnectionAttempts.
        /// </summary>
        private int _connectionAttemptsCounter;

        public MasterAgentOperation(
            ILogger<MasterAgentOperation> logger,
            IMasterAgentIntegrationConfiguration config,
            IAgentPortsForUsing agentPortsForUsing,
            IAgentVersionInfo agentVersionInfo,
            ITrayAccessor trayAccessor,
            IUiOperation uiOperation,
            IServiceProvider serviceProvider)
        {
            _logger = logger;
            _config = config;
            _agentPortsForUsing = agentPortsForUsing;
            _agentVersionInfo = agentVersionInfo;
            _trayAccessor = trayAccessor;
            _uiOperation = uiOperation;
            _serviceProvider = serviceProvider;
        }

        public async Task AgentInitialized()
        {
            // The flag is set before the request, so pings are enabled even if the notification
            // fails or the master is absent.
            _agentInitialized = true;
            await ProcessOperationWithCatchException("информирования о том, что агент инициализирован", async client =>
            {
                // Posts to initialized/{session}; for example, session 1 gives initialized/1
                // relative to the base address. The response is only logged.
                using var res = await client.PostAsync(string.Format(Entrypoints.Initialized, Process.GetCurrentProcess().SessionId), null);
                _logger.LogTrace($"Результат запроса на информирование о том, что агент инициализирован [{(int)res.StatusCode}/{res.StatusCode.ToString()}] " +
                                 $"с контентом [{await res.Content.ReadAsStringAsync()}]");
            });
        }

        public async Task PingMaster()
        {
            await ProcessOperationWithCatchException("пингования", async client =>
            {
                if (!_agentInitialized)
                {
                    _logger.LogInformation("Операция пингования выполнена не будет так как инициализация не выполнена!");
                    return;
                }

                using var res = await SendPingRequest(client);
                _logger.LogTrace($"Результат пингования [{(int)res.StatusCode}/{res.StatusCode.ToString()}] " +
                                    $"с контентом [{await res.Content.ReadAsStringAsync()}]");
                // A success body is taken as the master's version string and shown in the tray.
                if (res.IsSuccessStatusCode)
                {
                    var version = await res.Content.ReadAsStringAsync();
                    OnMasterAvailable(version);
                }
                else if (res.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    // A 409 Conflict from the master is treated as a request to update: the static
                    // flag is raised and the updater is signalled.
                    IsUpdateEnabled.IsUpdateEnable = true;
                    _logger.LogTrace("Запрос на обновление при пинговании запущен!");
                    SignalUpdate();
                }
            });
        }

        public async Task DeleteAgentFromMaster()
        {
            // updateContext is false here, so a missing master during unregistering neither
            // changes the tray nor counts toward the exit limit.
            await ProcessOperationWithCatchException("удаления", async client =>
            {
                // The delete template is just {0}, so the request goes to the bare session id
                // under the base address, for example 3 for session 3.
                using var res = await client.DeleteAsync(string.Format(Entrypoints.DeleteFromAgentTemplate, Process.GetCurrentProcess().SessionId));
                _logger.LogTrace($"Результат запроса на закрытие [{(int)res.StatusCode}/{res.StatusCode.ToString()}] " +
                                 $"с контентом [{await res.Content.ReadAsStringAsync()}]");
            }, false);
        }

        /// <summary>
        /// Returns the master's install path. It returns an empty string when the request throws,
        /// the status is unsuccessful or the JSON deserializes to null.
        /// </summary>
        public async Task<string> GetInstallPath()
        {
            _logger.LogInformation($"Пытаемся получить информацию о пути установки");

            try
            {
                using var client = GetDefaultHttpClient();
                _logger.LogInformation($"Отправляем запрос по адресу: [{Entrypoints.InstallPath}]");
                
                using var response = await client.GetAsync(Entrypoints.InstallPath);
                var content = await response.Content.ReadAsStringAsync();
                
                _logger.LogInformation($"Получен ответ. Код ответа: [{(int)response.StatusCode}]. Содержимое: {content}");

                if (response.IsSuccessStatusCode)
                {
                    var installPathInfo = content.JsonDeserialize<InstallPathInfo>();
                    if (installPathInfo != null)
                    {
                        return installPathInfo.InstallPath;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при получении информации о пути установки");
            }

            return string.Empty;
        }

        public async Task<string> GetMasterAgentVersion()
        {
            try
            {
                using var client = GetDefaultHttpClient();
                // The version comes from the ping reply, so this call also sends the agent's ports
                // and session id to the master.
                using var pingRes = await SendPingRequest(client);
                if (pingRes.IsSuccessStatusCode)
                {
                    return await pingRes.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при попытке собрать информацию о терминальном агенте.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Both admin getters return the raw response body, or an empty string on a non-success
        /// status or any exception.
        /// </summary>
        public async Task<string> GetEndpoints()
        {
            try
            {
                return await SendGetRequest(Entrypoints.MasterAgentEndpoints);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при попытке собрать информацию об эндпоинтах терминального агента.");
            }

            return string.Empty;
        }

        public async Task<string> GetConnections()
        {
            try
            {
                return await SendGetRequest(Entrypoints.MasterAgentConnections);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при попытке собрать информацию о подключениях терминального агента.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs an HTTP action against the master with a fresh client, and logs and swallows every
        /// exception. updateContext decides whether an absent or refusing master is reported to the
        /// tray and the failure counter.
        /// </summary>
        private async Task ProcessOperationWithCatchException(string operationType, Func<HttpClient, Task> action, bool updateContext = true)
        {
            try
            {
                // Presence is judged only by whether the master's default ports are in use
                // locally, not by sending a request.
                if (!PingHandler.IsMasterAgentExist())
                {
                    _logger.LogTrace($"Операция [{operationType}] проводиться не будем ибо порт, который должен занимать мастер свободен!");
                    if (updateContext)
                        await OnMasterUnavailable();
                    return;
                }

                using var client = GetDefaultHttpClient();
                await action(client);
            }
            catch (HttpRequestException ex)
            {
                if (updateContext)
                {
                    // A refused connection with socket error code 10061 counts as unavailability
                    // only when the action's method name contains PingMaster. Other refusals are
                    // only logged.
                    if (ex.InnerException is SocketException { ErrorCode: 10061 })
                    {
                        if (action.Method.Name.Contains("PingMaster"))
                        {
                            await OnMasterUnavailable();
                        }
                    }
                }

                _logger.LogTrace(ExceptionHelper.GetAllInnerExceptionMessage(ex), "Сетевая ошибка при пинге мастера!");
            }
            catch (Exception e)
            {
                // Any other failure, including a client timeout, is logged at trace level and not
                // rethrown.
                _logger.LogTrace(e, $"Ошибка при попытке запроса!");
            }
        }

        /// <summary>
        /// Each call builds a new handler and client from the current global proxy flag and base
        /// address, so values set by registration apply to later calls. The timeout is 10 seconds.
        /// </summary>
        private HttpClient GetDefaultHttpClient()
        {
            var httpClientHandler = new HttpClientHandler
            {
                UseProxy = Entrypoints.UseProxy,
                ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                    sslPolicyErrors == SslPolicyErrors.None || (sender?.RequestUri?.IsLoopback ?? false)
            };

            var client = new HttpClient(httpClientHandler)
            {
                BaseAddress = new Uri(Entrypoints.MasterAgentMainAddress),
                Timeout = TimeSpan.FromSeconds(10),
            };

            return client;
        }
        
        private async Task<HttpResponseMessage> SendPingRequest(HttpClient client)
        {
            _agentPingRequest ??= new AgentPingRequest
            {
                HttpsPort = _agentPortsForUsing.ActualHttpsPort,
                WebSocketPort = _agentPortsForUsing.ActualWssPort,
                HttpPort = _agentPortsForUsing.ActualHttpPort,
                SessionId = Process.GetCurrentProcess().SessionId,
                ProtocolVersion = _agentVersionInfo.ProtocolVersion
            };

            // The ping is a PUT of the serialized request, sent as UTF-8 JSON to the ping path.
            return await client.PutAsync(Entrypoints.MasterAgentPing,
                new StringContent(_agentPingRequest.JsonSerialize(true), Encoding.UTF8,
                    "application/json"));
        }

        private async Task<string> SendGetRequest(string entryPoint)
        {
            using var client = GetDefaultHttpClient();
            _logger.LogInformation($"Отправляем запрос по адресу: [{entryPoint}]");
            using var response = await client.GetAsync(entryPoint);
            var content = await response.Content.ReadAsStringAsync();
            _logger.LogInformation($"Получен ответ. Код ответа: [{(int)response.StatusCode}].");
            // A non-success status maps to an empty string; otherwise the body is read again and
            // returned.
            return response.IsSuccessStatusCode == false ? string.Empty : await response.Content.ReadAsStringAsync();
        }

        private void OnMasterAvailable(string version)
        {
            // Clearing the counter on success means only consecutive failures reach the exit
            // limit.
            _connectionAttemptsCounter = 0;
            _trayAccessor.AppendModeInfo(true, version);
        }

        private async Task OnMasterUnavailable()
        {
            // The tray switches to unavailable mode with no version before any counting happens.
            _trayAccessor.AppendModeInfo(false, string.Empty);
            
            // An agent whose ports are all default never counts failures, so it never exits from
            // here.
            if (_agentPortsForUsing.IsAllPortsDefault())
            {
                _logger.LogTrace("Не удалось установить соединение с мастер-агентом. Текущий ТА на дефолтных портах.");
                return;
            }

            _connectionAttemptsCounter++;

            _logger.LogWarning("Не удалось установить соединение с мастер-агентом. " +
                               $"Попытки: {_connectionAttemptsCounter}/{_config.MaxConnectionAttempts}. " + $"Порты: {_agentPortsForUsing}");
            
            // With the default limit of 10, the tenth consecutive failure awaits the error window
            // and then ends the process with code -1.
            if (_connectionAttemptsCounter >= _config.MaxConnectionAttempts)
            {
                await _uiOperation.ShowMasterAgentUnavailableErrorWindow();
                var exitCode = -1;
                _logger.LogInformation($"Завершаем работу приложения с кодом '{exitCode}'");
                Environment.Exit(exitCode);
            }
        }

        private void SignalUpdate()
        {
            // The updater manager is resolved from the provider when the signal is sent rather
            // than injected in the constructor.
            var updaterManager = _serviceProvider.GetRequiredService<IUpdaterManager>();
            updaterManager.SignalUpdate();
        }
    }
}
