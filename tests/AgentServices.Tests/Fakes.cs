using BelsaNia.Interfaces.SystemInfo;
using ByteSizeLib;
using Helpers.Interfaces;
using TA.Services.Interfaces.LifeTimeControlling;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;
using TA.Ui.Interfaces.Models;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions.Support;
using Telbenix.SystemData.Abstractions.System;
using Updater.Interfaces;

namespace AgentServices.Tests;

/// <summary>An agent installed in a temporary home folder: HomeFolder/Version is its executable folder.</summary>
public sealed class FakeCommonInfo : ICommonInfo
{
    public FakeCommonInfo(string version)
    {
        CurrentVersion = version;
        HomeFolder = Directory.CreateTempSubdirectory("ta-home").FullName;
        Directory.CreateDirectory(ExecutableFolder);
    }
    public string CurrentVersion { get; }
    public int ProtocolVersion => 6;
    public string HomeFolder { get; }
    public string ExecutableFolder => Path.Combine(HomeFolder, CurrentVersion);
    public string EnvironmentFolder => HomeFolder;
    public string ExecutablePath => Path.Combine(HomeFolder, "BelsaNiaLaunch.sh");
}

public sealed class FakeTray : ITrayAccessor
{
    public List<(bool IsTerminal, string Version)> Modes { get; } = new();
    public void AppendModeInfo(bool isTerminal, string masterVersion) => Modes.Add((isTerminal, masterVersion));
    public List<string> Icon { get; } = new();
    public void TurnOnTrayIcon() => Icon.Add("on");
    public void TurnOffTrayIcon() => Icon.Add("off");
}

public sealed class FakeUi : IUiOperation
{
    public List<NotificationInfo> Notifications { get; } = new();
    public Task<string> SelectDirectoryByUser(string description) => Task.FromResult(string.Empty);
    public void QueueNotification(NotificationInfo notificationInfo) => Notifications.Add(notificationInfo);
    public int UnavailableWindows;
    public Task ShowMasterAgentUnavailableErrorWindow()
    {
        UnavailableWindows++;
        Console.WriteLine("master agent unavailable window");
        return Task.CompletedTask;
    }
    public Task ShowCpLicenseExpiredWindow() => Task.CompletedTask;
    public Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate) => Task.CompletedTask;
    public Task ShowWindowWrapper(Func<Task> showWindowFunc) => showWindowFunc();
}

public sealed class FakeUpdaterManager : IUpdaterManager
{
    public int Signals;
    public void SignalUpdate() => Interlocked.Increment(ref Signals);
}

public sealed class FakeRestart : IRestartAgentService
{
    public TaskCompletionSource Restarted { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    public void RestartAgentNow() => Restarted.TrySetResult();
}

public sealed class NoOwnerChange : IFileOwnerChanger
{
    public List<string> Changed { get; } = new();
    public void ChangeDirectoryOwnerRecursive(string dirPath) => Changed.Add(dirPath);
    public void ChangeFileOwner(string filePath) => Changed.Add(filePath);
}

/// <summary>A fixed description of a Linux machine.</summary>
public sealed class FakeSystemData : IDataCollector, IOSData, IPcInfo, IUserInSystemInfo, ISoftwareInfo, ICpuInfo, IRamInfo
{
    public IOSData GetOsData => this;
    public IPcInfo GetPcInfo => this;
    public IUserInSystemInfo GetUserInSystemInfo => this;
    public IAppInfo GetAppInfo => null;
    public ISoftwareInfo GetSoftwareInfo => this;
    public IList<ICryptoStorage> GetStorages => new List<ICryptoStorage>();
    public IList<ICertInStorageInfo> GetCertificates(StorageType storageType, CancellationToken cancellationToken) => new List<ICertInStorageInfo>();

    public string Name => "Debian GNU/Linux 13";
    public string Architecture => "x64";
    public bool? IsServer => false;
    public SystemType SystemType => SystemType.Linux;
    public IVersionInfo Version => null;
    public string ProductId => "machine-1";
    public CompatibilityMode CompatibilityMode => CompatibilityMode.None;

    string IPcInfo.Name => "pc-1";
    public ICpuInfo CpuInfo => this;
    public IRamInfo RamInfo => this;
    public IList<IFileStorageInfo> FileStorageInfos => new List<IFileStorageInfo>();
    string ICpuInfo.Name => "cpu";
    public string CoresCount => "4";
    public ByteSize TotalSize => ByteSize.FromMegaBytes(4096);
    public ByteSize AvailableSize => ByteSize.FromMegaBytes(1024);

    public bool IsUserAdmin => false;
    public string UserName => "DOMAIN\\user1";

