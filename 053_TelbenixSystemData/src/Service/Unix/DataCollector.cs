/*
 * Linux implementation of the base data collector: each Generate override builds one part of the
 * system snapshot from files under /etc and /proc and from shell commands run through
 * IProcessRunner. OS data comes from os-release, machine-id and getconf. PC data combines cpuinfo,
 * meminfo and df output. The user and default browser come from id, $USER and xdg-settings.
 * GetParameterValue is the shared parser for the key-value files. The drivers and VipNet parts
 * return null, and exceptions from file reads and size parsing are not caught in this class.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions.Support;
using Telbenix.SystemData.Abstractions.System;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.Models.Soft;
using Telbenix.SystemData.Models.System;
using Telbenix.SystemData.Service;
using Telbenix.SystemData.Support;

using Environment = System.Environment;

namespace Telbenix.SystemData.Service.Unix;

public class DataCollector : Service.DataCollector
{
    private const string MachineIdFilePath = "/etc/machine-id";

    private const string OsInfoFilePath = "/etc/os-release";

    private const string RamInfoFilePath = "/proc/meminfo";

    private const string CpuInfoFilePath = "/proc/cpuinfo";

    private readonly ILogger<DataCollector> _logger;
    private readonly IProcessRunner _processRunner;

    /// <summary>
    /// The base class gets a logger in the base type's category while this class creates its own. A
    /// missing IProcessRunner registration makes GetRequiredService throw.
    /// </summary>
    public DataCollector(
        IServiceProvider serviceProvider,
        ILoggerFactory factory) : base(serviceProvider, factory.CreateLogger<SystemData.Service.DataCollector>())
    {
        _logger = factory.CreateLogger<DataCollector>();

        _processRunner = serviceProvider.GetRequiredService<IProcessRunner>();
    }

    protected override IOSData GenerateOsData()
    {
        _logger.LogTrace("Запрос на генерацию данных о системе");
        // getconf LONG_BIT prints the word size, such as "64", which becomes "x64" once the
        // trailing newline is trimmed.
        var kitRes = _processRunner.RunBashCommand("getconf LONG_BIT");
        var architecture = kitRes.Output;

        var fullCfg = File.ReadAllLines(OsInfoFilePath);

        var fullVersion = GetParameterValue(fullCfg, parameterName: "VERSION_ID");
        var versionInfo = new VersionInfo
        {
            FullVersion = fullVersion,
            // формат vMAJOR.MINOR.PATCH
            Build = "0",
            Major = "0",
            Minor = "0",
        };
        // Example: VERSION_ID="22.04" gives Major "22", Minor "04", and Build stays "0". Parts
        // beyond the third are ignored, and an empty value leaves all three at "0".
        if (!string.IsNullOrEmpty(fullVersion))
        {
            var values = fullVersion.Split('.');
            for (var i = 0; i < values.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        versionInfo.Major = values[i];
                        break;
                    case 1:
                        versionInfo.Minor = values[i];
                        break;
                    case 2:
                        versionInfo.Build = values[i];
                        break;
                }
            }
        }

        // A name containing "astra" but no digit gets the version appended, so a name with
        // VERSION_ID 1.7 ends in " 1.7". A name that already has a digit is used as it is.
        // ProductId is the machine-id file without its trailing newline.
        var prettyName = GetParameterValue(fullCfg, "PRETTY_NAME").Trim();

        var ret = new OSData
        {
            Architecture = "x" + architecture.Trim(),
            IsServer = null,
            Name = (prettyName.ToLower().Contains("astra") && !prettyName.Any(char.IsDigit)) ?
                        $"{prettyName} {versionInfo.FullVersion}" :
                        prettyName,
            SystemType = SystemType.Linux,
            Version = versionInfo,
            ProductId = File.ReadAllText(MachineIdFilePath).TrimEnd(),
        };

        return ret;
    }

    protected override IPcInfo GeneratePcInfo()
    {
        // df -H prints sizes with SI (powers of 1000) suffixes, which GetByteSize converts;
        // ParseHddInfo keeps only the root mount.
        var kitRes = _processRunner.RunBashCommand("df -H");
        var output = kitRes.Output;

        // "filesystem       Size    Used    Used    Use%    Mounted on";

        var computerInfo = new PcInfo()
        {
            CpuInfo = GetProcessorInfo(),
            FileStorageInfos = ParseHddInfo(output),
            RamInfo = GetRamInfo(),
            Name = Environment.MachineName,
        };

        return computerInfo;
    }

    protected override IUserInSystemInfo GenerateUserInSystemInfo()
    {
        // Admin means effective uid 0. The user name is the $USER variable of the spawned shell,
        // so it is empty when that variable is unset.
        var uidKit = _processRunner.RunBashCommand("id -u");

        var admin = new UserInSystemInfo
        {
            IsUserAdmin = uidKit.Output.Trim() == "0",
            UserName = _processRunner.RunBashCommand("echo $USER").Output.Trim(),
        };

        return admin;
    }

    protected override IEnumerable<IBrowserInfo> GenerateBrowserInfos()
    {
        // xdg-settings prints a desktop file name such as "browser.desktop", and stripping
        // ".desktop" leaves a name that is then run as a command. That name is single-quoted for
        // the shell, with any embedded quote written as '\''.
        var defaultBrowser = _processRunner.RunBashCommand("xdg-settings get default-web-browser")
            .Output
            .Replace(".desktop", string.Empty);

        // Гексограм имееет вид: Hexogrand Browser 2.2.2
        // Chrome имееет вид: Chrome 120.0.6099.71
        // Edge имееет вид: Microsoft Edge 120.0.2210.77
        // FireFox имееет вид: Mozilla Firefox 121.0.1
        // Chromium* имееет вид: Chromium 120.0.6099.224 Built on Ubuntu , running on Ubuntu 22.04 
        var verKit = _processRunner.RunBashCommand("'" + defaultBrowser.Trim().Replace("'", "'\\''") + "' --version");

        var version = verKit.Output.Trim();
        var displayVerStr = version;
        if (!string.IsNullOrEmpty(version))
        {
            // Keeps the first dotted number, so "Browser 121.0.1" gives "121.0.1". When nothing
            // matches, the full --version output is kept.
            var rgMatch = Regex.Match(version, pattern: @"\d+(\.\d+)+");
            if (rgMatch.Success)
            {
                displayVerStr = rgMatch.Value;
            }
        }

        _logger.LogInformation(version+" "+ displayVerStr);
        // Always a single entry marked as default; no other browsers are listed.
        return new List<IBrowserInfo>(1)
        {
            new BrowserInfo()
            {
                IsDefault = true,
                Name = defaultBrowser.Trim(),
                Version = displayVerStr,
                RunCommand = null,
                InstallIn = InstallIn.Software,
            },
        };
    }

    protected override IDrivers GenerateDrivers()
    {
        return null;
    }

    protected override IVipNet GenerateVipNetInfo()
    {
        return null;
    }

    /// <summary>
    /// Returns the first line that contains the name, as a substring match, with the name and every
    /// ':' and '=' removed, then trimmed and unquoted. Example: PRETTY_NAME="Example Linux 1.2"
    /// gives Example Linux 1.2. Colons inside the value are removed too, and no match gives an
    /// empty string.
    /// </summary>
    private static string GetParameterValue(string[] output, string parameterName)
    {
        var parametrValue = string.Empty;
        foreach (var row in output)
        {
            if (row.Contains(parameterName))
            {
                parametrValue = row
                    .Replace(parameterName, string.Empty)
                    .Replace(":", string.Empty)
                    .Replace("=", string.Empty)
                    .Trim()
                    .Trim('"');
                break;
            }
        }

        return parametrValue;
    }

    /// <summary>
    /// meminfo lines look like "MemTotal:  16318788 kB", so ByteSize.Parse receives "16318788 kB".
    /// AvailableSize is taken from MemFree.
    /// </summary>
    protected IRamInfo GetRamInfo()
    {
        var cfg = File.ReadAllLines(RamInfoFilePath);

        var size = GetParameterValue(cfg, "MemTotal");
        var free = GetParameterValue(cfg, "MemFree");

        var ramInfo = new RamInfo()
        {
            AvailableSize = ByteSizeLib.ByteSize.Parse(free),
            TotalSize = ByteSizeLib.ByteSize.Parse(size),
        };

        return ramInfo;
    }

    /// <summary>
    /// cpuinfo repeats a block for each logical processor and GetParameterValue takes the first
    /// match, so these values come from the first block. vendor_id fills the Architecture field.
    /// </summary>
    private ICpuInfo GetProcessorInfo()
    {
        var cfg = File.ReadAllLines(CpuInfoFilePath);

        var processor = new CpuInfo()
        {
            Name = GetParameterValue(cfg, "model name"),
            CoresCount = GetParameterValue(cfg, "cpu cores"),
            Architecture = GetParameterValue(cfg, "vendor_id"),
        };

        return processor;
    }

    /// <summary>
    /// Reads only rows that start with /dev. The columns are Filesystem, Size, Used, Avail, Use%
    /// and Mounted on, so index 1 is the total, 3 is the available space and 5 is the mount point.
    /// Example: "/dev/sda1 105G 40G 60G 40% /" adds one entry of 105 GB total and 60 GB available.
    /// Rows with other mount points are skipped.
    /// </summary>
    private static IList<IFileStorageInfo> ParseHddInfo(string commandResult)
    {
        var fileStorageInfos = new List<IFileStorageInfo>();

        foreach (var row in commandResult.Split([Environment.NewLine], StringSplitOptions.None))
        {
            if(row.StartsWith("/dev"))
            {
                var words = row
                    .Split(' ')
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .ToArray();

                var mount = words[5];
                if (mount == "/")
                {
                    var totalSize = GetByteSize(words[1]);
                    var availableSize = GetByteSize(words[3]);

                    fileStorageInfos.Add(new FileStorageInfo
                    {
                        AvailableSize = availableSize,
                        TotalSize = totalSize,
                        RootPath = mount,
                    });
                }
            }
        }


        return fileStorageInfos;
    }

    /// <summary>
    /// df -H uses SI suffixes such as "T", "G", "M" and "k"; any other suffix throws.
    /// </summary>
    private static ByteSizeLib.ByteSize GetByteSize(string value)
    {
        // Suffixes are tested from largest to smallest and the first one found wins, so "1.5G"
        // gives FromGigaBytes(1.5). "B" is also accepted, while a value with none of these
        // letters, such as a bare "0", reaches the throw.
        if (value.Contains("T")) return ByteSizeLib.ByteSize.FromTeraBytes(double.Parse(value.Replace("T", string.Empty)));
        else if (value.Contains("G")) return ByteSizeLib.ByteSize.FromGigaBytes(double.Parse(value.Replace("G", string.Empty)));
        else if (value.Contains("M")) return ByteSizeLib.ByteSize.FromMegaBytes(double.Parse(value.Replace("M", string.Empty)));
        else if (value.Contains("k")) return ByteSizeLib.ByteSize.FromKiloBytes(double.Parse(value.Replace("k", string.Empty)));
        else if (value.Contains("B")) return ByteSizeLib.ByteSize.FromBytes(double.Parse(value.Replace("B", string.Empty)));

        throw new Exception("Unsupported size mask " + value);
    }
}
