/*
 * Produces a PKCS#7 signature over a hash the caller supplies, for the MrSignByHash method.
 * Handler first checks that a thumbprint is present and that Content is base64. It then loads the
 * signing certificate from the current user's store through a validator built from the request and
 * records license facts about it in the shared ICertificateLicenseInfo. Finally it signs the
 * decoded bytes into a memory stream and returns that stream's contents base64-encoded.
 */
using Common = Processor.Interfaces.DTO.Sign.Common;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Sign.MrSignByHash;
using Processor.Interfaces.Support;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Helpers.Strings;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Sign
{
    internal class MrSignByHashHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly ILogger<MrSignByHashHandler> _logger;
        private readonly IIxdeTro _iIxdeTro;
        private readonly ICrossCryptoSettings _crossCryptoSettings;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;

        public override string[] Methods { get; } = { MethodNames.MrSignByHash };

        public MrSignByHashHandler(ILogger<MrSignByHashHandler> logger,
            IIxdeTro iIxdeTro,
            ICrossCryptoSettings crossCryptoSettings,
            ICertificateLicenseInfo certificateLicenseInfo)
        {
            _logger = logger;
            _iIxdeTro = iIxdeTro;
            _crossCryptoSettings = crossCryptoSettings;
            _certificateLicenseInfo = certificateLicenseInfo;
        }

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Both checks run before any certificate lookup, so a bad request fails without
            // touching the store.
            if (string.IsNullOrEmpty(input.CertThumb))
            {
                throw new Exception("Не задан отпечаток сертификата подписи!");
            }

            if (!input.Content.IsBase64())
            {
                throw new Exception($"Не удалось преобразовать content из base64!");
            }

            await using var result = new System.IO.MemoryStream();

            using var cert = _iIxdeTro.GetCertificateByThumbprint(input.CertThumb, input.StoreName,
                additionalParams.CancellationToken,
                _iIxdeTro.CreateValidator(
                    AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false),
                    _crossCryptoSettings), StoreLocation.CurrentUser);
            cert.LogCert(_logger);
            // The license flags are written before signing, so they stay set even when the signing
            // call below throws.
            _certificateLicenseInfo.PrivateKeyUsed = true;
            _certificateLicenseInfo.AreAllCertsWithCpLicense = cert.HasCryptoProLicence;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The decoded Content is passed as the hash itself, not as data to be hashed. The
            // final flag is true only when SignFormat is Cades_Bes; every other format passes
            // false.
            _iIxdeTro.Sign.Pkcs7.SignByHash(Convert.FromBase64String(input.Content),
                result, cert, additionalParams.CancellationToken, input.SignFormat == Common.SignFormat.Cades_Bes);
            result.Position = 0;

            // MemoryStream.ToArray copies the whole stream whatever its Position, so the result
            // holds every byte SignByHash wrote.
            return new OutputDto { SignContent = Convert.ToBase64String(result.ToArray()) };
        }
    }
}
