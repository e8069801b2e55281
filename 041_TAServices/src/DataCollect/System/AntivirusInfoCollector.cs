/*
 * Serializes the antivirus list reported by the system-data collector into JSON in a memory
 * stream, which goes into the archive's Data folder.
 */
using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.DataCollect;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions;

namespace TA.Services.DataCollect.System;

public class AntivirusInfoCollector : ISpecificDataCollector
{
    private readonly ILogger<AntivirusInfoCollector> _logger;
    private readonly Telbenix.SystemData.Abstractions.IDataCollector _dataCollector;

    public AntivirusInfoCollector(ILogger<AntivirusInfoCollector> logger, Telbenix.SystemData.Abstractions.IDataCollector dataCollector)
    {
        _logger = logger;
        _dataCollector = dataCollector;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "antivirus_info.json";

    /// <summary>
    /// Returns null instead of throwing on any failure, and first disposes a stream that was
    /// already created. The caller skips null and disposes any returned stream after archiving.
    /// </summary>
    public async Task<Stream?> TryCollect()
    { 
        MemoryStream? ms = null;
        try
        {
            _logger.LogInformation("Начинаем сбор информации об установленных антивирусах");
            // The read sits inside the try, so an exception from the system-data collector also
            // ends in null.
            var antiviriuses = _dataCollector.GetSoftwareInfo.Antiviruses;

            ms = new MemoryStream();
            SerializationHelpers.JsonSerializeStream(antiviriuses, ms, SerializationOptions.BaseConverterSerializerOptions);
            _logger.LogInformation("Информация об установленных антивирусах успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора информации об установленных антивирусах");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }
        return ms;
    }
}
