/*
 * Holds what an agent sends when it pings: session id, protocol version and its HTTP, HTTPS and
 * WebSocket ports. It exposes the version through IProtocolVersion.
 */
using MasterHost.RequestModel.Interfaces;
namespace MasterHost.RequestModel
{
    public class AgentPingRequest : IProtocolVersion
    {
        public int ProtocolVersion { get; set; }
        public int SessionId { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }
        public int WebSocketPort { get; set; }

        public override string ToString()
        {
            // Builds one bracketed line with Russian labels, putting session before protocol. For
            // example, session 5 and protocol 2 start with "[Сессия: 5, Протокол: 2".
            return string.Format("[Сессия: {0}, Протокол: {1}, HTTP: {2}, HTTPS: {3}, WebSocket: {4}]", new object[]
            {
                SessionId,
                ProtocolVersion,
                HttpPort,
                HttpsPort,
                WebSocketPort
            });
        }
    }
}
