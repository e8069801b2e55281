using System;

namespace Updater.Interfaces
{
    /// <summary>
    /// Runs the update: at once after SignalUpdate, otherwise once every CheckUpdatePeriod.
    /// </summary>
    public interface IUpdaterManager
    {
        void SignalUpdate();
    }

    public interface IUpdaterConfig
    {
        /// <summary>
        /// Base address of the update server.
        /// </summary>
        string UpdateServerAddress { get; }

        /// <summary>
        /// The same address without the trailing slash, and the name of the version file under it.
        /// </summary>
        string UpdateUri { get; }

        string VersionFileName { get; }

        TimeSpan CheckUpdatePeriod { get; }
    }

    /// <summary>
    /// Where the update goes: the home folder holds a folder per version, the version file and the
    /// launcher; UpdateDirs names the package's folders copied over the home folder's.
    /// </summary>
    public interface IAgentUpdaterConfig
    {
        string HomePath { get; }
        string VersionFileName { get; }
        string LauncherFileNameSrc { get; }
        string LauncherFileNameDst { get; }
        System.Collections.Generic.List<IUpdateDirInfo> UpdateDirs { get; }
    }

    public interface IUpdateDirInfo
    {
        string UpdateDirSrc { get; }
        string UpdateDirDst { get; }
    }

    /// <summary>
    /// The update server: is it open, which version it serves, and the package (a zip).
    /// </summary>
    public interface ITransport
    {
        System.Threading.Tasks.Task<bool> CheckServerIsEnabled();
        System.Threading.Tasks.Task<string> GetVersionAsync();
        System.Threading.Tasks.Task<System.IO.Stream> GetPackageAsync();
    }

    public interface IUpdateExtractHandler
    {
        System.Threading.Tasks.Task<IExtractUpdateInfo> InvokeAsync(string newVersion);
    }

    public interface IUpdateFilesHandler
    {
        void Invoke(string extractDir, string newVersion, string currentVersion);
    }

    public interface IExtractUpdateInfo
    {
        string PathToNewVersionDir { get; }
        string PathToExecuteFile { get; }
        string[] ExecArguments { get; }
    }

    public interface INotificationsProvider
    {
        void ShowErrorUpdateIfNoSpace(string diskName, int minFreeSpaceMb);
        void ShowErrorUpdateNetwork();
    }

    /// <summary>
    /// Contents of version.json beside the agent.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }
    }
}
