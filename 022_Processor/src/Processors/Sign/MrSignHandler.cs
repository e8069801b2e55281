/*
 * Signs the whole decoded content as PKCS#7 for the MrSign method, choosing by the requested
 * format between a plain signature and a CAdES-T one. Handler validates the input and decodes the
 * base64 content into a stream with IBase64Converter. It opens the current user's store named in
 * the request, finds the certificate by thumbprint under a validator and records the license
 * flags. The signature is returned base64-encoded. Cancellation is checked before the certificate
 * search and again before signing; the signing calls themselves take no token.
 */
using Common = Processor.Interfaces.DTO.Sign.Common;
using System;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.MrSign;
using Processor.Interfaces.Support;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Channels;
using System.Threading.Tasks;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using Telbenix.Optimization.Base64Converter.Abstractions;
using System.IO;

namespace Processor.Processors.Sign
{
    internal class MrSignHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly ILogger<MrSignHandler> _logger;
        private readonly ICrossCryptoSettings _crossCryptoSettings;
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;

        public override string[] Methods { get; } = { MethodNames.MrSign };


        public MrSignHandler(ILogger<MrSignHandler> logger,
            IIxdeTro iIxdeTro,
            ICrossCryptoSettings crossCryptoSettings,
            IBase64Converter base64Converter,
            ICertificateLicenseInfo certificateLicenseInfo)
        {
            _logger = logger;
            _iIxdeTro = iIxdeTro;
            _crossCryptoSettings = crossCryptoSettings;
            _base64Converter = base64Converter;
            _certificateLicenseInfo = certificateLicenseInfo;
        }

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            if (string.IsNullOrEmpty(input.CertThumb))
            {
                throw new ArgumentException("Передано пустое описание отпечатка сертификата для подписи!");
            }

            // IsBadInputStream decides whether the content is usable. Both checks here throw
            // ArgumentException, unlike the plain Exception thrown by the by-hash handler.
            if (input.Content.IsBadInputStream())
            {
                throw new ArgumentException("Передано пустое описание контента для подписи!");
            }

            await using var inputData = await _base64Converter.Decode(input.Content);
            await using var result = new System.IO.MemoryStream();
            var store = _iIxdeTro.IxdeTroCertificateOperations.OpenStore(StoreLocation.CurrentUser, input.StoreName);
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The lookup goes through the opened store rather than GetCertificateByThumbprint, so
            // this search receives no cancellation token; the check just above is its only
            // cancellation point.
            using var cert = store.FindByThumb(input.CertThumb, _iIxdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), _crossCryptoSettings));
            cert.LogCert(_logger);
            _certificateLicenseInfo.PrivateKeyUsed = true;
            _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;
            // Rewinds the decoded stream so that signing reads the content from its first byte.
            inputData.Position = 0;
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // Only Ds yields the plain PKCS#7 signature, with false as its last argument. Any
            // other format, including an unset or unknown one, falls through to CAdES-T.
            switch (input.SignFormat)
            {
                case Common.SignFormat.Ds:
                    _iIxdeTro.Sign.Pkcs7.Sign(inputData, result, cert, false);
                    break;
                default:
                    _iIxdeTro.Sign.Pkcs7.SignCadesT(inputData, result, cert);
                    break;
            }

            result.Position = 0;
            return new OutputDto { SignContent = Convert.ToBase64String(result.ToArray()) };
        }
    }
}
