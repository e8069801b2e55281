using System;
using Microsoft.Extensions.Logging;

namespace TA.Services.Interfaces.LoggingProvider
{
    /// <summary>
    /// The agent's logging settings: the extended (trace) switch and the log folder.
    /// </summary>
    public interface IAgentLogProvider
    {
        bool ExtendedLogging { get; }
        LogLevel GetLogLevelForType(Type type);
        LogLevel GetLogLevelForType(string type);
        void SwitchGlobalLogLevel();
        void AddUserNamesToTargetPaths(string agentVersion);
        string GetCurrentLogDir();
    }
}
