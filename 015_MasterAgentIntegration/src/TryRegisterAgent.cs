/*
 * Registers this agent with a master agent on the local machine and, on success, stores the
 * master's address and proxy choice in Entrypoints for later HTTP calls. On Windows, when the
 * master's default ports are occupied, it pings six HTTPS candidates and registers through the
 * first that answers without a Fail status. HTTP candidates are tried only if no HTTPS candidate
 * works. An empty response is returned when the platform check, the presence check or every
 * candidate fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helpers.SystemInfo;
using MasterAgentIntegration.Interface.Enums;
using MasterAgentIntegration.Interface.Models;
using MasterAgentIntegration.Models;
using MasterAgentIntegration.Support;
using NLog;
using TA.Constants.Ports;

namespace MasterAgentIntegration
{
    public static class TryRegisterAgent
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public static async Task<AgentRegistrationResponse> InitAgentOnMaster()
        {
            if (!OsTypeHelper.IsWindows())
            {
                Logger.Trace("Работа с терминальным ТА на данной платформе не поддерживается!");
                return new AgentRegistrationResponse();
            }
            
            if (!PingHandler.IsMasterAgentExist())
            {
                Logger.Trace("Попытка регистрации на мастер агенте проводиться не будет, так как порт, им занимаемый, свободен!");
                return new AgentRegistrationResponse();
            }
            
            // One token is passed to every ping of both rounds; cancelling it after a result
            // signals the pings that are still running.
            using var cts = new CancellationTokenSource();
            var resOfHttpsRegister = await TryRegister(ProtocolType.Https, cts.Token);
            // Success needs both the registration and the ping data that produced it.
            if (resOfHttpsRegister.Item2 != null && resOfHttpsRegister.Item1 != null)
            {
                cts.Cancel();
                // These globals feed GetDefaultHttpClient, so later operations use the winning
                // host, scheme and proxy choice.
                Entrypoints.UseProxy = resOfHttpsRegister.Item2.UseProxy;
                Entrypoints.MasterAgentMainAddress = resOfHttpsRegister.Item2.Address;
                return resOfHttpsRegister.Item1;
            }

            var resOfHttpRegister = await TryRegister(ProtocolType.Http, cts.Token);
            cts.Cancel();
            if (resOfHttpRegister.Item2 != null && resOfHttpRegister.Item1 != null)
            {
                Entrypoints.UseProxy = resOfHttpRegister.Item2.UseProxy;
                Entrypoints.MasterAgentMainAddress = resOfHttpRegister.Item2.Address;
                return resOfHttpRegister.Item1;
            }

            Logger.Trace($"Не найден мастер, либо его ответ не был получен за timeOut, ни по одному из пингуемых адресов!");
            return new AgentRegistrationResponse();
        }

        private static async Task<(AgentRegistrationResponse?, PingData?)> TryRegister(ProtocolType protocolType, CancellationToken token)
        {
            var listToPing = CreateHostToPing(protocolType, token);
            while (listToPing.Any())
            {
                var resTask = await Task.WhenAny(listToPing);
                
                var pingData = await resTask;
                if (pingData.SuccessPing)
                {
                    var registration = await pingData.InitAgentOnMaster();
                    if (CheckThatResultNormal((registration, pingData.Address)))
                    {
                        return (registration, pingData);
                    }
                }
                
                listToPing.Remove(resTask);
            }
            
            return (null, null);
        }

        private static List<Task<PingData>> CreateHostToPing(ProtocolType protocolType, CancellationToken token)
        {
            return new List<Task<PingData>>()
                .AddNewHostAndStartPing("localhost", protocolType, token)
                .AddNewHostAndStartPing("127.0.0.1", protocolType, token)
                .AddNewHostAndStartPing("[::1]", protocolType, token);
        }

        private static List<Task<PingData>> AddNewHostAndStartPing(this List<Task<PingData>> res, string host, ProtocolType protocolType, CancellationToken token)
        {
            return res
                .AddNewHostAndStartPing(host, protocolType, false, token)
                .AddNewHostAndStartPing(host, protocolType, true, token);
        }

        /// <summary>
        /// The port follows the protocol: the default HTTPS port for Https, otherwise the default
        /// HTTP port. TryPing starts immediately, so all pings run concurrently.
        /// </summary>
        private static List<Task<PingData>> AddNewHostAndStartPing(this List<Task<PingData>> res, string host, ProtocolType protocol, bool useProxy, CancellationToken token)
        {
            var pingData = new PingData
            {
                UseProxy = useProxy,
                Host = host,
                Port = protocol == ProtocolType.Https ? TerminalDefaultPorts.DefaultHttpsPort : TerminalDefaultPorts.DefaultHttpPort,
                Protocol = protocol
            };
            res.Add(pingData.TryPing(token));
            return res;
        }

        private static bool CheckThatResultNormal((AgentRegistrationResponse? response, string address) resOfCheck)
        {
            // Only a Fail status rejects a registration; any other status is accepted and its
            // address logged.
            if (resOfCheck.response.Status == RegistrationStatus.Fail) return false;
                
            Logger.Trace($"Будет использован адрес [{resOfCheck.address}]");
            return true;
        }
    }
}
