/*
 * Builds one statistics report per Handle call by creating a report object and filling it block by
 * block. The data comes from the system data collector, common installation info, the installer id
 * source, a crypto license adapter, an organisation statistics store and the recorded method-call
 * statistics. Each block appends named items with child values, writing flags as "1"/"0" and sizes
 * as whole kilobytes formatted with the invariant culture. Most blocks catch and log their own
 * exceptions, so one failing source leaves the rest of the report intact. The PcInfo container
 * creation and the crypto storage block are not wrapped, so their exceptions leave Handle.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatSender;
using StatSender.Interfaces;
using BelsaNia.Interfaces.SystemInfo;
using TA.SW.Abstractions.Services.Common;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.Enums;
using TA.OS.Abstractions.Enums;
using TA.OS.Abstractions.Interfaces.Services;

namespace StatInfo.Services
{
    public class StatisticsHandler : IStatisticsHandler
    {
        private readonly ILogger<StatisticsHandler> _logger;
        private readonly IMethodStatistics _methodStatistics;
        private readonly ICommonInfo _commonInfo;
        private readonly IIdSourceFileWorker _idSourceFileWorker;
        private readonly IDataCollector _dataCollector;
        private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
        private readonly IOrgStatDbAdapter _orgStatDbAdapter;

        public StatisticsHandler(
            ILogger<StatisticsHandler> logger,
            IMethodStatistics methodStatistics,
            ICommonInfo commonInfo,
            IIdSourceFileWorker idSourceFileWorker,
            IDataCollector dataCollector,
            ICryptoProInfoAdapter cryptoProInfoAdapter,
            IOrgStatDbAdapter orgStatDbAdapter)
        {
            _logger = logger;
            _methodStatistics = methodStatistics;
            _commonInfo = commonInfo;
            _idSourceFileWorker = idSourceFileWorker;
            _dataCollector = dataCollector;
            _cryptoProInfoAdapter = cryptoProInfoAdapter;
            _orgStatDbAdapter = orgStatDbAdapter;
        }

        public IStatData Handle()
        {
            // Every Add* call below mutates this single object, which is returned as is once all
            // blocks have run.
            IStatData statData = StatSenderHelper.CreateStatDataFormat("txa_0003");

            // Blocks run in a fixed sequence against the same report. A block that throws inside
            // its own try keeps whatever it added before the failure, because each item is
            // attached to the report before its values are filled in.
            AddInstallerInfoBlock(statData);
            AddCommonBlock(statData);
            AddMachineIdentificationBlock(statData);
            AddOsInfoBlock(statData);
            AddPcInfoBlock(statData);
            AddDriverVersionBlock(statData);
            AddCryptoStoragesBlock(statData);
            AddMethodStatistics(statData);
            AddAutoOperationUsagesBlock(statData);

            return statData;
        }

        /// <summary>
        /// Добавить информацию о том, с помощью какой версии установщика был установлен агент
        /// </summary>
        private void AddInstallerInfoBlock(IStatData statData)
        {
            try
            {
                string installerId = _idSourceFileWorker.GetActualIdFromVersionDir();

                // The installer id is stored as a top-level value of the report, not inside a
                // child item.
                statData.AddIfNotNullOrEmpty("InstallerId", installerId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию об установщике!");
            }
        }

        private void AddCommonBlock(IStatData statData)
        {
            try
            {
                IStatItem statItem = statData.Add("Common");

                statItem.Add("TAVer", _commonInfo.CurrentVersion);
                // Convert.ToByte on a bool gives 1 or 0, so the stored value is the string "1" or
                // "0"; every flag in the report uses this encoding.
                statItem.Add("IsUserAnAdmin", Convert.ToByte(_dataCollector.GetUserInSystemInfo.IsUserAdmin).ToString());
                statItem.Add("PathToRootDir", _commonInfo.HomeFolder);

                CompatibilityMode compatibilityMode = _dataCollector.GetOsData.CompatibilityMode;

                // The compatibility entry is written only for a mode other than None; otherwise
                // the key is absent rather than written as None.
                if (compatibilityMode != CompatibilityMode.None)
                {
                    statItem.Add("CompatibilityLayer", compatibilityMode.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить общую информацию");
            }
        }

        private void AddMachineIdentificationBlock(IStatData statData)
        {
            try
            {
                IStatItem statItem = statData.Add("MachineIdentification");

                statItem.Add("Id", _dataCollector.GetOsData.ProductId);
                statItem.Add("PcName", _dataCollector.GetPcInfo.Name);
                statItem.Add("UserName", Environment.UserName);
                statItem.Add("UserNameWithDomain", _dataCollector.GetUserInSystemInfo.UserName);
                statItem.Add("FullIdentify", $"{_dataCollector.GetOsData.ProductId}_{_dataCollector.GetUserInSystemInfo.UserName}");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию о машине");
            }
        }

        private void AddOsInfoBlock(IStatData statData)
        {
            try
            {
                IStatItem statItem = statData.Add("OSInfo");
                // The last space separates the OS name from its version: for "Foo Bar 11" the
                // index is 7, so Name becomes "Foo Bar" while FullName keeps the whole string.
                int startIndexOfVersion = _dataCollector.GetOsData.Name.LastIndexOf(' ');

                // A name without any space throws, and the catch below logs it, leaving the OSInfo
                // item already added but with no children.
                if (startIndexOfVersion == -1)
                    throw new Exception($"Не удалось обработать информацию об операционной системе [{_dataCollector.GetOsData.Name}]");

                bool isLinux = _dataCollector.GetOsData.SystemType == SystemType.Linux;

                statItem.Add("FullName", _dataCollector.GetOsData.Name);
                statItem.Add("Name", _dataCollector.GetOsData.Name.Substring(0, startIndexOfVersion));
                statItem.Add("Ver", _dataCollector.GetOsData.Version.FullVersion);
                statItem.Add("Bitness", _dataCollector.GetOsData.Architecture);
                statItem.Add("IsLinux", Convert.ToByte(isLinux).ToString());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию об операционной системе");
            }
        }

        private void AddPcInfoBlock(IStatData statData)
        {
            // This container is added outside any try, so a failure here leaves Handle. Each child
            // block catches its own errors, so a failed child still leaves the PcInfo item in
            // place.
            IStatItem pcInfoItem = statData.Add("PcInfo");

            AddCpuBlock(pcInfoItem);
            AddRamBlock(pcInfoItem);
            AddDisksBlock(pcInfoItem);
            AddBrowsersBlock(pcInfoItem);
            AddCryptoProvidersBlock(pcInfoItem);
        }

        private void AddCpuBlock(IStatItem statItem)
        {
            try
            {
                IStatItem cpuItem = statItem.Add("Cpu");
                // Case-insensitive substring test on the CPU name. IsAmd below is its plain
                // negation, so any CPU whose name lacks the substring gets IsAmd set to 1.
                bool isCpuIntel = _dataCollector.GetPcInfo.CpuInfo.Name.Contains("Intel", StringComparison.InvariantCultureIgnoreCase);

                cpuItem.Add("FullName", _dataCollector.GetPcInfo.CpuInfo.Name);
                cpuItem.Add("IsIntel", Convert.ToByte(isCpuIntel).ToString());
                cpuItem.Add("IsAmd", Convert.ToByte(!isCpuIntel).ToString());
                cpuItem.Add("Cores", _dataCollector.GetPcInfo.CpuInfo.CoresCount);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию о процессоре");
            }
        }

        private void AddRamBlock(IStatItem statItem)
        {
            try
            {
                IStatItem ramItem = statItem.Add("Ram");

                // Sizes are converted to unsigned 64-bit values and formatted with the invariant
                // culture, so the output does not depend on the machine locale.
                ramItem.Add("AvailableKb", 
                    Convert.ToUInt64(_dataCollector.GetPcInfo.RamInfo.AvailableSize.KiloBytes).ToString(CultureInfo.InvariantCulture));

                ramItem.Add("FullKb", 
                    Convert.ToUInt64(_dataCollector.GetPcInfo.RamInfo.TotalSize.KiloBytes).ToString(CultureInfo.InvariantCulture));

                // Occupied is derived rather than read: total minus available, e.g. 8000000 total
                // and 3000000 available gives 5000000. A negative difference makes
                // Convert.ToUInt64 throw OverflowException, which the catch logs after the first
                // two keys were already added.
                ramItem.Add("OccupiedKb",
                    Convert.ToUInt64(_dataCollector.GetPcInfo.RamInfo.TotalSize.KiloBytes - _dataCollector.GetPcInfo.RamInfo.AvailableSize.KiloBytes)
                        .ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию об оперативной памяти");
            }
        }

        private void AddDisksBlock(IStatItem statItem)
        {
            try
            {
                IStatItem disksItem = statItem.Add("Disks");

                // One Disk child is added per storage entry, all under the same item name, so the
                // entries are told apart by RootPath.
                foreach (var driveInfo in _dataCollector.GetPcInfo.FileStorageInfos)
                {
                    IStatItem diskItem = disksItem.Add("Disk");
                    // Marks the drive holding the executable folder by comparing that folder's
                    // root with each drive's root using plain string equality. A difference in
                    // case or trailing separator yields 0 for every drive.
                    bool isDiskOfTa = Path.GetPathRoot(_commonInfo.ExecutableFolder) == driveInfo.RootPath;

                    diskItem.Add("DiskOfTA", Convert.ToByte(isDiskOfTa).ToString());
                    diskItem.Add("RootPath", driveInfo.RootPath);
                    diskItem.Add("AvailableKb", 
                        Convert.ToUInt64(driveInfo.AvailableSize.KiloBytes).ToString(CultureInfo.InvariantCulture));

                    diskItem.Add("FullKb", 
                        Convert.ToUInt64(driveInfo.TotalSize.KiloBytes).ToString(CultureInfo.InvariantCulture));

                    // Uses the same total-minus-available derivation as the RAM block. A throw
                    // here keeps the disks already written and ends the loop.
                    diskItem.Add("OccupiedKb",
                        Convert.ToUInt64(driveInfo.TotalSize.KiloBytes - driveInfo.AvailableSize.KiloBytes)
                            .ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию о дисках");
            }
        }

        private void AddBrowsersBlock(IStatItem statItem)
        {
            try
            {
                // Only the first browser flagged as default is reported; other installed browsers
                // are not written.
                var defaultBrowser = _dataCollector.GetSoftwareInfo.Browsers.FirstOrDefault(x => x.IsDefault);

                if (defaultBrowser is null)
                {
                    // With no default browser the Browsers item is omitted entirely rather than
                    // left empty.
                    _logger.LogWarning("Дефолтный браузер не был найден");
                    return;
                }
                
                IStatItem browsers = statItem.Add("Browsers");
                IStatItem browser = browsers.Add("Browser");
               
                browser.Add("Name", defaultBrowser.Name);
                browser.Add("Version", defaultBrowser.Version);
                browser.Add("NameAndVersion", $"{defaultBrowser.Name} {defaultBrowser.Version}");
                // Always 1, since only the default browser reaches this point.
                browser.Add("IsDefault", Convert.ToByte(true).ToString());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию о браузерах");
            }
        }

        private void AddCryptoProvidersBlock(IStatItem statItem)
        {
            try
            {
                var cryptoPro = _dataCollector.GetSoftwareInfo.CryptoProviders.CryptoPro;

                // Shared between the two provider sections, so the container is created once by
                // whichever provider is found first, and not at all when neither is found.
                IStatItem cryptoProvidersItem = null;

                if (cryptoPro is not null)
                {
                    cryptoProvidersItem = statItem.Add("CryptoProviders");
                    IStatItem cryptoProItem = cryptoProvidersItem.Add("CryptoPro");

                    cryptoProItem.Add("Version", cryptoPro.Version.FullVersion);
                    cryptoProItem.Add("NameAndVersion", $"CryptoPro {cryptoPro.Version.FullVersion}");
                    // The license error level comes from a separate adapter, not from the
                    // collected provider data.
                    cryptoProItem.Add("LicenseErrorLevel", _cryptoProInfoAdapter.GetCurrentLicenseErrorLevel().ToString());

                    // The license entry is written only when an expiry date exists. It is
                    // formatted as two-digit day, two-digit month and four-digit year separated by
                    // dots.
                    if (cryptoPro.License.ExtendData?.ExpireDate is not null)
                    {
                        cryptoProItem.Add(
                            "License",
                            cryptoPro.License.ExtendData?.ExpireDate?.ToString("dd.MM.yyyy"));
                    }
                }

                // Picks the first product of the second provider whose name contains "CSP", using
                // an ordinal, case-sensitive match. The null-conditional chain makes a missing
                // provider or product list end the method the same way as no match.
                var vipNetProduct = _dataCollector.GetSoftwareInfo.CryptoProviders?.VipNet?.Products?.FirstOrDefault(x => x.Name.Contains("CSP"));

                if (vipNetProduct is null)
                    return;

                // Reuses the container created above when the first provider was present, so both
                // providers sit under one CryptoProviders item.
                if (cryptoProvidersItem is null)
                {
                    cryptoProvidersItem = statItem.Add("CryptoProviders");
                }
                
                IStatItem vipNetItem = cryptoProvidersItem.Add("VipNet");

                vipNetItem.Add("Version", vipNetProduct.Version);
                vipNetItem.Add("NameAndVersion", $"VipNet {vipNetProduct.Version}");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию о Крипто провайдерах");
            }
        }

        private void AddMethodStatistics(IStatData statData)
        {
            try
            {
                // The methods item is added before the emptiness check, so it is present but has
                // no children when nothing was recorded.
                IStatItem methodsBlock = statData.Add("methods");

                if (!_methodStatistics.Any())
                {
                    _logger.LogTrace("Статистика по вызванным методам отсутствует");
                    return;
                }

                // Flattens every recorded entry from the nested collections and groups the entries
                // by call result type. For example, three calls, two with one result type and one
                // with another, give two groups holding two and one entries.
                var methodCalls = _methodStatistics.SelectMany(x => x.Value.Values)
                    .GroupBy(k => k.CallResultType, v => v).ToDictionary(k => k.Key, v => v.Select(q => q).ToArray());

                foreach (var methodsByCallResult in methodCalls)
                {
                    // Each result type becomes a child named by its ToString. Each method under it
                    // becomes a child named by the method name, with the call count as its value
                    // and the average time as a nested AvgTimeMs value.
                    var methodsByCallResultItem = methodsBlock.Add(methodsByCallResult.Key.ToString());

                    foreach (var method in methodsByCallResult.Value)
                    {
                        IStatItem methodItem = methodsByCallResultItem.Add(method.Name, method.CallCount.ToString());
                         
                        methodItem.Add("AvgTimeMs", method.AvgTimeMs.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить статистику о вызове методов");
            }
        }

        private void AddDriverVersionBlock(IStatData statData)
        {
            try
            {
                var driversInfo = _dataCollector.GetSoftwareInfo.Drivers;

                // A null driver collection skips both driver keys, and only a warning is logged.
                if (driversInfo is null)
                {
                    _logger.LogWarning($"Блок драйверов в статистике пустой. Считаем что не удалось собрать о них информацию.");
                    return;
                }

                // Driver versions go at the report's top level rather than into a nested block.
                // The null-conditional passes null when a driver entry is absent.
                statData.AddIfNotNullOrEmpty(
                    "RuTokenDriverVer",
                    driversInfo.RuToken?.Version);

                statData.AddIfNotNullOrEmpty(
                    "JacartaDriverVer",
                    driversInfo.JaCarta?.Version);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить версию используемого драйвера");
            }
        }

        private void AddCryptoStoragesBlock(IStatData statData)
        {
            // Unlike most blocks, this one has no try/catch. An exception from the collector or a
            // storage entry leaves Handle, so the method statistics and auto-operation blocks that
            // follow are not added.
            var cryptoStorageInfos = _dataCollector.GetStorages;

            // A null list and an empty list both omit the CryptoStorages item entirely.
            if (cryptoStorageInfos is null || cryptoStorageInfos.Count == 0)
                return;

            IStatItem cryptoStoragesItem = statData.Add("CryptoStorages");

            foreach (var cryptoStorageInfo in cryptoStorageInfos)
            {
                IStatItem cryptoStorageItem = cryptoStoragesItem.Add("CryptoStorage");

                cryptoStorageItem.Add("SerialNumber", cryptoStorageInfo.SerialNumber);
                cryptoStorageItem.Add("Name", cryptoStorageInfo.ShortName);
                cryptoStorageItem.Add("StorageType", cryptoStorageInfo.Type.ToString());

                // Token details are written only for storages that carry token info; other
                // storages get just serial number, name and type.
                if (cryptoStorageInfo.TokenInfo is not null)
                {
                    cryptoStorageItem.Add("TokenType", cryptoStorageInfo.TokenInfo.TokenType.ToString());
                    cryptoStorageItem.AddIfNotNullOrEmpty("TokenVersion", cryptoStorageInfo.TokenInfo.Version);
                    cryptoStorageItem.AddIfNotNullOrEmpty("TokenFormatType", cryptoStorageInfo.TokenInfo.FormatType);
                }
            }
        }

        private void AddAutoOperationUsagesBlock(IStatData statData)
        {
            try
            {
                // Both operations share one try, so if the first lookup throws, the second block
                // is skipped.
                AddAutoOperationUsage(
                    statData,
                    AutoOperation.ImportHistory,
                    "AutoImportUsages",
                    "AutoImportUsage");

                AddAutoOperationUsage(
                    statData,
                    AutoOperation.SignSending,
                    "AutoSignUsages",
                    "AutoSignUsage");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось добавить информацию об использовании автоопераций");
            }
        }

        private void AddAutoOperationUsage(
            IStatData statData,
            AutoOperation operation,
            string rootName,
            string itemName)
        {
            // The root block is added before iterating, so an operation with no usages still
            // produces an empty item under its root name.
            var usages = _orgStatDbAdapter.GetOperationUsagesByInn(operation);
            var itemBlock = statData.Add(rootName);

            foreach (var usage in usages)
            {
                var statItem = itemBlock.Add(itemName);

                // Each usage becomes one child holding its Inn and its success count as a string.
                statItem.Add("INNOfOrg", usage.Inn);
                statItem.Add("SuccessOfOperate", usage.SuccessCount.ToString());
            }
        }
    }
}
