/*
 * Describes one master endpoint by host, port, scheme and proxy setting, and talks to it over
 * HTTP. TryPing sends GET /ping and records in SuccessPing whether the reply was 2xx.
 * InitAgentOnMaster sends a PUT registration and turns the reply status into an
 * AgentRegistrationResponse. Both methods build a new HttpClient from the same Address and
 * UseProxy values for each call.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using MasterAgentIntegration.Interface.Enums;
using MasterHost.Abstractions.Endpoint;
using MasterHost.RequestModel;
using Helpers.Serializations;
using TA.Services;
using AgentRegistrationResponse = MasterAgentIntegration.Interface.Models.AgentRegistrationResponse;
using AgentPortsForUsing = MasterAgentIntegration.Interface.Models.AgentPortsForUsing;

namespace MasterAgentIntegration.Models
{
    public class PingData
    {
        /// <summary>
        /// One static logger is shared by all instances.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        public PingData()
        {
        }

        public string Host { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// Defaults to true, so requests use the handler's default proxy unless the caller turns it
        /// off.
        /// </summary>
        public bool UseProxy { get; set; } = true;
        public ProtocolType Protocol { get; set; }

        /// <summary>
        /// Only TryPing sets this. It stays false after cancellation, any exception or a non-2xx
        /// status.
        /// </summary>
        public bool SuccessPing { get; private set; }

        /// <summary>
        /// Recomputed and logged on every read, so changing Host, Port or Protocol affects the next
        /// request.
        /// </summary>
        public string Address => GetResultAddress();

        public async Task<PingData> TryPing(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                using var handler = new HttpClientHandler 
                { 
                    UseProxy = UseProxy
                };


                using var client = new HttpClient(handler, true) { BaseAddress = new Uri(Address) };

                // The token is passed only to GetAsync; the body read below does not get it.
                using var res = await client.GetAsync("/ping",cancellationToken);

                var message = $"Результат пинга адреса [{Address}]: {(int)res.StatusCode}({res.StatusCode}).";
                var content = await res.Content.ReadAsStringAsync();

                Logger.Trace(message + $" Контент результата: {content}. Использовалось прокси: {UseProxy}.");

                // A non-success status is not an exception here; it only leaves SuccessPing false.
                SuccessPing = res.IsSuccessStatusCode;
            }
            catch (OperationCanceledException)
            {
                // This also catches HttpClient timeouts, which surface as TaskCanceledException, a
                // subclass of OperationCanceledException.
                Logger.Trace($"Вызвана отмена операции через cancellation token. Адрес запроса: {Address}. Использовалось прокси: {UseProxy}.");
                SuccessPing = false;
            }
            catch (Exception e)
            {
                Logger.Trace(e, $"Ошибка при пинге мастера. Адрес запроса: {Address}. Использовалось прокси: {UseProxy}.");
                SuccessPing = false;
            }

            // Returns the same instance, so the caller gets the endpoint data together with its
            // ping result.
            return this;
        }


        /// <summary>
        /// Takes no cancellation token, so only HttpClient's default timeout bounds the call.
        /// </summary>
        public async Task<AgentRegistrationResponse> InitAgentOnMaster()
        {
            try
            {
                Logger.Trace($"Версия программы [{AgentActualVersion.Version}] ");

                // The body carries the protocol version and the operating-system session id of the
                // current process.
                var jsonPayload = SerializationHelpers.JsonSerialize(new AgentRegisterRequest()
                {
                    ProtocolVersion = AgentActualVersion.ProtocolVersion,
                    SessionId = Process.GetCurrentProcess().SessionId
                }, true);

                using var handler = new HttpClientHandler { UseProxy = UseProxy };
                using var client = new HttpClient(handler, true) { BaseAddress = new Uri(Address) };

                using var res = await client.PutAsync(
                    Entrypoints.MakeAgentRegistration,
                    new StringContent(jsonPayload, Encoding.UTF8, "application/json"));
                var content = await res.Content.ReadAsStringAsync();

                Logger.Trace($"Результат запроса к мастеру с хостом [{Address}] [{res.StatusCode}/{(int)res.StatusCode}] " + content);

                // A 404 maps to ServerTimeout with random ports and an empty master version.
                if (res.StatusCode == HttpStatusCode.NotFound)
                {
                    return new AgentRegistrationResponse(
                        RegistrationStatus.ServerTimeout,
                        AgentPortsForUsing.GetRandomPortsToStart(),
                        string.Empty);
                }

                if (res.IsSuccessStatusCode)
                {
                    // With camelCase naming, JSON fields such as webSocketPort bind to the
                    // matching properties.
                    var version = SerializationHelpers.JsonDeserialize<VersionEndpointInfo>(
                        content, new JsonSerializerOptions()
                        {
                            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                        });

                    return new AgentRegistrationResponse(
                        RegistrationStatus.Success,
                        new AgentPortsForUsing(version.WebSocketPort, version.HttpsPort, version.HttpPort),
                        version.MasterVersion
                    );
                }

                if (res.StatusCode == HttpStatusCode.Conflict)
                {
                    Logger.Trace("Передан статус для обновления!");
                    // A 409 sets this static flag so that other code can see an update was
                    // requested.
                    IsUpdateEnabled.IsUpdateEnable = true;
                    return new AgentRegistrationResponse(RegistrationStatus.NeedUpdate,
                        AgentPortsForUsing.GetRandomPortsToStart(),
                        string.Empty);
                }

                // Any other status, such as 500, returns a response built by the parameterless
                // constructor.
                return new AgentRegistrationResponse();
            }
            catch (HttpRequestException)
            {
                // Connection-level failures return the same default response as other errors, but
                // without a log entry.
                return new AgentRegistrationResponse();
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Ошибка при попытке регистрации!");
                return new AgentRegistrationResponse();
            }
        }

        private string GetResultAddress()
        {
            // Every value other than Http, including Https, gives "https".
            var protocol = Protocol == ProtocolType.Http ? "http" : "https";
            var address = $"{protocol}://{Host}:{Port}";

            Logger.Trace($"Запрос результата для адреса [{address}]");
            return address;
        }
    }
}
