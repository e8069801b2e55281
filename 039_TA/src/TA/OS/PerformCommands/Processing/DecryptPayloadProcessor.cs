/*
 * Decrypts the packages of a payload one after another through the package processor, gathers
 * their results into an output DTO and sends it through the request client. The output carries the
 * packageChainId argument and the payload's session id. An auth error or a non-normal API code
 * error from any package ends the loop and is rethrown wrapped with the chain and package ids, so
 * nothing is sent. Other exceptions propagate unwrapped.
 */
using TA.OS.PerformCommands.Abstractions.Models;
using TA.OS.Abstractions.Exceptions;
using TA.OS.PerformCommands.Abstractions.Exceptions;

namespace TA.OS.PerformCommands.Processing;

using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using Microsoft.Extensions.Logging;

public class DecryptPayloadProcessor : IDecryptPayloadProcessor
{
    private readonly IDecryptPackageProcessor _packageProcessor;
    private readonly IRequestClient _requestClient;
    private readonly ILogger<DecryptPayloadProcessor> _logger;

    public DecryptPayloadProcessor(
        IDecryptPackageProcessor packageProcessor,
        IRequestClient requestClient,
        ILogger<DecryptPayloadProcessor> logger)
    {
        _packageProcessor = packageProcessor;
        _requestClient = requestClient;
        _logger = logger;
    }

    public async Task ProcessPayload(DecryptInputDTO decryptionPayload, Guid packageChainId, IPerformCommandsArgs performCommandsArgs)
    {
        _logger.LogInformation($"Приступаем к обработке дешифрования данных для пакета {decryptionPayload.PackageChainId}");
        var payloadProcessingResult = new DecryptOutputDTO
        {
            PackageChainId = packageChainId,
            SessionId = decryptionPayload.SessionId
        };
        List<DecryptPackageOut> decryptedPackages = new ();
        foreach (var decryptPackage in decryptionPayload.PackagesForDecrypt)
        {
            try
            {
                // Each package is awaited before the next starts, so results keep input order, and
                // every package gets the payload's session id and certificate thumbprint.
                decryptedPackages.Add(await _packageProcessor.ProcessPackage(decryptPackage, packageChainId, payloadProcessingResult.SessionId, decryptionPayload.CertificateThumbprint, performCommandsArgs));
            }
            catch (OSAuthException osAuthEx)
            {
                // Results already gathered for earlier packages are discarded along with the
                // exception.
                throw new PerformCommandException(packageChainId, decryptPackage.PackageId, osAuthEx);
            }
            catch (OSApiNotNormalCodeException osNonnormalCodeExc)
            {
                throw new PerformCommandException(packageChainId, decryptPackage.PackageId, osNonnormalCodeExc);
            }

        }

        _logger.LogInformation($"Завершаем обработку дешифрования данных для пакета {decryptionPayload.PackageChainId}. Количество результатов: {decryptedPackages.Count}");
        payloadProcessingResult.DecryptedPackages = decryptedPackages;
        // Reached only when every package succeeded; an empty package list still sends a result
        // with no packages.
        await _requestClient.SendDecryptionPayloadResult(payloadProcessingResult, performCommandsArgs);
    }
}
