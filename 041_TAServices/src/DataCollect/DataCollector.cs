/*
 * Runs every registered specific collector in parallel, waits for all of them, and packs each
 * collected stream into one zip archive in the given output directory, returning the archive path.
 * Collect drives the flow: it passes the log flag to log-parameter collectors, starts one task per
 * collector, and hands the results to CreateCollectedDataArchive. The streams that collectors
 * return are owned here once collection ends, and Collect disposes them after the archive is
 * written or after writing it fails.
 */
using TA.Services.Interfaces.DataCollect;
using TA.Services.Models.DataCollect;
using Microsoft.Extensions.Logging;
using System.IO.Compression;
using BelsaNia.Interfaces.SystemInfo;

namespace TA.Services.DataCollect;

public class DataCollector : IDataCollector
{
    /// <summary>
    /// CreateCollectedDataArchive fills the placeholders with the service version, the date, the OS
    /// product id and the user name, joined by underscores.
    /// </summary>
    private const string ArchiveNameFormat = "{0}_{1}_{2}_{3}.zip";

    private readonly ILogger<DataCollector> _logger;
    private readonly ICommonInfo _commonInfo;
    private readonly IEnumerable<ISpecificDataCollector> _specificDataCollectors;
    private readonly Telbenix.SystemData.Abstractions.IDataCollector _dataCollector;

    public DataCollector(ILogger<DataCollector> logger, ICommonInfo commonInfo,
        IEnumerable<ISpecificDataCollector> specificDataCollectors,
        Telbenix.SystemData.Abstractions.IDataCollector dataCollector)
    {
        _logger = logger;
        _commonInfo = commonInfo;
        _specificDataCollectors = specificDataCollectors;
        _dataCollector = dataCollector;
    }

    public async Task<string> Collect(string outputDirPath, bool excludeRequestTraceLogs)
    {
        _logger.LogInformation("Начинаем сбор данных");
        List<Task<CollectedDataDescription>> tasks = new();

        foreach (var specificDataCollector in _specificDataCollectors)
        {
            // Only collectors that also implement ILogParamDataCollector get the flag. It is set
            // before their task starts, so the inverted exclude flag is in place when they
            // collect.
            if (specificDataCollector is ILogParamDataCollector logParamDataCollector)
            {
                logParamDataCollector.InitAdditionalParam(!excludeRequestTraceLogs);
            }
            tasks.Add(Task.Run(async () => new CollectedDataDescription
            {
                OutputFileFullName = Path.Combine(specificDataCollector.OutputDirName,
                    specificDataCollector.OutputFileName),
                Data = await specificDataCollector.TryCollect(),
            }));
        }

        // The result array keeps the order of the collectors, not the order in which their tasks
        // finish.
        var result = await Task.WhenAll(tasks).ConfigureAwait(false);
        _logger.LogInformation("Все данные успешно собраны");

        string collectedDataArchivePath;
        try
        {
            collectedDataArchivePath = CreateCollectedDataArchive(outputDirPath, result);
        }
        finally
        {
            // This runs even when archive creation throws, so no collector stream stays open. Null
            // entries are skipped because failed collectors return null.
            foreach (CollectedDataDescription data in result)
            {
                if (data.Data != null)
                {
                    await data.Data.DisposeAsync();
                }
            }
        }
        return collectedDataArchivePath;
    }

    private string CreateCollectedDataArchive(string outputDirPath,
        IEnumerable<CollectedDataDescription> collectedDataDescriptions)
    {
        // The user name is cut at the last backslash, so HOST\operator becomes operator. The date
        // is written as day.month.year.
        var outputFileName = string.Format(ArchiveNameFormat, _commonInfo.CurrentVersion,
            DateTime.Now.ToString("dd.MM.yyyy"), _dataCollector.GetOsData.ProductId, _dataCollector.GetUserInSystemInfo.UserName.Split('\\').Last());
        var collectedDataArchivePath = Path.Combine(outputDirPath, outputFileName);
        _logger.LogInformation("Создаём архив с собранными данными. Путь: [" + collectedDataArchivePath + "]");

        // FileMode.Create replaces an existing archive of the same name, which happens when the
        // version, day, product and user are all the same.
        using (FileStream fs =
               new FileStream(collectedDataArchivePath, FileMode.Create, FileAccess.ReadWrite))
        {
            using (ZipArchive zipArchive = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                foreach (CollectedDataDescription collectedDataDescription in collectedDataDescriptions)
                {
                    // Descriptions not marked as collected add no entry, so the archive holds only
                    // the files of successful collectors.
                    if (!collectedDataDescription.IsCollected)
                    {
                        continue;
                    }

                    _logger.LogInformation("Добавляем в архив [" + collectedDataDescription.OutputFileFullName + "]");

                    ZipArchiveEntry collectedDataEntry =
                        zipArchive.CreateEntry(collectedDataDescription.OutputFileFullName);

                    using (Stream zipEntryStream = collectedDataEntry.Open())
                    {
                        // The stream is rewound because a collector may leave it at the end of
                        // what it wrote. Copying from that point would produce an empty entry.
                        collectedDataDescription.Data!.Position = 0;
                        collectedDataDescription.Data.CopyTo(zipEntryStream);
                    }
                }
            }
        }

        _logger.LogInformation("Архив с собранными данными успешно создан");
        return collectedDataArchivePath;
    }
}
