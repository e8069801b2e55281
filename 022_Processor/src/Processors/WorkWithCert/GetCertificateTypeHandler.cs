/*
 * Parses a certificate from its public part and maps its hash algorithm to a numeric type: GOST R
 * 34.11-2012 with a 256-bit hash gives 1, the 512-bit variant gives 2, and every other algorithm
 * gives 0. The certificate is logged and disposed before the result is returned.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO;
using Processor.Interfaces.DTO.CertOperation.GetCertificateType;
using Processor.Interfaces.DTO.Const;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Обработчик метода получения типа сертификата
/// </summary>
internal class GetCertificateTypeHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    /// <summary>
    /// <see cref="IIxdeTro"/>.
    /// </summary>
    private readonly IIxdeTro _iIxdeTro;

    /// <summary>
    /// <see cref="ILogger"/>.
    /// </summary>
    private readonly ILogger<GetCertificateTypeHandler> _logger;

    /// <inheritdoc cref="MethodProcessorBase.Methods"/>
    public override string[] Methods { get; } = { MethodNames.GetCertificateType };

    /// <summary>
    /// Конструктор обработчика.
    /// </summary>
    /// <param name="iIxdeTro"><see cref="IIxdeTro"/>.</param>
    /// <param name="logger"><see cref="ILogger{GetCertificateTypeHandler}"/>.</param>
    public GetCertificateTypeHandler(IIxdeTro iIxdeTro, ILogger<GetCertificateTypeHandler> logger)
    {
        _iIxdeTro = iIxdeTro;
        _logger = logger;
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentException"/>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        // Null or empty Cert is rejected before any parsing; this ArgumentException is not caught
        // here.
        if (string.IsNullOrEmpty(input.Cert))
        {
            throw new ArgumentException("Передано пустое описание публичной части сертификата для получения информации о тип сертификата!");
        }
        using var certTx = _iIxdeTro.GetCertificateByPublicKey(input.Cert, additionalParams.CancellationToken);

        certTx.LogCert(_logger);

        // For example, a certificate whose HashAlgorithm is GostR3411_2012_512 yields 2. Zero
        // covers every algorithm outside the two listed, so it does not say which one was found.
        var type = certTx.HashAlgorithm switch
        {
            HashAlgorithm.GostR3411_2012_256 => 1,
            HashAlgorithm.GostR3411_2012_512 => 2,
            _ => 0
        };

        return Task.FromResult(new OutputDto { Type = type });
    }
}
