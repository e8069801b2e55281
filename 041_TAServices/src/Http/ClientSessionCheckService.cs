/*
 * Decides whether a request came from the same Windows session the agent process runs in. The
 * connection's remote endpoint is mapped to a session id through IClientLookup and compared with
 * the session id of the current process, and only a definite mismatch gives false.
 */
using System.Diagnostics;
using System.Net;
using Helpers.SystemInfo;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using NetworkMonitor.Services.Client.Interfaces;
using TA.Services.Interfaces.Http;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace TA.Services.Http
{
    public class ClientSessionCheckService : IClientSessionCheckService
    {
        private readonly IClientLookup _clientLookup;
        private readonly ILogger _logger;

        public ClientSessionCheckService(IClientLookup clientLookup, ILogger<ClientSessionCheckService> logger)
        {
            _clientLookup = clientLookup;
            _logger = logger;
        }

        /// <summary>
        /// Проверка сессии клиента
        /// </summary>
        /// <param name="connection">Соединение, с клиентом пришедшие запрос.</param>
        /// <returns>true - сессия нормальная, false - сессия поменялась.</returns>
        public bool CheckClientSession(ConnectionInfo connection)
        {
            // On Linux no lookup is done, and every connection passes.
            if (OsTypeHelper.IsLinux())
            {
                return true;
            }
            
            var clientEp = new IPEndPoint(connection.RemoteIpAddress, connection.RemotePort);
            var clientSessionId = _clientLookup.LookupRemoteSession(clientEp);
            // A missing or zero session id is only logged. The request is then treated as
            // matching, so a failed lookup never rejects a client.
            if (clientSessionId == null)
            {
                _logger.LogError($"Не найдена сессия клиента по удаленному адресу: {clientEp}");
                return true;
            }

            if (clientSessionId == 0)
            {
                _logger.LogError($"Сессия клиента равна 0");
                return true;
            }
            
            var agentSessionId = Process.GetCurrentProcess().SessionId;
            _logger.LogInformation($"Текущая сессия ТА [{agentSessionId}], сессия клиента [{clientSessionId}]");
            
            // Example: client session 2 against agent session 1 returns false, while 1 against 1
            // returns true.
            if (clientSessionId != agentSessionId)
            {
                _logger.LogError($"Сессия клиента не соответствует текущей сессии ТА");
                return false;
            }

            return true;
        }
    }
}
