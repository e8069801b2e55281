using System.Linq;
using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using BelsaNia.Interfaces.SystemInfo;
using TA.Services.Interfaces.DataCollect;
using TA.Services.Models.DataCollect.System;

namespace TA.Services.DataCollect.System;

public class SystemInfoCollector : ISpecificDataCollector
{
    private readonly ILogger<SystemInfoCollector> _logger;
    private readonly Telbenix.SystemData.Abstractions.IDataCollector _dataCollector;
    private readonly ICommonInfo _commonInfo;

    public SystemInfoCollector(ILogger<SystemInfoCollector> logger, Telbenix.SystemData.Abstractions.IDataCollector dataCollector,
        ICommonInfo commonInfo)
    {
        _logger = logger;
        _dataCollector = dataCollector;
        _commonInfo = commonInfo;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "system_info.json";

    public async Task<Stream?> TryCollect()
    {
        MemoryStream? ms = null;
        try
        {
            _logger.LogInformation("Начинаем сбор информации о системе");
            var os = _dataCollector.GetOsData;
            var pc = _dataCollector.GetPcInfo;
            var agentRoot = Path.GetPathRoot(_commonInfo.ExecutableFolder);
            var systemInfo = new SystemInfo
            {
                OsInfo = new OsInfo { FullName = os.Name, Version = os.Version?.FullVersion, Bitness = os.Architecture },
                PcInfo = new PcInfo
                {
                    Cpu = new Cpu { FullName = pc.CpuInfo?.Name, Cores = pc.CpuInfo?.CoresCount },
                    Ram = pc.RamInfo == null ? null : new Ram
                    {
                        AvailableMb = pc.RamInfo.AvailableSize.MegaBytes,
                        FullMb = pc.RamInfo.TotalSize.MegaBytes,
                        OccupiedMb = pc.RamInfo.TotalSize.MegaBytes - pc.RamInfo.AvailableSize.MegaBytes
                    },
                    Disks = pc.FileStorageInfos?.Select(d => new Disk
                    {
                        DiskOfTA = agentRoot == d.RootPath,
                        RootPath = d.RootPath,
                        AvailableMb = d.AvailableSize.MegaBytes,
                        FullMb = d.TotalSize.MegaBytes,
                        OccupiedMb = d.TotalSize.MegaBytes - d.AvailableSize.MegaBytes
                    }).ToList()
                }
            };

            ms = new MemoryStream();
            SerializationHelpers.JsonSerializeStream(systemInfo, ms, SerializationOptions.BaseConverterSerializerOptions);
            _logger.LogInformation("Информация о системе успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора информации о системе");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }

        return ms;
    }
}
