/*
 * Creates a certificate request through the IxdeTro reenrole manager and can wrap it in an
 * attached PKCS#7 signature made with a certificate found by thumbprint. The input picks one of
 * two paths: without TokenInfo the request is built for the store location IDoclinerStatus
 * reports, with TokenInfo it is built as a token request. Each path hands
 * DtoConverter.ConvertOutputDto the request result, the bytes to return and a flag telling whether
 * the signing certificate has expired. Exceptions are not caught in this handler and reach the
 * caller.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.CreateCertificateRequest;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.Support;
using Processor.Support;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Обработчик метода создания запроса на сертификат.
/// </summary>
internal class CreateCertificateRequestHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    /// <summary>
    /// <see cref="IDoclinerStatus"/>.
    /// </summary>
    private readonly IDoclinerStatus _doclinerStatus;
    private readonly IIxdeTro _ixdeTro;
    private readonly ILogger<CreateCertificateRequestHandler> _logger;

    /// <summary>
    /// Конструктор обработчика.
    /// </summary>
    /// <param name="doclinerStatus"><see cref="IDoclinerStatus"/>.</param>
    /// <param name="ixdeTro"><see cref="IIxdeTro"/>.</param>
    /// <param name="logger"><see cref="ILogger"/>.</param>
    public CreateCertificateRequestHandler(IDoclinerStatus doclinerStatus, IIxdeTro ixdeTro, ILogger<CreateCertificateRequestHandler> logger)
    {
        _doclinerStatus = doclinerStatus;
        _ixdeTro = ixdeTro;
        _logger = logger;
    }

    /// <inheritdoc cref="MethodProcessorBase.Methods"/>
    public override string[] Methods => new[] { MethodNames.CreateCertificateRequest };

    /// <inheritdoc cref="ProcessHandlerBase{TIn, TOut}.Handler(TIn, AdditionalRequestParams)"/>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        // Store path. Signing needs both a non-empty SelectThumb and SignRequest set to true;
        // otherwise the unsigned BdRequest is returned with the expiry flag false.
        if (input.TokenInfo == null)
        {
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            var certReqResult = _ixdeTro.ReenroleManager.CreateCertificateRequest(input.ConvertToCertReq(_doclinerStatus.GetActualStore, _logger));
            if (!String.IsNullOrEmpty(input.SelectThumb) && input.SignRequest)
            {
                var (attachedContent, exp) = SignAttachByCategory(certReqResult.BdRequest, input, additionalParams.CancellationToken);
                return Task.FromResult(DtoConverter.ConvertOutputDto(certReqResult, attachedContent, exp));
            }

            return Task.FromResult(DtoConverter.ConvertOutputDto(certReqResult, certReqResult.BdRequest, false));
        }

        additionalParams.CancellationToken.ThrowIfCancellationRequested();

        var tokenReqResult = _ixdeTro.ReenroleManager.CreateCertificateRequest(input.ConvertToTokenReq());

        // Token path. Here a non-empty SelectThumb alone starts signing; SignRequest is not
        // consulted.
        if (!String.IsNullOrEmpty(input.SelectThumb))
        {
            var (attachedContent, exp) = SignAttachByCategory(tokenReqResult.BdRequest, input, additionalParams.CancellationToken);
            return Task.FromResult(DtoConverter.ConvertOutputDto(tokenReqResult, attachedContent, exp));
        }
        return Task.FromResult(DtoConverter.ConvertOutputDto(tokenReqResult, tokenReqResult.BdRequest, false));
    }

    /// <summary>
    /// Подписывает прикрепленным подписание запроса на получения сертификата на основе категории.
    /// </summary>
    /// <param name="contentToSign">Запрос на получения сертификата.</param>
    /// <param name="inputDto"><see cref="InputDto"/>.</param>
    /// <param name="cancellationToken"><see cref="CancellationToken"/>.</param>
    /// <returns>Подписанное сообщение и признак истечения срока действия сертификата.</returns>
    private (byte[] attachedContent, bool exp) SignAttachByCategory(byte[] contentToSign, InputDto inputDto, CancellationToken cancellationToken)
    {
        // The store is opened at the location IDoclinerStatus reports, under the name from the
        // input, on both paths.
        var store = _ixdeTro.IxdeTroCertificateOperations.OpenStore(_doclinerStatus.GetActualStore, inputDto.StoreName);
        cancellationToken.ThrowIfCancellationRequested();

        // SelectThumb is known to be non-empty because both callers test it first. The certificate
        // is disposed when the method returns, which is after NotAfter is read for the result.
        using var foundedCert = store.FindByThumb(inputDto.SelectThumb!, _ixdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(inputDto, false), true));

        using var msContent = new MemoryStream(contentToSign);

        using var resultStream = new MemoryStream();

        cancellationToken.ThrowIfCancellationRequested();

        // The request bytes in msContent are signed with the content attached, and the signed
        // message is written into resultStream.
        _ixdeTro.Sign.Pkcs7.SignAttachByCategory(msContent, resultStream, foundedCert, cancellationToken: cancellationToken);


        // ToArray copies the whole buffer whatever the position, so the rewind does not change the
        // returned bytes.
        if (resultStream.CanSeek)
        {
            resultStream.Seek(0, SeekOrigin.Begin);
        }

        // Expired means NotAfter is before the local DateTime.Now; with NotAfter at 10:00 and a
        // call at 10:01 the flag is true. The signed bytes are returned either way.
        return (resultStream.ToArray(), foundedCert.NotAfter < DateTime.Now);
    }
}
