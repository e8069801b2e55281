/*
 * String keys that identify the agent and API command handlers.
 */
namespace TA.OS.PerformCommands.Constants
{
    public class HandlerTypeName
    {
        public static string Agent => "agent";
        
        public static string Api => "api";
    }
}
