/*
 * Handles DecryptSoap requests. It rejects empty content and looks up certificates from the base64
 * public keys and thumbprints in the input. It records private key use and licence state in the
 * shared certificate licence info, then decrypts the SOAP content with those certificates into a
 * preallocated stream. With OperateLikeBase64 the content is decoded before decryption, the result
 * is encoded after it, and the intermediate streams are disposed; otherwise the streams pass
 * through unchanged. The found certificates are disposed when the call ends.
 */
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Decrypt.DecryptSoap;
using Processor.Interfaces.Support;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Support;

namespace Processor.Processors.Decrypt;

/// <summary>
/// Обработчик для приходящих в методе DecryptSoap запросов на дешифровку формата Soap
/// </summary>
internal class DecryptSoapHandler(
    IIxdeTro iIxdeTro,
    IBase64Converter base64Converter,
    IStreamHandler streamHandler,
    ICertificateLicenseInfo certificateLicenseInfo,
    ILogger<DecryptSoapHandler> logger)
    : ProcessHandlerBase<InputDto, OutputDto>
{
    #region Properties

    /// <summary>
    /// <see cref="MethodNames.DecryptSoap"/>
    /// </summary>
    public override string[] Methods { get; } = [MethodNames.DecryptSoap];

    private readonly IBase64Converter _base64Converter = base64Converter;
    private readonly IStreamHandler _streamHandler = streamHandler;
    private readonly ICertificateLicenseInfo _certificateLicenseInfo = certificateLicenseInfo;
    private readonly IIxdeTro _iIxdeTro = iIxdeTro;
    private readonly ILogger<DecryptSoapHandler> _logger = logger;

    #endregion

    #region Methods

    /// <summary>
    /// Обработать входящие данные и вернуть результат
    /// </summary>
    public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        if (input.Content.IsBadInputStream())
            throw new ArgumentException("Передан пустой контент для дешифровки soap!");

        // Lookup criteria are built from both the base64 keys and the thumbprints, and the
        // certificates found are logged as they are returned.
        var certFindList = CertInfoHelper.GetCertFindParamList(input.PublicKeysArrayBase64, input.PublicKeysArrayThumb);

        additionalParams.CancellationToken.ThrowIfCancellationRequested();

        var certs = _iIxdeTro.GetCertificates(certFindList, input, additionalParams.CancellationToken)
            .LogCertArray(_logger);

        var inputContent = additionalParams.OperateLikeBase64
            ? await _base64Converter.Decode(input.Content)
            : input.Content;

        //заполнить с чем-то заранее, чтобы не пришлось расширять стрим
        var decContent = _streamHandler.CreateStream(input.Content.Length);

        _certificateLicenseInfo.PrivateKeyUsed = true;
        // True only if every found certificate reports the licence; for an empty certificate list
        // All yields true.
        _certificateLicenseInfo.AreAllCertsWithCpLicense = certs.All(cert => cert.HasCryptoProLicence);

        try
        {
            // Rewound so decryption reads from the first byte, whether the decoded copy or the
            // caller's stream is used.
            inputContent.Position = 0;
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            _iIxdeTro.Decrypt.Soap.Decrypt(inputContent, decContent,
                certs, additionalParams.CancellationToken);

            // Rewound so the encoder, or the caller in raw mode, reads the decrypted bytes from
            // the start.
            decContent.Position = 0;

            return new OutputDto
            {
                DecContent = additionalParams.OperateLikeBase64
                    ? await _base64Converter.Encode(decContent)
                    : decContent
            };
        }

        finally
        {
            // Only in base64 mode are both streams private to this call, because the encoded
            // result is what gets returned. In raw mode the input belongs to the caller and
            // decContent is the returned result, so neither may be disposed here.
            if (additionalParams.OperateLikeBase64)
            {
                await inputContent.DisposeAsync();
                await decContent.DisposeAsync();
            }

            // Null entries are skipped, and the certificates are released whether decryption
            // succeeded or threw.
            certs.ForEach(cert => cert?.Dispose());
        }
    }

    #endregion
}
