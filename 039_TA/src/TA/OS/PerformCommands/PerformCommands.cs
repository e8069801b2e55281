/*
 * Processes the pending command package chains for one subscriber: it fetches the chain ids, then
 * for each chain decrypts its payload, signs it, and keeps signing any package that still needs
 * another signature. Each chain's failure is reported back through the request client. Processing
 * then goes on with the next chain unless an error is marked to rethrow. A tariff expiry, a crypto
 * or server error (when enabled in config), or a failed report stops the loop. The request client
 * serves as both the data source and the error sink, and the org statistics adapter counts
 * successful chains.
 */
using Helpers.Exceptions;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using TA.OS.Abstractions.Exceptions;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Config;
using TA.OS.PerformCommands.Abstractions.Exceptions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.OS.PerformCommands.Abstractions.Models;
using IxdeTro.Interface.Exceptions;

namespace TA.OS.PerformCommands;

public class PerformCommands : IPerformCommands
{
    private readonly ILogger<PerformCommands> _logger;
    private readonly IRequestClient _requestClient;
    private readonly IDecryptPayloadProcessor _decryptPayloadProcessor;
    private readonly ISignPayloadProcessor _signPayloadProcessor;
    private readonly IPerformCommandsConfig _performCommandsConfig;
    private readonly IOrgStatDbAdapter _orgStatService;

    public PerformCommands(IRequestClient requestClient, IDecryptPayloadProcessor decryptPayloadProcessor,
        ISignPayloadProcessor signPayloadProcessor,
        ILogger<PerformCommands> logger, IPerformCommandsConfig performCommandsConfig,
        IOrgStatDbAdapter orgStatService)
    {
        _requestClient = requestClient;
        _decryptPayloadProcessor = decryptPayloadProcessor;
        _signPayloadProcessor = signPayloadProcessor;
        _logger = logger;
        _performCommandsConfig = performCommandsConfig;
        _orgStatService = orgStatService;
    }

    public async Task LaunchPerformCommands(IPerformCommandsArgs performCommandsArgs)
    {
        _logger.LogInformation("\n\n==============================================================\n");
        _logger.LogInformation($"Проверяем, что для абонента [{performCommandsArgs.OsAbonentId}] имеется что-то в пакетах команд!");

        // Chain ids arrive from one call and are materialised into a list, so the count logged and
        // the count used in the summary are fixed before processing starts.
        var packageIds = (await _requestClient.GetPendingPackageChains(performCommandsArgs)).PackageChainIds.ToList();

        // An empty list ends the run here, so no stopwatch summary or separators are written for a
        // subscriber with no work.
        if (packageIds == null || packageIds.Count == 0)
        {
            _logger.LogInformation($"Для абонента с id [{performCommandsArgs.OsAbonentId}] не найдено команд на обработку!");
            return;
        }

        _logger.LogInformation($"Для абонента [{performCommandsArgs.OsAbonentId}] найдено [{packageIds.Count}] пакетов команд для обработки! Начинаем её!");

        await PerformPackages(packageIds, performCommandsArgs);
    }

