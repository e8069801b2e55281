using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.DataCollect;

namespace TA.Services.DataCollect.Crypto;

public class CryptoStoragesCollector : ISpecificDataCollector
{
    private readonly ILogger<CryptoStoragesCollector> _logger;
    private readonly Telbenix.SystemData.Abstractions.IDataCollector _dataCollector;

    public CryptoStoragesCollector(ILogger<CryptoStoragesCollector> logger, Telbenix.SystemData.Abstractions.IDataCollector dataCollector)
    {
        _logger = logger;
        _dataCollector = dataCollector;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "crypto_storages.json";

    public async Task<Stream?> TryCollect()
    {
        MemoryStream? ms = null;
        try
        {
            _logger.LogInformation("Начинаем сбор информации о крипто-хранилищах");
            var storages = _dataCollector.GetStorages;

            ms = new MemoryStream();
            SerializationHelpers.JsonSerializeStream(storages, ms, SerializationOptions.BaseConverterSerializerOptions);
            _logger.LogInformation("Информация о крипто-хранилищах успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора информации о крипто-хранилищах");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }

        return ms;
    }
}
