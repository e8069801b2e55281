/*
 * Opens a named store at the current user's location, reads its certificates through a validator
 * built from the request, converts them into stored-certificate descriptions, logs the array and
 * returns it. The location is fixed to CurrentUser here rather than taken from a store-status
 * service. Exceptions, including cancellation, are not caught and reach the caller.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.GetCertificatesFromStore;
using Processor.Interfaces.DTO.Const;
using System.Security.Cryptography.X509Certificates;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Обработчик метода получения описаний сертификатов из хранилища пользователя
/// </summary>
internal class GetCertificatesFromStoreHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    /// <inheritdoc cref="MethodProcessorBase.Methods"/>
    public override string[] Methods { get; } =
    {
            MethodNames.GetCertificatesFromStore
    };

    /// <summary>
    /// Конструктор обработчика
    /// </summary>
    /// <param name="logger"><see cref="ILogger"/></param>
    /// <param name="iIxdeTro"><see cref="IIxdeTro"/></param>
    /// <param name="crossCryptoSettings"><see cref="ICrossCryptoSettings"/></param>
    /// <param name="certConverter"><see cref="ICertConverter"/></param>
    public GetCertificatesFromStoreHandler(
        ILogger<GetCertificatesFromStoreHandler> logger,
        IIxdeTro iIxdeTro,
        ICrossCryptoSettings crossCryptoSettings,
        ICertConverter certConverter)
    {
        _iIxdeTro = iIxdeTro;
        _logger = logger;
        _crossCryptoSettings = crossCryptoSettings;
        _certConverter = certConverter;
    }

    /// <summary>
    /// <see cref="IIxdeTro"/>
    /// </summary>
    private readonly IIxdeTro _iIxdeTro;

    /// <summary>
    /// <see cref="ICrossCryptoSettings"/>.
    /// </summary>
    private readonly ICrossCryptoSettings _crossCryptoSettings;

    /// <summary>
    /// <see cref="ICertConverter"/>.
    /// </summary>
    private readonly ICertConverter _certConverter;

    /// <summary>
    /// <see cref="ILogger"/>.
    /// </summary>
    private readonly ILogger<GetCertificatesFromStoreHandler> _logger;

    /// <inheritdoc />
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        //Открываем
        var store = _iIxdeTro.IxdeTroCertificateOperations.OpenStore(StoreLocation.CurrentUser, input.StoreName);

        // Cancellation is checked after the store opens; the same token is also passed to
        // enumeration and to conversion, so a cancel can stop either stage.
        additionalParams.CancellationToken.ThrowIfCancellationRequested();

        //Получаем все сертификаты
        var certs = store.GetAllCertificates(
            _iIxdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(input, input.GostOnly), _crossCryptoSettings, input.ValidatePrivateKey),
            additionalParams.CancellationToken);
        //Конвертируем результат
        var outputDto = new OutputDto(_certConverter.ConvertX509CertTxToStoredCertExt(certs, additionalParams.CancellationToken).LogCertArray(_logger));

        // The result is already complete, so it is wrapped in a finished task.
        return Task.FromResult(outputDto);
    }
}
