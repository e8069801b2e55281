/*
 * Signs the packages of a payload one after another through the package processor, gathers the
 * results into an output DTO and sends it through the request client, returning the response of
 * that send. The output carries the packageChainId argument and the payload's session id. An auth
 * error or a non-normal API code error from any package ends the loop and is rethrown wrapped with
 * the chain and package ids, so nothing is sent. Other exceptions propagate unwrapped.
 */
using TA.OS.PerformCommands.Abstractions.Models;
using TA.OS.Abstractions.Exceptions;
using TA.OS.PerformCommands.Abstractions.Exceptions;

namespace TA.OS.PerformCommands.Processing;

using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using Microsoft.Extensions.Logging;

public class SignPayloadProcessor : ISignPayloadProcessor
{
    private readonly ISignPackageProcessor _packageProcessor;
    private readonly IRequestClient _requestClient;
    private readonly ILogger<SignPayloadProcessor> _logger;

    public SignPayloadProcessor(
        ISignPackageProcessor packageProcessor,
        IRequestClient requestClient,
        ILogger<SignPayloadProcessor> logger)
    {
        _packageProcessor = packageProcessor;
        _requestClient = requestClient;
        _logger = logger;
    }

    /// <summary>
    /// Обработать входящий пакет данных. 
    /// </summary>
    /// <param name="signPayload">Входящий пакет данных</param>
    /// <param name="packageChainId">Идентификатор пакета данных для обработки команд</param>
    /// <param name="performCommandsArgs"></param>
    /// <returns></returns>
    public async Task<PackageSignResultDTO> ProcessPayload(SignInputDTO signPayload, Guid packageChainId, IPerformCommandsArgs performCommandsArgs)
    {
        _logger.LogInformation($"Приступаем к обработке подписи данных для пакета {signPayload.PackageChainId}");
        var payloadProcessingResult = new SignOutputDTO()
        {
            SessionId = signPayload.SessionId,
            PackageChainId = packageChainId
        };
        List<SignPackageOut> signedPackages = new List<SignPackageOut>();
        foreach (var signPackage in signPayload.PackagesForSign)
        {
            try
            {
                // Packages run sequentially, each receiving the payload's session id, and results
                // keep input order.
                signedPackages.Add(await _packageProcessor.ProcessPackage(signPackage, packageChainId, payloadProcessingResult.SessionId, performCommandsArgs));
            }
            catch (OSAuthException osAuthEx)
            {
                // Signed results of earlier packages are discarded along with the exception.
                throw new PerformCommandException(packageChainId, signPackage.PackageId, osAuthEx);
            }
            catch (OSApiNotNormalCodeException osNonnormalCodeExc)
            {
                throw new PerformCommandException(packageChainId, signPackage.PackageId, osNonnormalCodeExc);
            }
        }

        _logger.LogInformation($"Завершаем обработку дешифрования данных для пакета {signPayload.PackageChainId}. Количество результатов: {signedPackages.Count}");
        payloadProcessingResult.SignedPackages = signedPackages;
        // Sent only after every package succeeded; an empty package list still sends a result with
        // no packages.
        return await _requestClient.SendSignPayloadResult(payloadProcessingResult, performCommandsArgs);
    }
}
