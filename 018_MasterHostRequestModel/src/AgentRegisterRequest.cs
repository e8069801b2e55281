/*
 * Holds an agent's registration data: a session id and a protocol version. The version can be read
 * through IProtocolVersion.
 */
using MasterHost.RequestModel.Interfaces;

namespace MasterHost.RequestModel
{
    public class AgentRegisterRequest : IProtocolVersion
    {
        public int ProtocolVersion { get; set; }
        public int SessionId { get; set; }
        public override string ToString()
        {
            return string.Format("[Сессия: {0}, Протокол: {1}]", this.SessionId, this.ProtocolVersion);
        }
    }
}