    public ICryptoProviders CryptoProviders => null;
    public IEnumerable<IBrowserInfo> Browsers => Array.Empty<IBrowserInfo>();
    public IDrivers Drivers => null;
    public IEnumerable<IAntivirusInfo> Antiviruses => Array.Empty<IAntivirusInfo>();
}

/// <summary>CryptoPro's settings: whether it is installed and the token libraries each token type names.</summary>
public sealed class FakeCryptoPro : Telbenix.SystemData.Abstractions.CryptoAdapter.ICryptoProInfoAdapter
{
    public bool Installed = true;
    public Dictionary<IxdeTro.Interface.Base.TokenType, Dictionary<string, string>> Libs { get; } = new();
    public bool IsCryptoExist() => Installed;
    public Dictionary<string, string> GetLibStatus(IxdeTro.Interface.Base.TokenType tokenLib) => Libs.GetValueOrDefault(tokenLib);
    public int GetCurrentLicenseErrorLevel() => 0;
    public Dictionary<string, string> SetLibStatus(IxdeTro.Interface.Base.TokenType tokenLib, Dictionary<string, string> statusParams) => throw new NotSupportedException();
    public bool? IsLicenseValid() => throw new NotSupportedException();
    public bool? IsLicenseValid(string majorVersion, string minorVersion) => throw new NotSupportedException();
    public DateTime? InstallCryptoDate() => throw new NotSupportedException();
    public Telbenix.SystemData.Abstractions.CryptoAdapter.Models.LicenseInformation GetLicenseInfo(string majorVersion, string minorVersion) => throw new NotSupportedException();
    public Telbenix.SystemData.Abstractions.CryptoAdapter.Models.LicenseInformation GetLicenseInfo() => throw new NotSupportedException();
    public Telbenix.SystemData.Abstractions.CryptoAdapter.Enums.CryptoProInstallStatusOfPasswordSave SetPasswordSaveAlways() => throw new NotSupportedException();
    public string GetProductIdentificatorOfCurrentVersion() => throw new NotSupportedException();
    public string GetCurrentLicense() => throw new NotSupportedException();
    public bool? ActivateCryptoPro(string serial) => throw new NotSupportedException();
    public bool? CheckRgnStatus() => throw new NotSupportedException();
    public string GetCspVersion() => throw new NotSupportedException();
    public void SetCurrentLicenseErrorLevel(int licErrorLevel) => throw new NotSupportedException();
}

/// <summary>The installer id and the organisations' auto-operation counts that the statistics report reads.</summary>
public sealed class FakeAgentRecords : TA.SW.Abstractions.Services.Common.IIdSourceFileWorker, TA.OS.Abstractions.Interfaces.Services.IOrgStatDbAdapter
{
    public TA.SW.Abstractions.Models.Common.SourceFileInfo GetActualIdFromHomeDir() => null;
    public string GetActualIdFromVersionDir() => "installer-7";
    public void IncrementSuccessOperationsCount(Guid orgId) { }
    public void ResetAllSuccessOperations() { }
    public IReadOnlyCollection<TA.OS.Abstractions.Models.AutoOperationUsageDto> GetOperationUsagesByInn(TA.OS.Abstractions.Enums.AutoOperation operation) =>
        operation == TA.OS.Abstractions.Enums.AutoOperation.ImportHistory
            ? new[] { new TA.OS.Abstractions.Models.AutoOperationUsageDto { Inn = "7701000001", SuccessCount = 3 } }
            : Array.Empty<TA.OS.Abstractions.Models.AutoOperationUsageDto>();
}

/// <summary>The crypto library's settings, which the agent takes from its configuration.</summary>
public sealed class CryptoSettings : IxdeTro.Interface.Base.ICrossCryptoSettings
{
    public string TspServerAddress => "http://127.0.0.1:9/tsp";
    public System.Security.Cryptography.X509Certificates.StoreLocation? StoreLocationDefault => System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser;
    public int? MaxFileSizeInMemory => 1 << 20;
    public string TempFilePath => Path.GetTempPath();
    public bool? DisableCheckPrivateKeyDateValidity => true;
    public IxdeTro.Interface.Base.IProxySettings ProxySettings => null;
}

/// <summary>A queue limit of 1 whose first read runs OnRead, e.g. a CancelHandling call while the worker runs.</summary>
public sealed class CancelOnFirstLimitRead : TA.Services.Interfaces.Queue.IQueueHandlerConfig
{
    public Action? OnRead;
    public int TasksCountLimit { get { Interlocked.Exchange(ref OnRead, null)?.Invoke(); return 1; } }
}
