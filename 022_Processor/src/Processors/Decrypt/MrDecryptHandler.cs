/*
 * Handles MrDecrypt requests by decrypting PKCS#7 content through the injected adapter, which also
 * receives the optional certificate thumbprint. When a thumbprint is present, the certificate is
 * first fetched from the named store to record private key use and its licence state and to log it
 * as the expected one. Base64 mode decodes the input and encodes the output, disposing the
 * intermediate streams. Raw mode returns the output stream directly.
 */
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Decrypt.MrDecrypt;
using Processor.Interfaces.Support;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Base;
using TA.IxdeTro.Integration.Support;

namespace Processor.Processors.Decrypt;

/// <summary>
/// Обработчик для приходящих в <see cref="MrDecrypt"/> запросов на расшифровку.
/// </summary>
internal class MrDecryptHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    #region Properties

    /// <summary>
    /// <see cref="MethodNames.MrDecrypt"/>
    /// </summary>
    public override string[] Methods { get; } = new[] { MethodNames.MrDecrypt };

    private readonly IBase64Converter _base64Converter;
    private readonly IStreamHandler _streamHandler;
    private readonly IPkcs7DecryptAdapter _pkcs7DecryptAdapter;
    private readonly IIxdeTro _ixdeTro;
    private readonly ICertificateLicenseInfo _certificateLicenseInfo;
    private readonly ILogger<MrDecryptHandler> _logger;

    #endregion

    #region Constructors

    public MrDecryptHandler(IBase64Converter base64Converter, IStreamHandler streamHandler,
        IPkcs7DecryptAdapter pkcs7DecryptAdapter, IIxdeTro ixdeTro,
        ICertificateLicenseInfo certificateLicenseInfo, ILogger<MrDecryptHandler> logger)
    {
        _base64Converter = base64Converter;
        _streamHandler = streamHandler;
        _pkcs7DecryptAdapter = pkcs7DecryptAdapter;
        _ixdeTro = ixdeTro;
        _certificateLicenseInfo = certificateLicenseInfo;
        _logger = logger;
    }

    #endregion

    /// <summary>
    /// Обработать входящие данные и вернуть результат
    /// </summary>
    public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        if (input.EncContent.IsBadInputStream())
            throw new ArgumentException("Передан пустой контент для дешифровки!");

        // With a null or empty thumbprint no certificate is fetched, and the licence info keeps
        // whatever values it already had.
        if (!string.IsNullOrEmpty(input.CertThumb))
        {
            // The using declaration disposes the certificate at the end of this if block, before
            // decryption starts, so it serves only the licence flags and the log line.
            using var cert = _ixdeTro.GetCertificateByThumbprint(input.CertThumb, input.StoreName,
                additionalParams.CancellationToken);

            _certificateLicenseInfo.PrivateKeyUsed = true;
            _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;

            cert.LogCert(_logger, " предполагается");
        }

        // In base64 mode this is a new decoded stream owned by this call; otherwise it is the
        // caller's encrypted stream.
        var inputData = additionalParams.OperateLikeBase64
            ? await _base64Converter.Decode(input.EncContent)
            : input.EncContent;

        //заполнить с чем-то заранее, чтобы не пришлось расширять стрим
        var outputStr = _streamHandler.CreateStream(input.EncContent.Length);

        try
        {
            // The thumbprint is passed on even when empty; the adapter writes the plaintext into
            // outputStr.
            _pkcs7DecryptAdapter.Decrypt(inputData, outputStr, input.CertThumb, additionalParams.CancellationToken);
            return new OutputDto
            {
                DecContent = additionalParams.OperateLikeBase64
                    ? await _base64Converter.Encode(outputStr)
                    : outputStr
            };
        }

        finally
        {
            // Both streams are disposed only in base64 mode, where the encoded copy is what the
            // caller receives. In raw mode outputStr is the returned result and inputData is the
            // caller's stream.
            if (additionalParams.OperateLikeBase64)
            {
                await inputData.DisposeAsync();
                await outputStr.DisposeAsync();
            }
        }
    }
}
