using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using ByteSizeLib;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions.System;
using Telbenix.SystemData.Models.Soft;
using Telbenix.SystemData.Models.System;

using Environment = System.Environment;

namespace Telbenix.SystemData.Service.Windows;

/// <summary>
/// Windows twin of the Unix collector: reads the registry, the drives and the memory status.
/// </summary>
public class DataCollector : Service.DataCollector
{
    private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
    private const string CpuKey = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";
    private const string HttpUserChoiceKey = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

    private static readonly string[] UninstallKeys =
    {
        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
    };

    private readonly ILogger<DataCollector> _logger;

    public DataCollector(IServiceProvider serviceProvider, ILoggerFactory factory)
        : base(serviceProvider, factory.CreateLogger<SystemData.Service.DataCollector>())
    {
        _logger = factory.CreateLogger<DataCollector>();
    }

    protected override IOSData GenerateOsData()
    {
        using var key = Registry.LocalMachine.OpenSubKey(CurrentVersionKey);
        var build = key?.GetValue("CurrentBuildNumber")?.ToString() ?? Environment.OSVersion.Version.Build.ToString();
        var major = key?.GetValue("CurrentMajorVersionNumber")?.ToString() ?? Environment.OSVersion.Version.Major.ToString();
        var minor = key?.GetValue("CurrentMinorVersionNumber")?.ToString() ?? Environment.OSVersion.Version.Minor.ToString();

        return new OSData
        {
            Name = key?.GetValue("ProductName")?.ToString() ?? Environment.OSVersion.VersionString,
            Architecture = Environment.Is64BitOperatingSystem ? "x64" : "x32",
            IsServer = key?.GetValue("InstallationType")?.ToString()?.Contains("Server", StringComparison.OrdinalIgnoreCase),
            SystemType = SystemType.Windows,
            Version = new VersionInfo { Major = major, Minor = minor, Build = build, FullVersion = $"{major}.{minor}.{build}" },
            ProductId = key?.GetValue("ProductId")?.ToString(),
            CompatibilityMode = CompatibilityMode.None
        };
    }

    protected override IPcInfo GeneratePcInfo()
    {
        using var cpuKey = Registry.LocalMachine.OpenSubKey(CpuKey);
        var systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
        var memoryStatus = new MemoryStatusEx { Length = (uint)Marshal.SizeOf<MemoryStatusEx>() };
        GlobalMemoryStatusEx(ref memoryStatus);

        return new PcInfo
        {
            Name = Environment.MachineName,
            CpuInfo = new CpuInfo
            {
                Name = cpuKey?.GetValue("ProcessorNameString")?.ToString()?.Trim(),
                CoresCount = Environment.ProcessorCount.ToString(),
                Architecture = RuntimeInformation.OSArchitecture.ToString()
            },
            RamInfo = new RamInfo
            {
                TotalSize = ByteSize.FromBytes(memoryStatus.TotalPhys),
                AvailableSize = ByteSize.FromBytes(memoryStatus.AvailPhys)
            },
            FileStorageInfos = DriveInfo.GetDrives()
                .Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady)
                .Select(drive => (IFileStorageInfo)new FileStorageInfo
                {
                    IsMain = drive.RootDirectory.FullName == systemRoot,
                    RootPath = drive.RootDirectory.FullName,
                    TotalSize = ByteSize.FromBytes(drive.TotalSize),
                    AvailableSize = ByteSize.FromBytes(drive.AvailableFreeSpace)
                }).ToList()
        };
    }

    protected override IUserInSystemInfo GenerateUserInSystemInfo()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new UserInSystemInfo
        {
            UserName = identity.Name,
            IsUserAdmin = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator)
        };
    }

    protected override IEnumerable<IBrowserInfo> GenerateBrowserInfos()
    {
        // ProgId of the http handler, e.g. "ChromeHTML", whose open command starts the browser.
        using var choiceKey = Registry.CurrentUser.OpenSubKey(HttpUserChoiceKey);
        var progId = choiceKey?.GetValue("ProgId")?.ToString();
        if (string.IsNullOrEmpty(progId))
            return new List<IBrowserInfo>();

        using var commandKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command");
        var command = commandKey?.GetValue(null)?.ToString();
        var exePath = command?.StartsWith('"') == true ? command.Split('"')[1] : command?.Split(' ')[0];
        var versionInfo = File.Exists(exePath) ? FileVersionInfo.GetVersionInfo(exePath) : null;
        _logger.LogInformation($"Браузер по умолчанию [{progId}] [{exePath}]");

        return new List<IBrowserInfo>(1)
        {
            new BrowserInfo
            {
                IsDefault = true,
                Name = versionInfo?.ProductName ?? progId,
                Version = versionInfo?.ProductVersion,
                RunCommand = command,
                InstallIn = InstallIn.Software
            }
        };
    }

    protected override IDrivers GenerateDrivers()
    {
        var ruToken = FindInstalled("Rutoken").FirstOrDefault();
        var jaCarta = FindInstalled("JaCarta").FirstOrDefault();
        if (ruToken is null && jaCarta is null)
            return null;

        return new Drivers { RuToken = ruToken, JaCarta = jaCarta };
    }

    protected override IVipNet GenerateVipNetInfo()
    {
        var products = FindInstalled("ViPNet")
            .Select(product => new VipNetProduct { Name = product.Name, Version = product.Version })
            .ToList();
        if (products.Count == 0)
            return null;

        return new VipNet
        {
            Products = products,
            IsAnyCspProduct = products.Any(product => product.Name.Contains("CSP", StringComparison.OrdinalIgnoreCase))
        };
    }

    /// <summary>
    /// Installed programs (uninstall entries) whose display name contains the given text.
    /// </summary>
    private static IEnumerable<DriverInfo> FindInstalled(string namepart)
    {
        foreach (var uninstallKey in UninstallKeys)
        {
            using var key = Registry.LocalMachine.OpenSubKey(uninstallKey);
            if (key is null)
                continue;

            foreach (var subKeyName in key.GetSubKeyNames())
            {
                using var subKey = key.OpenSubKey(subKeyName);
                var displayName = subKey?.GetValue("DisplayName")?.ToString();
                if (displayName is null || !displayName.Contains(namepart, StringComparison.OrdinalIgnoreCase))
                    continue;

                yield return new DriverInfo
                {
                    Name = displayName,
                    Version = subKey.GetValue("DisplayVersion")?.ToString(),
                    InstallLocation = subKey.GetValue("InstallLocation")?.ToString(),
                    InstallDate = DateTime.TryParseExact(subKey.GetValue("InstallDate")?.ToString(), "yyyyMMdd",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null
                };
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MemoryStatusEx
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhys;
        public ulong AvailPhys;
        public ulong TotalPageFile;
        public ulong AvailPageFile;
        public ulong TotalVirtual;
        public ulong AvailVirtual;
        public ulong AvailExtendedVirtual;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);
}
