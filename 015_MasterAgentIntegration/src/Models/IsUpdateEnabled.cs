/*
 * Process-wide flag that PingMaster raises when the master answers 409 Conflict.
 */
namespace MasterAgentIntegration.Models
{
    public static class IsUpdateEnabled
    {
        public static bool IsUpdateEnable { get; set; }
    }
}
