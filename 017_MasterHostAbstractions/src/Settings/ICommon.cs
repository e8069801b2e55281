/*
 * Common settings: a flag for sharing non-default ports and the limit on terminal-mode users.
 */
namespace MasterHost.Abstractions.Settings
{
    public interface ICommon
    {
        bool NonDefaultPortsSharing { get; }
        int MaxUsersInTerminalMode { get; }
    }
}
