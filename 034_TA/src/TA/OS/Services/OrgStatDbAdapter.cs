/*
 * Records and reads per-organization counts of successful automatic operations. Each method opens
 * its own scope through the service provider adapter, so the singleton does not hold repositories
 * between calls. Incrementing is best-effort, and its failures are only logged. Resetting logs its
 * failure and rethrows it. Reading aggregates the counts by INN.
 */
using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;
using TA.DB.Abstractions.Services;
using TA.OS.Abstractions.Enums;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.Abstractions.Models;
using TA.Services.Interfaces.ServiceProviderAdapter;

namespace TA.OS.Services;

/// <inheritdoc cref="IOrgStatDbAdapter" />
public class OrgStatDbAdapter: IOrgStatDbAdapter
{
    private readonly ILogger             _logger;
    private readonly IServiceProviderAdapter _serviceProviderAdapter;

    /// <summary>
    /// Вспомогательный класс для регистрации счетчика используемых автоматических операций по успешному выполнению операции
    /// </summary>
    /// <param name="logger">Сервис для логирования</param>
    /// <param name="serviceProviderAdapter">Адаптер для создания скоупа в рамках сборки</param>
    public OrgStatDbAdapter(ILogger<OrgStatDbAdapter> logger, 
        IServiceProviderAdapter serviceProviderAdapter)
    {
        _logger = logger;
        _serviceProviderAdapter = serviceProviderAdapter;
    }

    /// <inheritdoc />
    public void IncrementSuccessOperationsCount(Guid orgId)
    {
        try
        {
            // The repository is resolved in a new scope, and the increment is saved inside that
            // same scope.
            _serviceProviderAdapter.MakeScopeOperation<IOrgStatRepository>(db =>
            {
                db.IncrementSuccess(orgId);
                db.Save();
            });
        }
        catch (Exception e)
        {
            // The failure is swallowed with a warning, so a lost count never breaks the operation
            // being counted.
            _logger.LogWarning(e,
                $"Не удалось записать в статистику организации ({orgId}) увеличение числа успешных операций");
        }
    }
        
    /// <inheritdoc />
    public void ResetAllSuccessOperations()
    {
        try
        {
            _serviceProviderAdapter.MakeScopeOperation<IOrgStatRepository>(db =>
            {
                db.ResetAll();
                db.Save();
            });
        }
        catch (Exception e)
        {
            // Unlike the increment, a failed reset is propagated to the caller after it is logged.
            _logger.LogError(e,"Ошибка во время очистки статистики по успешным операциям автоматизации");
            throw;
        }
    }

    /// <inheritdoc />
    public IReadOnlyCollection<AutoOperationUsageDto> GetOperationUsagesByInn(
        AutoOperation operation)
    {
        return _serviceProviderAdapter.MakeScopeOperation<IDbWorker, IReadOnlyCollection<AutoOperationUsageDto>>(db =>
        {
            // Organizations are kept only if they have settings for the requested operation; any
            // other AutoOperation value yields an empty array. Each organization's stat rows are
            // summed, and then organizations that share an INN are merged. Example: two
            // organizations with INN X and 3 and 4 successes give one DTO with X and 7.
            return db.OrgRepository.All()
                .Where(org => (operation == AutoOperation.Import && org.AutoImportSettings != null) 
                              || (operation == AutoOperation.ConfirmationSign && org.AutoSignSettings != null))
                .GroupJoin(db.OrgStatRepository.All(), 
                    org => org.Id, 
                    stat => stat.OrgId,
                    (org, stats) => new
                    {
                        Inn            = org.Inn,
                        SuccessCount   = stats.Sum(s => s.SuccessCount)
                    })
                .GroupBy(x => x.Inn)
                .Select(g => new AutoOperationUsageDto
                {
                    Inn          = g.Key,
                    SuccessCount = g.Sum(x => x.SuccessCount)
                })
                .ToArray();
        });
    }
}
