using System.Linq;
using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.DataCollect;
using TA.Services.Models.DataCollect.Crypto.Providers;
using Telbenix.SystemData.Abstractions.CryptoAdapter;

namespace TA.Services.DataCollect.Crypto;

public class CryptoProvidersCollector : ISpecificDataCollector
{
    private readonly ILogger<CryptoProvidersCollector> _logger;
    private readonly Telbenix.SystemData.Abstractions.IDataCollector _dataCollector;
    private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;

    public CryptoProvidersCollector(ILogger<CryptoProvidersCollector> logger,
        Telbenix.SystemData.Abstractions.IDataCollector dataCollector, ICryptoProInfoAdapter cryptoProInfoAdapter)
    {
        _logger = logger;
        _dataCollector = dataCollector;
        _cryptoProInfoAdapter = cryptoProInfoAdapter;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "crypto_providers_info.json";

    public async Task<Stream?> TryCollect()
    {
        MemoryStream? ms = null;
        try
        {
            _logger.LogInformation("Начинаем сбор информации о криптопровайдерах");
            var software = _dataCollector.GetSoftwareInfo;
            var cryptoPro = software.CryptoProviders?.CryptoPro;
            var info = new CryptoProvidersInfo
            {
                CryptoProDescription = cryptoPro == null ? null : new CryptoProDescription
                {
                    Version = cryptoPro.Version?.FullVersion,
                    InstallDate = cryptoPro.InstallDate,
                    LicenseValid = cryptoPro.License?.IsActive,
                    RandomGeneratorStatus = _cryptoProInfoAdapter.CheckRgnStatus()
                },
                VipnetDescriptions = software.CryptoProviders?.VipNet?.Products?
                    .Select(p => new VipnetDescription { Name = p.Name, Version = p.Version }).ToList(),
                RuTokenDriverInfo = software.Drivers?.RuToken == null ? null : new DriverInfo { Version = software.Drivers.RuToken.Version },
                JaCartaDriverInfo = software.Drivers?.JaCarta == null ? null : new DriverInfo { Version = software.Drivers.JaCarta.Version }
            };

            ms = new MemoryStream();
            SerializationHelpers.JsonSerializeStream(info, ms, SerializationOptions.BaseConverterSerializerOptions);
            _logger.LogInformation("Информация о криптопровайдерах успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора информации о криптопровайдерах");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }

        return ms;
    }
}
