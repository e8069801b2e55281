/*
 * Serializes the browser list from the system-data collector into JSON in a memory stream, which
 * is archived as Data/browser_info.json. It follows the same flow as the antivirus collector.
 */
using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.DataCollect;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using TA.Services.DataCollect.Crypto;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.Software;

namespace TA.Services.DataCollect.System;

public class BrowserCollector : ISpecificDataCollector
{
    private readonly ILogger<CryptoProvidersCollector> _logger;
    private readonly Telbenix.SystemData.Abstractions.IDataCollector _dataCollector;

    public BrowserCollector(ILogger<CryptoProvidersCollector> logger, Telbenix.SystemData.Abstractions.IDataCollector dataCollector)
    {
        _logger = logger;
        _dataCollector = dataCollector;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "browser_info.json";

    /// <summary>
    /// Returns the filled stream on success and null on any exception, after disposing a stream
    /// that was already created. Because it does not throw, one failing collector does not stop the
    /// others running in parallel.
    /// </summary>
    public async Task<Stream?> TryCollect()
    {
        MemoryStream? ms = null;
        try
        {
            _logger.LogInformation("Начинаем сбор информации об установленных браузерах");
            var browsers = _dataCollector.GetSoftwareInfo.Browsers;

            ms = new MemoryStream();
            // The shared options produce camelCase, indented JSON with enums written as strings.
            SerializationHelpers.JsonSerializeStream(browsers, ms,
                SerializationOptions.BaseConverterSerializerOptions);
            _logger.LogInformation("Информация об установленных браузерах успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора информации об установленных браузерах");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }

        return ms;
    }
}