    /// <summary>
    /// Chains are handled strictly one after another; any exception that leaves the per-chain catch
    /// ends the loop for the remaining chains, but the outer finally still logs the elapsed time
    /// and success count.
    /// </summary>
    private async Task PerformPackages(List<Guid> packageChainIds, IPerformCommandsArgs performCommandsArgs)
    {
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();

        var successPackageCount = 0;

        try
        {
            foreach (var packageChainId in packageChainIds)
            {
                try
                {
                    _logger.LogInformation($"Начало работы над пакетом с id [{packageChainId}]==========================================================");

                    // The order is fixed per chain: the decrypt input is fetched and processed
                    // before the first sign input is requested, because signing works on what the
                    // server returns after decryption.
                    DecryptInputDTO decryptInput = await _requestClient.GetDecryptInput(performCommandsArgs, packageChainId);

                    await _decryptPayloadProcessor.ProcessPayload(decryptInput, packageChainId, performCommandsArgs);

                    // A null package id asks for the chain-level sign input; later rounds in
                    // ProcessSign pass a concrete package id.
                    SignInputDTO signInput = await _requestClient.GetSignInput(performCommandsArgs, packageChainId, null);

                    await ProcessSign(performCommandsArgs, packageChainId, signInput);

                    // The success counter and the org statistic are only reached when decrypt and
                    // every signing round finished without throwing.
                    successPackageCount++;

                    _orgStatService.IncrementSuccessOperationsCount(performCommandsArgs.OrgId);
                }
                catch (OperationCanceledException operationCanceledException)
                {
                    // Cancellation is only logged as a warning: no error is sent to the server and
                    // the loop moves on to the next chain.
                    _logger.LogWarning(operationCanceledException, $"Отмена операции. Возможно закрытие ТА или остановка процесса в интерфейсе. Обработка пакета документов с id [{packageChainId}] для абонента [{performCommandsArgs.OsAbonentId}]");
                }
                catch (TariffExpiredException)
                {
                    // Tariff expiry is rethrown untouched, bypassing HandleError, so the remaining
                    // chains are not attempted.
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, $"Ошибка при обработке пакетa c id [{packageChainId}]. До этого успешно обработали [{successPackageCount}]. Всего пакетов [{packageChainIds.Count}]");

                    // HandleError may itself throw (configured rethrow, or a failed error report),
                    // and that exception then escapes this catch and stops the whole loop.
                    await HandleError(ex, packageChainId, performCommandsArgs);
                }
                finally
                {
                    _logger.LogInformation($"Конец работы над пакетом с id [{packageChainId}]==========================================================");
                }
            }
        }
        finally
        {
            stopWatch.Stop();
            _logger.LogInformation($"Обработка пакетов данных закончена! Всего для абонента [{performCommandsArgs.OsAbonentId}] обработали [{packageChainIds.Count}] пакетов команд из них успешно [{successPackageCount}]! Затратили на это [{stopWatch.Elapsed}]");
            _logger.LogInformation("\n\n==============================================================\n");
        }
    }

    /// <summary>
    /// Signs recursively: each result left in WaitingForAdditionalSign gets a fresh sign input for
    /// that package and another round. For example, if a round returns three packages and one is
    /// waiting, exactly one more fetch and round follow. The recursion stops once a round reports
    /// no waiting packages.
    /// </summary>
    private async Task ProcessSign(IPerformCommandsArgs performCommandsArgs, Guid packageChainId, SignInputDTO input)
    {
        var packageSignResult = await _signPayloadProcessor.ProcessPayload(input, packageChainId, performCommandsArgs);

        foreach (var packageInfo in packageSignResult.PackageSignResults.Where(p => p.SignStatus == SignStatus.WaitingForAdditionalSign))
        {
            SignInputDTO signInput = await _requestClient.GetSignInput(performCommandsArgs, packageChainId, packageInfo.PackageId.ToString());

            await ProcessSign(performCommandsArgs, packageChainId, signInput);
        }
    }

    /// <summary>
    /// Wrapped PerformCommandException errors are classified by their MainException and reported
    /// with the package ids carried in the wrapper. Any other exception is classified directly and
    /// reported against the loop's chain id with no package id.
    /// </summary>
    private async Task HandleError(Exception ex, Guid packageChainId, IPerformCommandsArgs performCommandsArgs)
    {
        if (ex is PerformCommandException performCEx)
        {
            switch (performCEx.MainException)
            {
                case CryptoOperationException cryptoOperationException:
                    // Only a crypto error whose inner exception is IxdeTroException may be
                    // rethrown; other crypto errors are always logged and reported.
                    if (cryptoOperationException.InnerException is IxdeTroException crossEx)
                    {
                        _logger.LogError(performCEx.MainException, $"Криптографическая ошибка при попытке обработать цепочку документов с id [{packageChainId}] для абонента с id [{performCommandsArgs.OsAbonentId}]");

                        // The error is reported to the server before the rethrow decision, so the
                        // server hears about it whether or not processing stops.
                        await SendError(performCEx, performCommandsArgs);

                        //В этом случае, как правило что-то не так с настройками ТА. Нужен ручной вмешательства. Так что пробросим ошибку выше
                        if (!_performCommandsConfig.ReThrowCryptoError)
                            break;

                        _logger.LogInformation($"Криптографическая ошибка будет перекинута выше!");

                        throw performCEx.MainException;
                    }

                    // This message uses the full inner message chain of the wrapper rather than of
                    // MainException alone.
                    var unknownCryptoMessage = $"Неизвестная криптографическая ошибка при с цепочкой команд с id [{packageChainId}] " +
                                        $"для абонента с id [{performCommandsArgs.OsAbonentId}]. Ошибка [{ex.GetAllInnerExceptionMessage()}]";

                    _logger.LogError(performCEx.MainException, unknownCryptoMessage);

                    await SendError(performCEx, unknownCryptoMessage, performCommandsArgs);
                    break;
                case InvalidOperationException:
                    _logger.LogError(performCEx.MainException, $"Не корректный запрос или обработка в ТА для цепочки команд [{packageChainId}] " +
                                                               $"и для абонента [{performCommandsArgs.OsAbonentId}]");

                    await SendError(performCEx, performCommandsArgs);
                    break;
                case OSAuthException:
                    _logger.LogError(performCEx.MainException, $"Ошибка авторизации при обработке цепочки документов с id [{packageChainId}] для абонента [{performCommandsArgs.OsAbonentId}]");

                    await SendError(performCEx, performCommandsArgs);
                    break;
                // Unlike the other cases, this log call passes no exception object, so only the
                // status code and ids are logged.
                case OSApiNotNormalCodeException thisEx:
                    _logger.LogError($"Ошибка при работе с api и статус кодом [{(int)thisEx.HttpStatusCode}], " +
                                     $"при обработке цепочки с id [{packageChainId}] для абонента с id [{performCommandsArgs.OsAbonentId}]");

                    await SendError(performCEx, performCommandsArgs);

                    //В этом случае 500 ошибка. И будем перекидывать дальше, глушить нельзя
                    if (thisEx.HttpStatusCode >= System.Net.HttpStatusCode.InternalServerError && _performCommandsConfig.ReTrowServerError)
                    {
                        _logger.LogInformation($"Ошибка сервера будет перекинута выше!");

                        throw thisEx;
                    }
                    break;
                default:
                    var anotherExMessage = $"Необработанная ошибка при попытке обработать команду c id [{packageChainId}] для абонента с id [{performCommandsArgs.OsAbonentId}].\n Оригинальная ошибка [{ex.GetAllInnerExceptionMessage()}]";

                    _logger.LogError(performCEx.MainException, anotherExMessage);

                    // The default case passes the wrapper's own chain and package ids explicitly,
                    // together with the custom message that includes every inner message.
                    await SendError(performCEx.MainException, performCEx.PackageChainId, performCEx.PackageId, anotherExMessage, performCommandsArgs);
                    break;
            }

            // Returning here keeps a wrapped error from also falling into the unwrapped
            // classification below.
            return;
        }

        switch (ex)
        {
            case OSAuthException authOsEx:
                var authMessageNotPerformEx = $"Ошибка авторизации при обработке цепочки документов с id [{packageChainId}] для абонента [{performCommandsArgs.OsAbonentId}]";
                _logger.LogError(ex, authMessageNotPerformEx);

                // A bare exception carries no package id, so null is reported and only the chain
                // id from the loop identifies the failure.
                await SendError(ex, packageChainId, null, authMessageNotPerformEx, performCommandsArgs);
                break;
            case OSApiNotNormalCodeException thisApiEx:
                var mainMessageNotPerformEx = $"Ошибка при работе с api и статус кодом [{(int)thisApiEx.HttpStatusCode}], " +
                                              $"при обработке пакета с id [{packageChainId}] для абонента с id [{performCommandsArgs.OsAbonentId}]";

                _logger.LogError(mainMessageNotPerformEx);

                await SendError(ex, packageChainId, null, mainMessageNotPerformEx, performCommandsArgs);

                //В этом случае 500 ошибка. И будем перекидывать дальше, глушить нельзя
                if (thisApiEx.HttpStatusCode >= System.Net.HttpStatusCode.InternalServerError && _performCommandsConfig.ReTrowServerError)
                {
                    _logger.LogInformation($"Ошибка сервера будет перекинута выше!");
                    throw thisApiEx;
                }
                break;
            default:
                var anotherExMessage = $"Необработанная ошибка при попытке обработать команду c id [{packageChainId}] для абонента с id [{performCommandsArgs.OsAbonentId}].\n Оригинальная ошибка [{ex.GetAllInnerExceptionMessage()}]";

                _logger.LogError(ex, anotherExMessage);

                await SendError(ex, packageChainId, null, anotherExMessage, performCommandsArgs);

                break;
        }
    }

    private async Task SendError(Exception exMain, Guid packageChainId, Guid? packageId, string messageToSend, IPerformCommandsArgs performCommandsArgs)
    {
        await SendCommonMessage(messageToSend, packageChainId, packageId, exMain, performCommandsArgs);
    }

    /// <summary>
    /// Uses the concatenated inner messages of MainException as the text sent to the server.
    /// </summary>
    private Task SendError(PerformCommandException ex, IPerformCommandsArgs performCommandsArgs)
    {
        return SendError(ex, ex.MainException.GetAllInnerExceptionMessage(), performCommandsArgs);
    }

    private async Task SendError(PerformCommandException ex, string message,
        IPerformCommandsArgs performCommandsArgs)
    {
        await SendCommonMessage(message, ex.PackageChainId, ex.PackageId, ex.MainException, performCommandsArgs);
    }

    /// <summary>
    /// All SendError overloads funnel into this method, which builds the DTO and sends it. When
    /// packageId is null, Nullable's ToString yields an empty string rather than throwing.
    /// </summary>
    private async Task SendCommonMessage(string messageToSend, Guid packageChainId, Guid? packageId, Exception exMain, IPerformCommandsArgs performCommandsArgs)
    {
        try
        {
            var performErrorDto = new PerformErrorDTO
            {
                ErrorMessage = messageToSend,
                PackageId = packageId.ToString(),
                PackageChainId = packageChainId.ToString()
            };

            await _requestClient.SendError(performErrorDto, performCommandsArgs);
        }
        catch (Exception innerEx)
        {
            _logger.LogCritical(innerEx, $"Неожиданная ошибка при попытке отправить сообщение об ошибке в ОС для абонента [{performCommandsArgs.OsAbonentId}].\n " +
                                         $"Будем обрабатывать оригинальную ошибку далее. Ее сообщение [{exMain.Message}]\n");

            // If the report itself fails, the original exception is thrown instead of the send
            // failure. Because this runs inside PerformPackages' catch, that aborts the remaining
            // chains.
            throw exMain;
        }
    }
}
