/*
 * Signs request content with a certificate looked up by thumbprint and returns the signature
 * Base64-encoded. Handler validates the input, optionally Base64-decodes it, and loads the
 * certificate through LoadX509Certificate. It then records license flags on the shared
 * ICertificateLicenseInfo, signs into a fresh stream and encodes that stream. The store that is
 * searched depends on the called method name and on IDoclinerStatus.Exist. Streams are released in
 * a finally block, so they are disposed on both success and failure.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.MrSignAttach;
using Processor.Interfaces.Support;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;

namespace Processor.Processors.Sign;

internal class MrSignAttachHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly ILogger<MrSignAttachHandler> _logger;
    private readonly IIxdeTro _iIxdeTro;
    private readonly ICrossCryptoSettings _crossCryptoSettings;
    private readonly IDoclinerStatus _dcStatus;
    private readonly IBase64Converter _base64Converter;
    private readonly IStreamHandler _streamHandler;
    private readonly ICertificateLicenseInfo _certificateLicenseInfo;

    /// <summary>
    /// Both method names route to this handler; LoadX509Certificate tells them apart by
    /// input.MethodName.
    /// </summary>
    public override string[] Methods { get; } = { MethodNames.MrSignAttach, MethodNames.SignAttach };

    public MrSignAttachHandler(ILogger<MrSignAttachHandler> logger, IIxdeTro ixdeTro,
        ICrossCryptoSettings crossCryptoSettings, IDoclinerStatus dcStatus, IBase64Converter base64Converter,
        IStreamHandler streamHandler, ICertificateLicenseInfo certificateLicenseInfo)
    {
        _logger = logger;
        _iIxdeTro = ixdeTro;
        _crossCryptoSettings = crossCryptoSettings;
        _dcStatus = dcStatus;
        _base64Converter = base64Converter;
        _streamHandler = streamHandler;
        _certificateLicenseInfo = certificateLicenseInfo;
    }

    public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        if (StreamHelper.IsBadInputStream(input.Content))
            throw new ArgumentException("Не передан контент для подписи!");
        if (string.IsNullOrEmpty(input.CertThumb))
            throw new ArgumentException("Не передан отпечаток сертификата для подписи!");
        // In Base64 mode the content is decoded into a new stream owned by this handler; otherwise
        // the caller's stream is used as is.
        var inputContent = additionalParams.OperateLikeBase64
            ? await _base64Converter.Decode(input.Content, true)
            : input.Content;
        // The output stream is sized from the raw request content length, taken before any
        // decoding.
        var signedContent = _streamHandler.CreateStream(input.Content.Length);
        try
        {
            // Rewinds so signing reads from the first byte, whichever stream was chosen above.
            inputContent.Position = 0;
            using var cert = LoadX509Certificate(input, additionalParams.CancellationToken);
            cert.LogCert(_logger);
            //сохраним в воркере информацию о том, что в рамках подписания ключ был использован, а так же что сертификат, которым подписывают является КриптоПрошным
            _certificateLicenseInfo.PrivateKeyUsed = true;
            // These flags are set before the cancellation check and the signing call, so they stay
            // set even if those later steps throw.
            _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // Reads inputContent and writes the PKCS#7 result into signedContent using the loaded
            // certificate.
            _iIxdeTro.Sign.Pkcs7.Sign(inputContent, signedContent, cert, true);
            // Rewinds the freshly written output so Encode reads it from the start.
            signedContent.Position = 0;
            return new OutputDto
            {
                SignContent = await _base64Converter.Encode(signedContent)
            };
        }
        finally
        {
            // The input is disposed only in Base64 mode, where this handler created the input copy.
            if (additionalParams.OperateLikeBase64)
            {
                await inputContent.DisposeAsync();
            }
            await signedContent.DisposeAsync();
        }
    }

    /// <summary>
    /// Picks the certificate store. MrSignAttach always uses the current user's store. SignAttach
    /// uses it only when IDoclinerStatus.Exist is false and otherwise searches the machine store.
    /// Every path passes the same validator.
    /// </summary>
    private X509Certificate2Tx LoadX509Certificate(InputDto input, CancellationToken cancellationToken)
    {
        var certValidator = _iIxdeTro.CreateValidator(
            AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), _crossCryptoSettings,
            true);

        if (input.MethodName.Equals(MethodNames.MrSignAttach))
            return _iIxdeTro.GetCertificateByThumbprint(input.CertThumb, input.StoreName,
                cancellationToken, certValidator, StoreLocation.CurrentUser);

        if (!_dcStatus.Exist)
            return _iIxdeTro.GetCertificateByThumbprint(input.CertThumb, input.StoreName,
                cancellationToken, certValidator, StoreLocation.CurrentUser);

        return _iIxdeTro.GetCertificateByThumbprintInMachineStore(input.CertThumb, input.StoreName,
            cancellationToken, certValidator);
    }
}
