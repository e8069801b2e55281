/*
 * Finds one certificate by thumbprint in a current-user store named by the request, using the
 * default validator, and returns its raw data as base64. An empty or null thumbprint raises
 * ArgumentException, and lookup failures are not caught here.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.MrGetCertificate;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Описание метода получения сертификата по отпечатку
/// </summary>
internal class MrGetCertificateHandler: ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly IIxdeTro _iIxdeTro;
    private readonly ILogger<MrGetCertificateHandler> _logger;

    /// <inheritdoc />
    public override string[] Methods { get; } = { global::Processor.Interfaces.DTO.Const.MethodNames.MrGetCertificate };

    /// <inheritdoc />
    public MrGetCertificateHandler(IIxdeTro iIxdeTro, ILogger<MrGetCertificateHandler> logger)
    {
        _iIxdeTro = iIxdeTro;
        _logger = logger;
    }

    /// <summary>
    /// Обработчик запроса
    /// </summary>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        //проверка входных данных
        if( string.IsNullOrEmpty(input.ThumbPrint))
        {
            // This check runs before any store access, so a missing thumbprint never reaches the
            // lookup.
            throw new ArgumentException("Передано пустое описание отпечатка сертификата!");
        }

        //получим сертификат
        using var cert = _iIxdeTro.GetCertificateByThumbprint(input.ThumbPrint, input.StoreName, additionalParams.CancellationToken,
            _iIxdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), true),
            System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
        // Logging happens only after the lookup returns, so a failed lookup leaves no certificate
        // entry in the log.
        cert.LogCert(_logger);
        // The bytes are encoded here while the certificate is still alive; it is disposed when the
        // method ends.
        var base64 = Convert.ToBase64String(cert.RawData);
        var result = new OutputDto
        {
            CertContentInB64 = base64
        };

        return Task.FromResult(result);

    }
}
