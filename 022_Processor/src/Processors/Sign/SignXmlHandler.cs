/*
 * Signs XML with a single certificate and an authority identifier for the SignXml method. Handler
 * validates the thumbprint and content, gets the input stream according to OperateLikeBase64 and
 * allocates an output stream. Inside try it loads the certificate, records the license flags and
 * passes an XmlSigner to the XML signer. The signed stream is always returned base64-encoded
 * whatever the flag. Finally disposes the output stream every time and the input only when it was
 * decoded here.
 */
using AdditionalCertParams = TA.IxdeTro.Integration.Model.AdditionalCertParams;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.SignXml;
using Processor.Interfaces.Support;
using System;
using Helpers.StreamOperations;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using Telbenix.Optimization.Base64Converter.Abstractions;
using Telbenix.Optimization.Abstractions;

namespace Processor.Processors.Sign
{
    internal class SignXmlHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly ILogger<SignXmlHandler> _logger;
        private readonly IIxdeTro _iIxdeTro;
        private readonly ICrossCryptoSettings _crossCryptoSettings;
        private readonly IBase64Converter _base64Converter;
        private readonly IStreamHandler _streamHandler;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;
        public override string[] Methods { get; } = { MethodNames.SignXml };

        public SignXmlHandler(ILogger<SignXmlHandler> logger,
            IIxdeTro iIxdeTro,
            ICrossCryptoSettings crossCryptoSettings,
            IBase64Converter base64Converter,
            IStreamHandler streamHandler,
            ICertificateLicenseInfo certificateLicenseInfo)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
            _streamHandler = streamHandler;
            _certificateLicenseInfo = certificateLicenseInfo;
            _logger = logger;
            _crossCryptoSettings = crossCryptoSettings;
        }

        public override async System.Threading.Tasks.Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            if (string.IsNullOrEmpty(input.CertThumb))
            {
                throw new Exception("На подпись не был передан отпечаток сертификата на котором планируется подпись!");
            }

            if (input.ContentB64.IsBadInputStream())
            {
                throw new Exception("На подпись не был передан контент, который планируется подписывать!");
            }

            // If OperateLikeBase64 is false, the caller's stream is signed as it is, and the
            // finally block leaves it open.
            var inputContent = additionalParams.OperateLikeBase64 ? await _base64Converter.Decode(input.ContentB64) : input.ContentB64;
            // Created before try so that finally can always dispose it; the encoded result has
            // already been produced by then.
            var signedContent = _streamHandler.CreateStream(input.ContentB64.Length);
            try
            {
                inputContent.Position = 0;
                // The validator is built with the flag true rather than _crossCryptoSettings. cert
                // is scoped to the try block, so it is disposed when that block exits, before
                // finally runs.
                using var cert = _iIxdeTro.GetCertificateByThumbprint(input.CertThumb, input.StoreName,
                    additionalParams.CancellationToken,
                    _iIxdeTro.CreateValidator(
                        AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), true), System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
                // Cancellation is checked only after the lookup here, so a cancelled request still
                // performs the lookup. The token also goes into GetCertificateByThumbprint and
                // Sign.
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                cert.LogCert(_logger);
                _certificateLicenseInfo.PrivateKeyUsed = true;
                _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;
                // AuthorityGuid is copied from the request alongside the certificate without any
                // check.
                var xmlSigner = new XmlSigner
                {
                    Certificate = cert,
                    AuthorityGuid = input.AuthorityGuid
                };
                _iIxdeTro.Sign.Xml.Sign(inputContent, signedContent, xmlSigner, additionalParams.CancellationToken);
                // Rewinds the output before Encode reads the signed XML.
                signedContent.Position = 0;
                return new OutputDto
                {
                    SignContent = await _base64Converter.Encode(signedContent)
                };
            }
            finally
            {
                if (additionalParams.OperateLikeBase64)
                {
                    await inputContent.DisposeAsync();
                } 
                // signedContent is disposed in both modes, because the caller receives only the
                // encoded copy.
                await signedContent.DisposeAsync();
            }
        }
    }
}
