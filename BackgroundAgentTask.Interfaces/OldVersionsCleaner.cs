namespace BackgroundAgentTask.Interfaces.OldVersionsCleanerBackground
{
    /// <summary>
    /// Removes the folders of versions older than the current one minus the kept micro versions.
    /// </summary>
    public interface IOldVersionsCleaner
    {
        void Clean();
    }

    public interface IOldVersionsCleanerConfig
    {
        string ArchivedLogsPath { get; }
        int CountMicroVersionsToKeep { get; }
        bool ArchiveLogs { get; }
    }
}

namespace BackgroundAgentTask.Interfaces.Exceptions
{
    /// <summary>
    /// The whole run of a background service is invalid and stops.
    /// </summary>
    public class ServiceFailedException : System.Exception
    {
        public ServiceFailedException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
