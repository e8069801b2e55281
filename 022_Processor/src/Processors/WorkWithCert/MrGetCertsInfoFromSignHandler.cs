/*
 * Reads the signer certificates out of a signature. Handler checks the base64 input, decodes it
 * into a stream, passes the stream to GetCertsInfoFromSign, then converts the certificates found
 * into stored-certificate descriptions and logs them before returning. Bad input raises
 * ArgumentException and later errors are not caught here.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.MrGetCertsInfoFromSign;
using System;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using IxdeTro.Interface.Base;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using Telbenix.Optimization.Base64Converter.Abstractions;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Описание метода получения информации о сертификатах подписантов из подписи
/// </summary>
internal class MrGetCertsInfoFromSignHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly ILogger<MrGetCertsInfoFromSignHandler> _logger;
    private readonly IIxdeTro _iIxdeTro;
    private readonly IBase64Converter _base64Converter;
    private readonly ICertConverter _certConverter;

    /// <inheritdoc />
    public override string[] Methods { get; } = { global::Processor.Interfaces.DTO.Const.MethodNames.MrGetCertsInfoFromSign };

    /// <inheritdoc />
    public MrGetCertsInfoFromSignHandler(ILogger<MrGetCertsInfoFromSignHandler> logger, IIxdeTro iIxdeTro, IBase64Converter base64Converter, ICertConverter certConverter)
    {
        _iIxdeTro = iIxdeTro;
        _base64Converter = base64Converter;
        _certConverter = certConverter;
        _logger = logger;
    }

    /// <summary>
    /// Обработчик запроса
    /// </summary>
    public async override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        //проверка входных данных
        if (input.SignDataB64.IsBadInputStream())
        {
            throw new ArgumentException("Передано пустое описание входных данных для получения информации о подписантах!");
        }

        //конвертим и парсим

        await using var stream = await _base64Converter.Decode(input.SignDataB64);
        // Rewinding makes the parser start at the first decoded byte, whatever position Decode
        // left the stream at.
        stream.Position = 0;
        // The cancellation check sits between the decoding and the parsing, so a request cancelled
        // during decoding does not start the parse.
        additionalParams.CancellationToken.ThrowIfCancellationRequested();
        var certs = _iIxdeTro.IxdeTroCertificateOperations.GetCertsInfoFromSign(stream, null, additionalParams.CancellationToken);
        // The stream is disposed asynchronously by await using only after the conversion and
        // logging have finished.
        return new OutputDto(_certConverter.ConvertX509CertTxToStoredCert(certs, additionalParams.CancellationToken).LogCertArray(_logger));
    }
}
