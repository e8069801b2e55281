/*
 * Declares asynchronous calls toward a master agent: three notifications that return no value, and
 * four queries that each return a string.
 */
using MasterAgentIntegration.Interface.Models;
using System.Threading.Tasks;

namespace MasterAgentIntegration.Interface
{
    public interface IMasterAgentOperation
    {
        Task AgentInitialized();
        Task PingMaster();
        Task DeleteAgentFromMaster();
        Task<string> GetInstallPath();
        Task<string> GetMasterAgentVersion();
        Task<string> GetEndpoints();
        Task<string> GetConnections();
    }
}
